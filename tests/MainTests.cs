/*
 * Drives the Main form end to end through the Ui helpers and checks what its controls then show.
 * Each test passes its own name to Ui.Start or Ui.Traced. The trace tests run against the stub
 * servers, whose event feed and SQLite database are files in the working directory. The expected
 * values describe one small trace: rows 1 and 3 are QueryBegin events with EventClass 9, and row 2
 * is a QueryEnd event with EventClass 10.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MDXParameter;
using Xunit;

namespace Tests
{
    public class MainTests
    {
        /// <summary>
        /// Gives each row's value in the named column as text, in grid order. Convert.ToString
        /// turns null and DBNull into "", so a missing value compares as an empty string.
        /// </summary>
        private static string[] Column(DataGridView grid, string column)
        {
            return grid.Rows.Cast<DataGridViewRow>().Select(row => Convert.ToString(row.Cells[column].Value)).ToArray();
        }

        [Fact]
        public void SetupDialogTakesItsValuesOnOkAndKeepsTheOldOnesOnCancel()
        {
            using (Main main = Ui.Start("setup"))
            {
                // The name given to Ui.Start is expected back as both the trace server and the
                // database name.
                Assert.Equal("setup", Ui.Get<string>(main, "traceServer"));
                Assert.Equal("setup", Ui.Get<string>(main, "dbName"));

                string shown = null;
                // The handler records what the dialog showed, edits the database box and then
                // cancels. The asserts then check that the dialog was prefilled with the current
                // value and that Cancel discarded the edit.
                Ui.WhenDialogOpens(dialog =>
                {
                    DlgSetup setup = (DlgSetup)dialog;
                    shown = setup.txbDBName.Text;
                    setup.txbDBName.Text = "other";
                    setup.CancelButton.PerformClick();
                });
                Ui.Click(main, "connectionToolStripMenuItem");

                Assert.Equal("setup", shown);
                Assert.Equal("setup", Ui.Get<string>(main, "dbName"));
            }
        }

        [Fact]
        public void TraceFromStartToStopListsOnlyTheQueryBeginRows()
        {
            using (Main main = Ui.Traced("trace"))
            {
                DataGridView grid = Ui.Get<DataGridView>(main, "grdProfilerResults");
                // Only EventClass 9 rows are listed, and they keep RowNumber 1 and 3. So the
                // QueryEnd row 2 is hidden, not renumbered away.
                Assert.Equal(new[] { "9", "9" }, Column(grid, "EventClass"));
                Assert.Equal(new[] { "1", "3" }, Column(grid, "RowNumber"));
                Assert.Equal("Start Trace", Ui.Get<Button>(main, "btnStartTrace").Text);
                Assert.True(grid.Enabled);
                // the worker ended on its own after the trace was stopped, not by an abort
                Assert.Equal(ThreadState.Stopped, Ui.Get<Thread>(main, "worker").ThreadState);
            }
        }

        [Fact]
        public void StartTraceWithoutTheTemplateShowsAMessageAndDoesNotStart()
        {
            // Pointing the working directory at the temp folder is what leaves the template
            // unfound. The finally restores it even if the click throws, because the stubs' feed
            // and SQLite files are also resolved against it.
            string folder = Environment.CurrentDirectory;
            using (Main main = Ui.Start("notemplate"))
            {
                bool messageShown = false;
                Ui.WhenDialogOpens(dialog => { messageShown = true; Ui.Confirm(dialog); });
                Environment.CurrentDirectory = Path.GetTempPath();
                try
                {
                    Ui.Click(main, "btnStartTrace");
                }
                finally
                {
                    Environment.CurrentDirectory = folder;
                }

                Assert.True(messageShown);
                // The button still reading "Start Trace" shows that the trace never started.
                Assert.Equal("Start Trace", Ui.Get<Button>(main, "btnStartTrace").Text);
            }
        }

        [Fact]
        public void ModifySqlQueryRefreshesWithTheEditedQueryAndCancelClosesThePanel()
        {
            using (Main main = Ui.Traced("modify"))
            {
                Panel panel = Ui.Get<Panel>(main, "pnlModifySQL");
                Ui.Click(main, "btnModifyQuery");
                Assert.True(panel.Visible);

                // Appending a condition to the shown query and refreshing must close the panel and
                // leave only the Retail row.
                Ui.Get<TextBox>(main, "txbProfilerSQLQuery").Text += " and DatabaseName = 'Retail'";
                Ui.Click(main, "btnRefreshProfilerSQLResult");
                Assert.False(panel.Visible);
                Assert.Equal(new[] { "Retail" }, Column(Ui.Get<DataGridView>(main, "grdProfilerResults"), "DatabaseName"));

                Ui.Click(main, "btnModifyQuery");
                Ui.Click(main, "btnQueryCancel");
                Assert.False(panel.Visible);

                // a query without RequestParameters and DatabaseName still shows a row's query
                Ui.Click(main, "btnModifyQuery");
                // This query selects neither RequestParameters nor DatabaseName. Selecting the
                // second row must still show its TextData in txbMDX and leave the catalog label
                // empty.
                Ui.Get<TextBox>(main, "txbProfilerSQLQuery").Text = "select [RowNumber],[TextData],[EventClass] from MDXTraceQueryStart where RowNumber<>0";
                Ui.Click(main, "btnRefreshProfilerSQLResult");
                DataGridView grid = Ui.Get<DataGridView>(main, "grdProfilerResults");
                grid.CurrentCell = grid.Rows[1].Cells[0];
                Assert.Equal("SELECT [Measures].[Amount] ON 0 FROM [Retail]", Ui.Get<TextBox>(main, "txbMDX").Text);
                Assert.Equal("", Ui.Get<Label>(main, "lblCurrentOLAPDatabase").Text);
            }
        }

        [Fact]
        public void SelectingARowReplacesItsParametersLongerNamesFirstAndSetsTheCatalog()
        {
            using (Main main = Ui.Traced("select"))
            {
                DataGridView grid = Ui.Get<DataGridView>(main, "grdProfilerResults");
                TextBox mdx = Ui.Get<TextBox>(main, "txbMDX");
                // Selecting row index 1 sets the catalog to Retail, and row 0 then replaces it
                // with "Sales DW". So each selection resets the catalog.
                grid.CurrentCell = grid.Rows[1].Cells[0];
                Assert.Equal("Retail", Ui.Get<Label>(main, "lblCurrentOLAPDatabase").Text);

                grid.CurrentCell = grid.Rows[0].Cells[0];
                // The parameters @Year and @Year2 are replaced longer name first. If @Year went
                // first, @Year2 would become the year value followed by "2", since "@Year" is a
                // prefix of "@Year2".
                Assert.Equal("SELECT {STRTOMEMBER(\"[Date].[Year].&[2010]\"), STRTOMEMBER(\"[Date].[Year].&[2011]\")} ON COLUMNS FROM [Sales]", mdx.Text);
                Assert.Equal("Sales DW", Ui.Get<Label>(main, "lblCurrentOLAPDatabase").Text);
                Assert.Contains("<Name>Year2</Name>", Ui.Get<TextBox>(main, "txbParameters").Text);
                // The parameter XML is shown as text, and both parameters are bound as rows of a
                // DataTable.
                Assert.Equal(2, ((DataTable)Ui.Get<DataGridView>(main, "dgvParameters").DataSource).Rows.Count);

                // Clearing the box alone, without selecting the row again, must bring back the
                // query with its @Year and @Year2 placeholders.
                Ui.Get<CheckBox>(main, "cbxReplaceParameter").Checked = false;
                Assert.Equal("SELECT {STRTOMEMBER(@Year), STRTOMEMBER(@Year2)} ON COLUMNS FROM [Sales]", mdx.Text);
            }
        }

        [Fact]
        public void ViewQueryEndShowsEveryRowAndBackOnlyQueryBegin()
        {
            using (Main main = Ui.Traced("queryend"))
            {
                DataGridView grid = Ui.Get<DataGridView>(main, "grdProfilerResults");
                // The menu item toggles. The first click adds the QueryEnd row (EventClass 10) in
                // RowNumber order, and the second hides it again.
                Ui.Click(main, "viewQueryEndToolStripMenuItem");
                Assert.Equal(new[] { "9", "10", "9" }, Column(grid, "EventClass"));

                Ui.Click(main, "viewQueryEndToolStripMenuItem");
                Assert.Equal(new[] { "9", "9" }, Column(grid, "EventClass"));
            }
        }

        [Fact]
        public void SaveFileThenOpenFileGivesBackTheTraceWithItsHiddenRows()
        {
            // The file is deleted first so a file left by an earlier run can't make the open step
            // pass.
            string fileName = Path.Combine(Path.GetTempPath(), "trace.dataset");
            File.Delete(fileName);
            // The using block disposes the saving form before a fresh form opens the file, so the
            // rows must come from the file.
            using (Main main = Ui.Traced("savefile"))
            {
                Ui.WhenDialogOpens(dialog => Ui.ChooseFile(dialog, fileName));
                Ui.Click(main, "saveFileToolStripMenuItem");
            }

            using (Main main = Ui.Start("openfile"))
            {
                Ui.WhenDialogOpens(dialog => Ui.ChooseFile(dialog, fileName));
                Ui.Click(main, "openFileToolStripMenuItem");
                DataGridView grid = Ui.Get<DataGridView>(main, "grdProfilerResults");
                // The saved file keeps the hidden QueryEnd row 2. It stays hidden after opening
                // until the QueryEnd view is switched on.
                Assert.Equal(new[] { "1", "3" }, Column(grid, "RowNumber"));

                Ui.Click(main, "viewQueryEndToolStripMenuItem");
                Assert.Equal(new[] { "1", "2", "3" }, Column(grid, "RowNumber"));
            }
        }

        [Fact]
        public void ExecuteMdxShowsTheResultGridAndCopiesTheResponse()
        {
            using (Main main = Ui.Traced("execute"))
            {
                TabPage result = Ui.Get<TabPage>(main, "tabMDXResult");
                // Each execute is expected to open a dialog, which the handler passes to
                // Ui.Confirm.
                Ui.WhenDialogOpens(Ui.Confirm);
                Ui.Click(main, "btnExecMDX");

                // Single requires the result tab to hold exactly one control, the grid.
                DataGridView grid = (DataGridView)result.Controls.Cast<Control>().Single();
                Assert.Equal(new[] { "2010", "2011" }, grid.Columns.Cast<DataGridViewColumn>().Select(column => column.HeaderText));
                // The clipboard must hold the raw SOAP response, which starts with the envelope
                // element.
                Assert.StartsWith("<soap:Envelope", Clipboard.GetText());

                // This is not a SELECT, so the XmlaClient stub answers with a soap:Fault whose
                // message names SELECT. The tab must then hold only a red label, with the earlier
                // grid gone.
                Ui.Get<TextBox>(main, "txbMDX").Text = "DROP CUBE [Sales]";
                Ui.WhenDialogOpens(Ui.Confirm);
                Ui.Click(main, "btnExecMDX");
                Label fault = (Label)result.Controls.Cast<Control>().Single();
                Assert.Equal(Color.Red, fault.ForeColor);
                Assert.Contains("SELECT", fault.Text);
            }
        }

        [Fact]
        public void WordWrapTogglesCtrlACtrlCCopyTheQueryAndExitCloses()
        {
            // There is no using here because the exit menu item must dispose the form itself,
            // which is checked at the end.
            Main main = Ui.Traced("keys");
            TextBox mdx = Ui.Get<TextBox>(main, "txbMDX");
            Ui.Click(main, "wordWrapToolStripMenuItem");
            // One menu item toggles WordWrap on both txbMDX and txbParameters.
            Assert.True(mdx.WordWrap && Ui.Get<TextBox>(main, "txbParameters").WordWrap);
            Ui.Click(main, "wordWrapToolStripMenuItem");
            Assert.False(mdx.WordWrap);

            // OnKeyDown is protected, so it is called by reflection to raise KeyDown on a text box
            // as a key press would. Ctrl+A then Ctrl+C must leave that box's whole text on the
            // clipboard.
            MethodInfo keyDown = typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic);
            keyDown.Invoke(mdx, new object[] { new KeyEventArgs(Keys.Control | Keys.A) });
            keyDown.Invoke(mdx, new object[] { new KeyEventArgs(Keys.Control | Keys.C) });
            Assert.Equal(mdx.Text, Clipboard.GetText());
            TextBox parameters = Ui.Get<TextBox>(main, "txbParameters");
            keyDown.Invoke(parameters, new object[] { new KeyEventArgs(Keys.Control | Keys.A) });
            keyDown.Invoke(parameters, new object[] { new KeyEventArgs(Keys.Control | Keys.C) });
            Assert.Equal(parameters.Text, Clipboard.GetText());

            // exit while a trace runs: its worker must not keep the process alive
            Ui.Click(main, "btnStartTrace");
            Ui.Click(main, "exitToolStripMenuItem");
            Assert.True(main.IsDisposed);
            Assert.True(Ui.Get<Thread>(main, "worker").IsBackground);
        }
    }
}
