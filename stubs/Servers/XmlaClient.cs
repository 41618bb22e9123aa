// Stand-in for the Analysis Services server behind XmlaClient (Microsoft.AnalysisServices.Xmla, not served).
// It holds no cube data: a SELECT statement is answered with the axes and members that the statement itself
// names, in the form of an XMLA Execute response without cell values; any other statement with a soap:Fault.
using System.Collections;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Microsoft.AnalysisServices.Xmla
{
    public class XmlaClient
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private DbConnectionStringBuilder connection;

        public void Connect(string connectionString, bool unused)
        {
            connection = new DbConnectionStringBuilder { ConnectionString = connectionString };
        }

        public void Disconnect()
        {
            connection = null;
        }

        public string Send(string command, IDictionary properties)
        {
            string result;
            ExecuteStatement(command, out result, false, "", "");
            return result;
        }

        public void ExecuteStatement(string statement, out string result, bool skipResults, string properties, string parameters)
        {
            if (connection == null || !connection.ContainsKey("Data Source"))
            {
                throw new System.InvalidOperationException("The client is not connected to a server.");
            }

            // The axes stand up to the first FROM; the cube is named by the last, so that a subselect's FROM stands.
            Match select = Regex.Match(statement, @"\bSELECT\b(?<axes>.*?)\bFROM\b", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Match cube = Regex.Match(statement, @"\bFROM\s*\[(?<cube>[^\]]+)\]", RegexOptions.IgnoreCase | RegexOptions.RightToLeft);
            if (!select.Success || !cube.Success)
            {
                result = Fault("The statement is not a SELECT ... FROM [cube] query.");
                return;
            }

            // Each axis clause ends with ON COLUMNS, ON ROWS, ON 0 or ON 1, then a comma or the end.
            MatchCollection clauses = Regex.Matches(select.Groups["axes"].Value, @"\G(?<set>.*?)\bON\s+(?<axis>COLUMNS|ROWS|0|1)\b\s*(,|$)",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            string[][] axes = new string[clauses.Count][];
            for (int axis = 0; axis < clauses.Count; axis++)
            {
                string name = clauses[axis].Groups["axis"].Value.ToUpperInvariant();
                if ((name == "COLUMNS" || name == "0" ? 0 : 1) != axis)
                {
                    result = Fault("Axis " + name + " is not in its place: COLUMNS comes first, then ROWS.");
                    return;
                }

                // A member is a chain of bracketed names, such as [Date].[Year].&[2010], quoted or not.
                axes[axis] = Regex.Matches(clauses[axis].Groups["set"].Value, @"\[[^\]]+\](\.&?\[[^\]]+\])*").Cast<Match>().Select(member => member.Value).ToArray();
                if (axes[axis].Length == 0)
                {
                    result = Fault("The clause ON " + name + " names no member.");
                    return;
                }
            }

            if (clauses.Count == 0 || clauses[clauses.Count - 1].Index + clauses[clauses.Count - 1].Length != select.Groups["axes"].Length)
            {
                result = Fault("The axes of the statement can't be read: each ends with ON COLUMNS or ON ROWS.");
                return;
            }

            result = CellSet(cube.Groups["cube"].Value, axes);
        }

        private static string CellSet(string cube, string[][] axes)
        {
            XNamespace xmla = "urn:schemas-microsoft-com:xml-analysis";
            XNamespace md = "urn:schemas-microsoft-com:xml-analysis:mddataset";

            // Every member of an axis stands under the hierarchy of its first.
            string[] hierarchies = axes.Select(members => Hierarchy(members[0])).ToArray();
            return Envelope(new XElement(xmla + "ExecuteResponse", new XElement(xmla + "return", new XElement(md + "root",
                new XElement(md + "OlapInfo",
                    new XElement(md + "CubeInfo", new XElement(md + "Cube", new XElement(md + "CubeName", cube))),
                    new XElement(md + "AxesInfo", axes.Select((members, axis) => new XElement(md + "AxisInfo", new XAttribute("name", "Axis" + axis),
                        new XElement(md + "HierarchyInfo", new XAttribute("name", hierarchies[axis]),
                            new XElement(md + "UName", new XAttribute("name", hierarchies[axis] + ".[MEMBER_UNIQUE_NAME]")),
                            new XElement(md + "Caption", new XAttribute("name", hierarchies[axis] + ".[MEMBER_CAPTION]")))))),
                    new XElement(md + "CellInfo", new XElement(md + "FmtValue", new XAttribute("name", "FORMATTED_VALUE")))),
                new XElement(md + "Axes", axes.Select((members, axis) => new XElement(md + "Axis", new XAttribute("name", "Axis" + axis),
                    new XElement(md + "Tuples", members.Select(member => new XElement(md + "Tuple",
                        new XElement(md + "Member", new XAttribute("Hierarchy", hierarchies[axis]),
                            new XElement(md + "UName", member),
                            new XElement(md + "Caption", member.Substring(member.LastIndexOf('[') + 1).TrimEnd(']'))))))))),
                new XElement(md + "CellData", "")))));
        }

        /// <summary>
        /// The names before the member's last: [Date].[Year] for [Date].[Year].&amp;[2010], [Measures] for [Measures].[Sales].
        /// </summary>
        private static string Hierarchy(string member)
        {
            int end = member.LastIndexOf("].");
            return end < 0 ? member : member.Substring(0, end + 1);
        }

        private static string Fault(string message)
        {
            return Envelope(new XElement(Soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", message)));
        }

        /// <summary>
        /// The soap envelope as ASControls reads it: no XML declaration, no whitespace and no soap:Header.
        /// </summary>
        private static string Envelope(XElement body)
        {
            return new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", body)).ToString(SaveOptions.DisableFormatting);
        }
    }
}
