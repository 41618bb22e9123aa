/*
 * Checks ASControls.GetQueryGrid, which turns either a whole XMLA SOAP response string or a
 * CellSet into one control to show. A response that holds a cell set, or the CellSet itself, must
 * give a DataGridView with axis 0 captions as column headers, axis 1 captions as row headers and
 * formatted values in the cells. Anything else gives a Label whose text and colour tell the
 * outcome. Both grid tests use CellSetRoot, so they share their assertions in AssertSalesGrid.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using ASControlsWrapper;
using Microsoft.AnalysisServices.AdomdClient;
using Xunit;

namespace Tests
{
    public class ASControlsTests
    {
        /// <summary>
        /// The body goes into {0}. There is no XML declaration and no whitespace, the same shape
        /// the XmlaClient stub builds in Envelope.
        /// </summary>
        private const string Envelope = "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>{0}</soap:Body></soap:Envelope>";

        /// <summary>
        /// Two years on the columns and one measure on the rows, with a formatted value in each cell.
        /// </summary>
        private const string CellSetRoot = "<root xmlns=\"urn:schemas-microsoft-com:xml-analysis:mddataset\"><OlapInfo><CubeInfo><Cube><CubeName>Sales</CubeName></Cube></CubeInfo><AxesInfo>"
            + "<AxisInfo name=\"Axis0\"><HierarchyInfo name=\"[Date].[Year]\"><UName name=\"[Date].[Year].[MEMBER_UNIQUE_NAME]\"/><Caption name=\"[Date].[Year].[MEMBER_CAPTION]\"/></HierarchyInfo></AxisInfo>"
            + "<AxisInfo name=\"Axis1\"><HierarchyInfo name=\"[Measures]\"><UName name=\"[Measures].[MEMBER_UNIQUE_NAME]\"/><Caption name=\"[Measures].[MEMBER_CAPTION]\"/></HierarchyInfo></AxisInfo>"
            + "</AxesInfo><CellInfo><FmtValue name=\"FORMATTED_VALUE\"/></CellInfo></OlapInfo><Axes>"
            + "<Axis name=\"Axis0\"><Tuples><Tuple><Member Hierarchy=\"[Date].[Year]\"><UName>[Date].[Year].&amp;[2010]</UName><Caption>2010</Caption></Member></Tuple>"
            + "<Tuple><Member Hierarchy=\"[Date].[Year]\"><UName>[Date].[Year].&amp;[2011]</UName><Caption>2011</Caption></Member></Tuple></Tuples></Axis>"
            + "<Axis name=\"Axis1\"><Tuples><Tuple><Member Hierarchy=\"[Measures]\"><UName>[Measures].[Sales]</UName><Caption>Sales</Caption></Member></Tuple></Tuples></Axis>"
            + "</Axes><CellData><Cell CellOrdinal=\"0\"><FmtValue>$1,200</FmtValue></Cell><Cell CellOrdinal=\"1\"><FmtValue>$3,400</FmtValue></Cell></CellData></root>";

        /// <summary>
        /// Cell ordinal 0 lands in row 0 under column "2010" and ordinal 1 under "2011". With two
        /// columns, a cell's ordinal is row × 2 + column.
        /// </summary>
        private static void AssertSalesGrid(Control control)
        {
            DataGridView grid = Assert.IsAssignableFrom<DataGridView>(control);
            Assert.Equal(new[] { "2010", "2011" }, grid.Columns.Cast<DataGridViewColumn>().Select(column => column.HeaderText));
            Assert.Equal("Sales", grid.Rows[0].HeaderCell.Value);
            Assert.Equal(new object[] { "$1,200", "$3,400" }, grid.Rows[0].Cells.Cast<DataGridViewCell>().Select(cell => cell.Value));
        }

        /// <summary>
        /// Each case is a SOAP body without a cell set, the expected start of the label text and a
        /// colour name. A fault with a faultstring shows that string, and a fault without one falls
        /// back to "The query failed". A root in the empty namespace shows blue "Empty result". The
        /// last body is not well-formed XML and gives red "Error loading cellset".
        /// </summary>
        [Theory]
        [InlineData("<soap:Fault><faultcode>soap:Client</faultcode><faultstring>Query (1, 8) The cube was not found.</faultstring></soap:Fault>", "Query (1, 8) The cube was not found.", "Red")]
        [InlineData("<soap:Fault><faultcode>soap:Client</faultcode></soap:Fault>", "The query failed", "Red")]
        [InlineData("<ExecuteResponse xmlns=\"urn:schemas-microsoft-com:xml-analysis\"><return><root xmlns=\"urn:schemas-microsoft-com:xml-analysis:empty\"/></return></ExecuteResponse>", "Empty result", "Blue")]
        [InlineData("<ExecuteResponse><return>", "Error loading cellset", "Red")]
        public void ResponseWithoutACellSetGivesALabel(string body, string text, string color)
        {
            Control label = ASControls.GetQueryGrid(string.Format(Envelope, body));

            Assert.IsType<Label>(label);
            // StartsWith lets the label add more after the expected text.
            Assert.StartsWith(text, label.Text);
            Assert.Equal(Color.FromName(color), label.ForeColor);
        }

        [Fact]
        public void CellSetResponseGivesTheGridWithCaptionsAndValues()
        {
            string body = "<ExecuteResponse xmlns=\"urn:schemas-microsoft-com:xml-analysis\"><return>" + CellSetRoot + "</return></ExecuteResponse>";

            AssertSalesGrid(ASControls.GetQueryGrid(string.Format(Envelope, body)));
        }

        [Fact]
        public void CellSetGivesTheGrid()
        {
            XmlReader reader = XmlReader.Create(new StringReader(CellSetRoot));
            // Moves the reader onto the root element before it is handed to CellSet.LoadXml.
            reader.Read();

            AssertSalesGrid(ASControls.GetQueryGrid(CellSet.LoadXml(reader)));
        }

        [Fact]
        public void GridThatCannotBeBuiltGivesARedLabelAndAMessage()
        {
            bool messageShown = false;
            Ui.WhenDialogOpens(dialog => { messageShown = true; Ui.Confirm(dialog); });

            // With a null CellSet the grid can't be built, so a message dialog must open and a red
            // label starting "Error doing reflection magic" must come back.
            Control label = ASControls.GetQueryGrid((CellSet)null);

            Assert.True(messageShown);
            Assert.Equal(Color.Red, label.ForeColor);
            Assert.StartsWith("Error doing reflection magic", label.Text);
        }
    }
}
