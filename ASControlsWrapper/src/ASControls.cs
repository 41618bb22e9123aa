/*
 * Builds a Windows Forms grid that shows an Analysis Services cell set. It loads the
 * Microsoft.AnalysisServices.Controls assembly at run time and drives its types through
 * reflection, so no compile-time reference is needed. The string overload parses a SOAP response
 * and returns a label for a fault or an empty result. Otherwise it loads a CellSet and passes it
 * to the CellSet overload. That overload creates the grid, a result formatter and a cell-set
 * binder, computes column widths, writes the binder and widths into the formatter's fields, then
 * calls PrepareGrid. Exceptions in either overload become a docked red label.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.AnalysisServices.AdomdClient;
using System.Drawing;
using System.Reflection;
using System.IO;
using System.Xml;

namespace ASControlsWrapper
{
    /// <summary>
    /// ASControls without the need for strongly refrencing the assesmbly
    /// </summary>
    public class ASControls
    {
        /// <summary>
        /// Get query grid, constructs the grid using reflection
        /// </summary>
        /// <param name="cs">The cs.</param>
        /// <returns></returns>
        public static Control GetQueryGrid(CellSet cs)
        {
            try
            {
                Control result = null;

                // Get the needed types
                Assembly asemb = Assembly.Load("Microsoft.AnalysisServices.Controls");
                // GetType with throwOnError true and ignoreCase false throws if any of these exact
                // type names is absent, and the catch below handles that.
                Type asmdMDXQueryGrid = asemb.GetType("Microsoft.AnalysisServices.Controls.QueryExecution.MDXQueryGrid", true, false);
                Type asmdMDXQueryResultFormatter = asemb.GetType("Microsoft.AnalysisServices.Controls.QueryExecution.MDXQueryResultFormatter", true, false);
                Type asmdIMessageTextBlockWriter = asemb.GetType("Microsoft.AnalysisServices.Controls.QueryExecution.IMessageTextBlockWriter", true, false);
                Type asmdMDXGridCellSetBinder = asemb.GetType("Microsoft.AnalysisServices.Controls.MDXGridCellSetBinder", true, false);

                // Create an empty query grid
                ConstructorInfo mdxGridConstructor = asmdMDXQueryGrid.GetConstructor(new Type[] { });
                // If no parameterless constructor exists, GetConstructor yields null and this
                // Invoke throws, which is also caught below.
                result = (Control)mdxGridConstructor.Invoke(new object[] { });
                result.Dock = DockStyle.Fill;

                // create the instances we need
                ConstructorInfo mdxRFConstructor = asmdMDXQueryResultFormatter.GetConstructor(new Type[] { asmdIMessageTextBlockWriter, typeof(CellSet), asmdMDXQueryGrid });
                // The formatter is tied to both the cell set and the grid it will fill, and its
                // message writer argument is passed as null.
                object queryResultFormatter = mdxRFConstructor.Invoke(new object[] { null, cs, result });

                ConstructorInfo mdxGridCellSetBinderConstructor = asmdMDXGridCellSetBinder.GetConstructor(new Type[] { typeof(CellSet) });
                object GridBinder = mdxGridCellSetBinderConstructor.Invoke(new object[] { cs });

                #region GridBinder.CalculateColumnWidths(g, mdxGrid.Font, (uint)mdxGrid.Width, null)
                object columnWidths = null;
                // This Graphics for handle zero is used only for the width calculation, and the
                // finally disposes it whether or not the call succeeds.
                Graphics g = Graphics.FromHwnd(IntPtr.Zero);
                try
                {
                    MethodInfo mi = asmdMDXGridCellSetBinder.GetMethod("CalculateColumnWidths",
                        BindingFlags.Instance
                        | BindingFlags.Public
                        | BindingFlags.NonPublic, null, new Type[] { typeof(Graphics), typeof(Font), typeof(uint), typeof(MethodInvoker) }, null);

                    // The arguments are the Graphics, a null font, a width of 3000 as uint and a
                    // null callback. The untyped result is only stored into the formatter.
                    columnWidths = mi.Invoke(GridBinder, new object[] { g, null, (uint)3000, null });
                }
                finally
                {
                    if (g != null)
                        g.Dispose();
                }
                #endregion

                #region star the object up
                FieldInfo gridBinderField = asmdMDXQueryResultFormatter.GetField("m_gridBinder",
                    BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
                FieldInfo columnWidthsField = asmdMDXQueryResultFormatter.GetField("m_arrayColumnWidths",
                    BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);

                // Both fields must be set before PrepareGrid runs, because it takes no arguments
                // and reaches the binder and widths only through these fields.
                gridBinderField.SetValue(queryResultFormatter, GridBinder);

                columnWidthsField.SetValue(queryResultFormatter, columnWidths);

                // call non public method
                MethodInfo prepareGridMethod = asmdMDXQueryResultFormatter.GetMethod(
                "PrepareGrid",
                BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
                prepareGridMethod.Invoke(queryResultFormatter, new object[] { });
                #endregion

                return result;
            }
            catch (Exception ex)
            {
                // The detailed text with the exception goes into the returned label, while the
                // message box shows only a short instruction about where the assemblies belong.
                string message = "Error doing reflection magic. Possibly Microsoft.AnalysisServices.Controls.dll or one of its references is missing.";
                message += "\n" + ex.ToString();
                MessageBox.Show("Please copy all the assemblies from ASControlsWrapper\\dll to the same folder as ASControlsWrapper");

                return GetErrorLabel(message);
            }
        }

     
        /// <summary>
        /// Gets the query grid.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <returns></returns>
        public static Control GetQueryGrid(string response)
        {
            try
            {
                CellSet cs = null;
                TextReader tr = new StringReader(response);
                XmlReader xr = XmlReader.Create(tr);

                // Each Read advances one node, so these calls expect the response to open directly
                // with Envelope, Header and Body in that order.
                xr.Read(); // : Envelope
                xr.Read(); // : Header
                xr.Read(); // : Body
                
                //find Error
                    if (xr.Name == "soap:Fault")
                    {
                        while (xr.Name != "faultstring" && xr.Read()) ;

                        // The loop stops at a faultstring element or at the end of input. The
                        // element's text becomes the error label; otherwise a generic failure
                        // message is used.
                        if (xr.Name == "faultstring")
                        {
                            return GetErrorLabel(xr.ReadElementContentAsString());
                        }
                        else
                        {
                            return GetErrorLabel("The query failed");
                        }
                    }

                xr.Read(); // : Body
                // After these reads the reader sits on ExecuteResponse. A self-closing element
                // there means no cell set came back.
                xr.Read(); // : ExecuteResponse

                
                // find empty result
                if (xr.IsEmptyElement)
                {
                    return GetMessageLabel("Empty result");
                }

                // LoadXml reads the cell set from the reader's current position.
                cs = CellSet.LoadXml(xr);

                return GetQueryGrid(cs);
            }
            catch (Exception ex)
            {
                // This catch handles malformed XML and LoadXml failures, because the other
                // overload already turns grid construction errors into labels.
                string message = "Error loading cellset";
                message += "\n" + ex.ToString();

                return GetErrorLabel(message);
            }
        }

        #region helpers
        /// <summary>
        /// Every label fills its container, so callers can use it in place of the grid without
        /// changing the layout.
        /// </summary>
        private static Label GetLabel(string message, Color color)
        {
            Label label = new Label();
            label.Text = message;
            label.ForeColor = color;
            label.Dock = DockStyle.Fill;

            return label;
        }

        private static Label GetErrorLabel(string message)
        {
            return GetLabel(message, Color.Red);
        }

        private static Label GetMessageLabel(string message)
        {
            return GetLabel(message, Color.Blue);
        }
        #endregion

    }
}
