using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.Data;
using MDXParameter;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Drives the program as a user would: its dialogs are answered, its controls clicked.
    /// </summary>
    internal static class Ui
    {
        static Ui()
        {
            // A fault in a handler fails the test, where the program would open a dialog that waits for a user.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
        }

        /// <summary>
        /// A feed of three events: a Query Begin with the parameters Year and Year2, its Query End, and a Query
        /// Begin without parameters on another database.
        /// </summary>
        internal const string Feed = @"<TraceEvents>
  <Event><EventClass>9</EventClass><DatabaseName>Sales DW</DatabaseName>
    <TextData>SELECT {STRTOMEMBER(@Year), STRTOMEMBER(@Year2)} ON COLUMNS FROM [Sales]</TextData>
    <RequestParameters><![CDATA[<Parameters><Parameter><Name>Year</Name><Value>[Date].[Year].&amp;[2010]</Value></Parameter><Parameter><Name>Year2</Name><Value>[Date].[Year].&amp;[2011]</Value></Parameter></Parameters>]]></RequestParameters></Event>
  <Event><EventClass>10</EventClass><DatabaseName>Sales DW</DatabaseName>
    <TextData>SELECT {STRTOMEMBER(@Year), STRTOMEMBER(@Year2)} ON COLUMNS FROM [Sales]</TextData></Event>
  <Event><EventClass>9</EventClass><DatabaseName>Retail</DatabaseName>
    <TextData>SELECT [Measures].[Amount] ON 0 FROM [Retail]</TextData></Event>
</TraceEvents>";

        /// <summary>
        /// Acts on the next modal form, a dialog or a message box, once it has had half a second to settle.
        /// </summary>
        internal static void WhenDialogOpens(Action<Form> act)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 500 };
            timer.Tick += (sender, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Modal);
                if (dialog != null)
                {
                    timer.Dispose();
                    act(dialog);
                }
            };
            timer.Start();
        }

        internal static void Confirm(Form dialog)
        {
            dialog.Controls.OfType<Button>().First().PerformClick();
        }

        internal static void ChooseFile(Form dialog, string fileName)
        {
            dialog.Controls.OfType<ComboBox>().First(box => box.DropDownStyle != ComboBoxStyle.DropDownList).Text = fileName;
            dialog.Controls.OfType<Button>().First(button => button.Text == "Save" || button.Text == "Open").PerformClick();
        }

        internal static T Get<T>(Main main, string field)
        {
            return (T)typeof(Main).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(main);
        }

        internal static void Click(Main main, string field)
        {
            object item = Get<object>(main, field);
            if (item is Button)
            {
                ((Button)item).PerformClick();
            }
            else
            {
                ((ToolStripItem)item).PerformClick();
            }
        }

        /// <summary>
        /// Starts the program; its setup dialog is pointed at the trace server and database named name.
        /// </summary>
        internal static Main Start(string name)
        {
            WhenDialogOpens(dialog =>
            {
                DlgSetup setup = (DlgSetup)dialog;
                setup.txbTraceServer.Text = name;
                setup.txbDBName.Text = name;
                setup.AcceptButton.PerformClick();
            });
            Main main = new Main();
            main.Show();
            return main;
        }

        /// <summary>
        /// Starts the program, then traces the server's feed from Start Trace until all of it is written, and stops.
        /// </summary>
        internal static Main Traced(string name)
        {
            File.WriteAllText(name + ".xml", Feed);
            Main main = Start(name);
            Click(main, "btnStartTrace");
            for (int wait = 0; wait < 100 && Rows(name) < 3; wait++)
            {
                Thread.Sleep(100);
            }

            Click(main, "btnStartTrace");
            return main;
        }

        private static long Rows(string database)
        {
            DataSet rows = SqlHelper.ExecuteDataset("Data Source=localhost;initial catalog=" + database, CommandType.Text, "select count(*) from MDXTraceQueryStart");
            return (long)rows.Tables[0].Rows[0][0];
        }
    }
}
