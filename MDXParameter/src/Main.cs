/*
 * Captures Analysis Services query events into a SQL Server table, lists them in a grid, and shows
 * each query's MDX with its parameter values written in. Start runs a trace reader whose events a
 * background thread copies into the table; Stop ends that thread and runs an editable SQL query
 * against the table to fill a DataSet. Choosing a grid row fills the MDX and parameter tabs,
 * substituting parameters from the row's XML. The DataSet can also be saved to a file or loaded
 * back in place of the query, and both paths feed the same filtered view that the grid and the row
 * handler share.
 */
namespace MDXParameter
{
    using Microsoft.SqlServer.Management.Common;
    using Microsoft.SqlServer.Management.Trace;
    using System;
    using System.Windows.Forms;
    using System.Threading;
    using System.Data;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Data.SqlClient;
    using Microsoft.ApplicationBlocks.Data;

    public class Main : Form
    {
        private System.ComponentModel.IContainer components = null;		
        /// <summary>
        /// Raw TextData of the row last entered in the grid, kept so that unchecking Replace
        /// Parameter can put back the text without substitution.
        /// </summary>
        private string OriginalMDX = "";

        // Trace Database Info
        private string traceServer = "localhost";
        /// <summary>
        /// These connection defaults seed the setup dialog and are replaced only when that dialog
        /// returns OK; the trace, the table writer, the results query and MDX execution all read
        /// the current values.
        /// </summary>
        private string sqlServer = "localhost";
        private string dbName = "MDX";
        private string tableName = "MDXTraceQueryStart";
        
        /// <summary>
        /// Trace state shared with the worker thread: "stop" when idle, "start" while running,
        /// "stopping" during shutdown; StartStopTrace branches on it and DoWork loops until it
        /// leaves "start".
        /// </summary>
        string traceStatus = "stop";

        public Main()
        {
            InitializeComponent();
        }

        private Button btnStartTrace;
        private Button btnModifyQuery;
        private Label label1;
        private CheckBox cbxReplaceParameter;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem confgToolStripMenuItem;
        private ToolStripMenuItem traceToolStripMenuItem;
        private ToolStripMenuItem connectionToolStripMenuItem;
        private ToolStripMenuItem startToolStripMenuItem;
        private PictureBox picRunning;
        private ToolStripMenuItem stopToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private Label lblCurrentOLAPDatabase;
        private Button btnExecMDX;
        private ToolStripMenuItem wordWrapToolStripMenuItem;
        private ToolStripMenuItem openFileToolStripMenuItem;
        private ToolStripMenuItem saveFileToolStripMenuItem;
        private ToolStripMenuItem viewQueryEndToolStripMenuItem;
        private SplitContainer splitContainer1;
        private Panel pnlModifySQL;
        private Button btnQueryCancel;
        private TextBox txbProfilerSQLQuery;
        private Button btnRefreshProfilerSQLResult;
        private DataGridView grdProfilerResults;
        private TabControl TabControl;
        private TabPage tabMDX;
        private TextBox txbMDX;
        private TabPage tabParaemtersXML;
        private TextBox txbParameters;
        private TabPage tabParametersGrid;
        private DataGridView dgvParameters;
        private TabPage tabMDXResult;
        private StatusStrip Status;
        private ToolStripStatusLabel lblProfilerStatus;
        private Panel panel1;
        private SplitContainer splitContainer2;
       
        /// <summary>
        /// A new setup dialog is created each time it is shown, seeded with the current connection
        /// values.
        /// </summary>
        private DlgSetup DialogLogin;
        private Thread worker;
        /// <summary>
        /// Created on each Start; it copies events from trcServer into the SQL table, and only the
        /// worker thread calls its Write.
        /// </summary>
        private TraceTable tableWriter;
        private TraceServer trcServer;

        /// <summary>
        /// ds holds the last result, from the SQL query or from a loaded file; dv is the filtered
        /// view of its first table bound to the grid, and RowEnter indexes dv by grid row number,
        /// so both must be replaced together.
        /// </summary>
        private DataSet ds;
        private DataView dv;

        /// <summary>
        /// Disposes the designer container only on an explicit dispose, then lets the base form
        /// release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires every event handler; at startup Stop is disabled, Modify SQL
        /// Query and Execute MDX are hidden, and Replace Parameter starts checked.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            this.btnStartTrace = new System.Windows.Forms.Button();
            this.cbxReplaceParameter = new System.Windows.Forms.CheckBox();
            this.btnModifyQuery = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.confgToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.connectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.wordWrapToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.traceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.startToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.picRunning = new System.Windows.Forms.PictureBox();
            this.lblCurrentOLAPDatabase = new System.Windows.Forms.Label();
            this.btnExecMDX = new System.Windows.Forms.Button();
            this.viewQueryEndToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.txbProfilerSQLQuery = new System.Windows.Forms.TextBox();
            this.pnlModifySQL = new System.Windows.Forms.Panel();
            this.grdProfilerResults = new System.Windows.Forms.DataGridView();
            this.btnRefreshProfilerSQLResult = new System.Windows.Forms.Button();
            this.btnQueryCancel = new System.Windows.Forms.Button();
            this.Status = new System.Windows.Forms.StatusStrip();
            this.lblProfilerStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.TabControl = new System.Windows.Forms.TabControl();
            this.tabMDXResult = new System.Windows.Forms.TabPage();
            this.tabParametersGrid = new System.Windows.Forms.TabPage();
            this.dgvParameters = new System.Windows.Forms.DataGridView();
            this.tabParaemtersXML = new System.Windows.Forms.TabPage();
            this.txbParameters = new System.Windows.Forms.TextBox();
            this.tabMDX = new System.Windows.Forms.TabPage();
            this.txbMDX = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.menuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picRunning)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.pnlModifySQL.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdProfilerResults)).BeginInit();
            this.Status.SuspendLayout();
            this.TabControl.SuspendLayout();
            this.tabParametersGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvParameters)).BeginInit();
            this.tabParaemtersXML.SuspendLayout();
            this.tabMDX.SuspendLayout();
            this.panel1.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnStartTrace
            // 
            this.btnStartTrace.Location = new System.Drawing.Point(199, 1);
            this.btnStartTrace.Name = "btnStartTrace";
            this.btnStartTrace.Size = new System.Drawing.Size(75, 23);
            this.btnStartTrace.TabIndex = 0;
            this.btnStartTrace.Text = "Start Trace";
            this.btnStartTrace.UseVisualStyleBackColor = true;
            this.btnStartTrace.Click += new System.EventHandler(this.btnStartTrace_Click);
            // 
            // cbxReplaceParameter
            // 
            this.cbxReplaceParameter.AutoSize = true;
            this.cbxReplaceParameter.Checked = true;
            this.cbxReplaceParameter.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbxReplaceParameter.Location = new System.Drawing.Point(685, 4);
            this.cbxReplaceParameter.Name = "cbxReplaceParameter";
            this.cbxReplaceParameter.Size = new System.Drawing.Size(117, 17);
            this.cbxReplaceParameter.TabIndex = 16;
            this.cbxReplaceParameter.Text = "Replace Parameter";
            this.cbxReplaceParameter.UseVisualStyleBackColor = true;
            this.cbxReplaceParameter.CheckedChanged += new System.EventHandler(this.cbxReplaceParameter_CheckedChanged);
            // 
            // btnModifyQuery
            // 
            this.btnModifyQuery.Location = new System.Drawing.Point(305, 1);
            this.btnModifyQuery.Name = "btnModifyQuery";
            this.btnModifyQuery.Size = new System.Drawing.Size(106, 23);
            this.btnModifyQuery.TabIndex = 12;
            this.btnModifyQuery.Text = "Modify SQL Query";
            this.btnModifyQuery.UseVisualStyleBackColor = true;
            this.btnModifyQuery.Visible = false;
            this.btnModifyQuery.Click += new System.EventHandler(this.btnModifyQuery_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(487, 89);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0, 13);
            this.label1.TabIndex = 13;
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.confgToolStripMenuItem,
            this.traceToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(996, 24);
            this.menuStrip1.TabIndex = 14;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openFileToolStripMenuItem,
            this.saveFileToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // openFileToolStripMenuItem
            // 
            this.openFileToolStripMenuItem.Name = "openFileToolStripMenuItem";
            this.openFileToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.openFileToolStripMenuItem.Text = "Open File";
            this.openFileToolStripMenuItem.Click += new System.EventHandler(this.openFileToolStripMenuItem_Click);
            // 
            // saveFileToolStripMenuItem
            // 
            this.saveFileToolStripMenuItem.Name = "saveFileToolStripMenuItem";
            this.saveFileToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.saveFileToolStripMenuItem.Text = "Save File";
            this.saveFileToolStripMenuItem.Click += new System.EventHandler(this.saveFileToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // confgToolStripMenuItem
            // 
            this.confgToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.connectionToolStripMenuItem,
            this.wordWrapToolStripMenuItem,
            this.viewQueryEndToolStripMenuItem});
            this.confgToolStripMenuItem.Name = "confgToolStripMenuItem";
            this.confgToolStripMenuItem.Size = new System.Drawing.Size(93, 20);
            this.confgToolStripMenuItem.Text = "Configuration";
            // 
            // connectionToolStripMenuItem
            // 
            this.connectionToolStripMenuItem.Name = "connectionToolStripMenuItem";
            this.connectionToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.connectionToolStripMenuItem.Text = "Connection";
            this.connectionToolStripMenuItem.Click += new System.EventHandler(this.connectionToolStripMenuItem_Click);
            // 
            // wordWrapToolStripMenuItem
            // 
            this.wordWrapToolStripMenuItem.Name = "wordWrapToolStripMenuItem";
            this.wordWrapToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.wordWrapToolStripMenuItem.Text = "Word Wrap";
            this.wordWrapToolStripMenuItem.Click += new System.EventHandler(this.wordWrapToolStripMenuItem_Click);
            // 
            // traceToolStripMenuItem
            // 
            this.traceToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.startToolStripMenuItem,
            this.stopToolStripMenuItem});
            this.traceToolStripMenuItem.Name = "traceToolStripMenuItem";
            this.traceToolStripMenuItem.Size = new System.Drawing.Size(48, 20);
            this.traceToolStripMenuItem.Text = "Trace";
            // 
            // startToolStripMenuItem
            // 
            this.startToolStripMenuItem.Name = "startToolStripMenuItem";
            this.startToolStripMenuItem.Size = new System.Drawing.Size(98, 22);
            this.startToolStripMenuItem.Text = "Start";
            this.startToolStripMenuItem.Click += new System.EventHandler(this.startToolStripMenuItem_Click);
            // 
            // stopToolStripMenuItem
            // 
            this.stopToolStripMenuItem.Enabled = false;
            this.stopToolStripMenuItem.Name = "stopToolStripMenuItem";
            this.stopToolStripMenuItem.Size = new System.Drawing.Size(98, 22);
            this.stopToolStripMenuItem.Text = "Stop";
            this.stopToolStripMenuItem.Click += new System.EventHandler(this.stopToolStripMenuItem_Click);
            // 
            // picRunning
            // 
            this.picRunning.Image = global::MDXParameter.Properties.Resources.egg_timer_icon_rw;
            this.picRunning.Location = new System.Drawing.Point(280, -2);
            this.picRunning.Name = "picRunning";
            this.picRunning.Size = new System.Drawing.Size(18, 32);
            this.picRunning.TabIndex = 15;
            this.picRunning.TabStop = false;
            this.picRunning.Visible = false;
            // 
            // lblCurrentOLAPDatabase
            // 
            this.lblCurrentOLAPDatabase.AutoSize = true;
            this.lblCurrentOLAPDatabase.Location = new System.Drawing.Point(704, 5);
            this.lblCurrentOLAPDatabase.Name = "lblCurrentOLAPDatabase";
            this.lblCurrentOLAPDatabase.Size = new System.Drawing.Size(0, 13);
            this.lblCurrentOLAPDatabase.TabIndex = 17;
            // 
            // btnExecMDX
            // 
            this.btnExecMDX.Location = new System.Drawing.Point(417, 1);
            this.btnExecMDX.Name = "btnExecMDX";
            this.btnExecMDX.Size = new System.Drawing.Size(89, 23);
            this.btnExecMDX.TabIndex = 18;
            this.btnExecMDX.Text = "Excecute MDX";
            this.btnExecMDX.UseVisualStyleBackColor = true;
            this.btnExecMDX.Visible = false;
            this.btnExecMDX.Click += new System.EventHandler(this.btnExecMDX_Click);
            // 
            // viewQueryEndToolStripMenuItem
            // 
            this.viewQueryEndToolStripMenuItem.Name = "viewQueryEndToolStripMenuItem";
            this.viewQueryEndToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.viewQueryEndToolStripMenuItem.Text = "View Query End";
            this.viewQueryEndToolStripMenuItem.Click += new System.EventHandler(this.viewQueryEndToolStripMenuItem_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.pnlModifySQL);
            this.splitContainer1.Panel1.Controls.Add(this.grdProfilerResults);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Size = new System.Drawing.Size(996, 568);
            this.splitContainer1.SplitterDistance = 234;
            this.splitContainer1.TabIndex = 20;
            // 
            // txbProfilerSQLQuery
            // 
            this.txbProfilerSQLQuery.Location = new System.Drawing.Point(8, 0);
            this.txbProfilerSQLQuery.Multiline = true;
            this.txbProfilerSQLQuery.Name = "txbProfilerSQLQuery";
            this.txbProfilerSQLQuery.Size = new System.Drawing.Size(634, 127);
            this.txbProfilerSQLQuery.TabIndex = 0;
            // 
            // pnlModifySQL
            // 
            this.pnlModifySQL.Controls.Add(this.btnQueryCancel);
            this.pnlModifySQL.Controls.Add(this.txbProfilerSQLQuery);
            this.pnlModifySQL.Controls.Add(this.btnRefreshProfilerSQLResult);
            this.pnlModifySQL.Location = new System.Drawing.Point(335, 6);
            this.pnlModifySQL.Name = "pnlModifySQL";
            this.pnlModifySQL.Size = new System.Drawing.Size(649, 168);
            this.pnlModifySQL.TabIndex = 12;
            this.pnlModifySQL.Visible = false;
            // 
            // grdProfilerResults
            // 
            this.grdProfilerResults.AllowUserToAddRows = false;
            this.grdProfilerResults.AllowUserToOrderColumns = true;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grdProfilerResults.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.grdProfilerResults.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.grdProfilerResults.DefaultCellStyle = dataGridViewCellStyle2;
            this.grdProfilerResults.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdProfilerResults.Location = new System.Drawing.Point(0, 0);
            this.grdProfilerResults.Name = "grdProfilerResults";
            this.grdProfilerResults.ReadOnly = true;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grdProfilerResults.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.grdProfilerResults.Size = new System.Drawing.Size(996, 234);
            this.grdProfilerResults.TabIndex = 10;
            this.grdProfilerResults.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.grdProfilerResults_RowEnter);
            // 
            // btnRefreshProfilerSQLResult
            // 
            this.btnRefreshProfilerSQLResult.Location = new System.Drawing.Point(522, 136);
            this.btnRefreshProfilerSQLResult.Name = "btnRefreshProfilerSQLResult";
            this.btnRefreshProfilerSQLResult.Size = new System.Drawing.Size(104, 23);
            this.btnRefreshProfilerSQLResult.TabIndex = 1;
            this.btnRefreshProfilerSQLResult.Text = "Refresh";
            this.btnRefreshProfilerSQLResult.UseVisualStyleBackColor = true;
            this.btnRefreshProfilerSQLResult.Click += new System.EventHandler(this.btnRefreshProfilerSQLResult_Click);
            // 
            // btnQueryCancel
            // 
            this.btnQueryCancel.Location = new System.Drawing.Point(418, 136);
            this.btnQueryCancel.Name = "btnQueryCancel";
            this.btnQueryCancel.Size = new System.Drawing.Size(75, 23);
            this.btnQueryCancel.TabIndex = 2;
            this.btnQueryCancel.Text = "Cancel";
            this.btnQueryCancel.UseVisualStyleBackColor = true;
            this.btnQueryCancel.Click += new System.EventHandler(this.btnQueryCancel_Click);
            // 
            // Status
            // 
            this.Status.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Status.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblProfilerStatus});
            this.Status.Location = new System.Drawing.Point(0, 0);
            this.Status.Name = "Status";
            this.Status.Size = new System.Drawing.Size(996, 26);
            this.Status.TabIndex = 18;
            this.Status.Text = "statusStrip1";
            // 
            // lblProfilerStatus
            // 
            this.lblProfilerStatus.Name = "lblProfilerStatus";
            this.lblProfilerStatus.Size = new System.Drawing.Size(104, 15);
            this.lblProfilerStatus.Text = "Profiler Trace Stop";
            // 
            // TabControl
            // 
            this.TabControl.Controls.Add(this.tabMDX);
            this.TabControl.Controls.Add(this.tabParaemtersXML);
            this.TabControl.Controls.Add(this.tabParametersGrid);
            this.TabControl.Controls.Add(this.tabMDXResult);
            this.TabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TabControl.Location = new System.Drawing.Point(0, 0);
            this.TabControl.Name = "TabControl";
            this.TabControl.SelectedIndex = 0;
            this.TabControl.Size = new System.Drawing.Size(996, 300);
            this.TabControl.TabIndex = 19;
            // 
            // tabMDXResult
            // 
            this.tabMDXResult.Location = new System.Drawing.Point(4, 22);
            this.tabMDXResult.Name = "tabMDXResult";
            this.tabMDXResult.Size = new System.Drawing.Size(794, 423);
            this.tabMDXResult.TabIndex = 3;
            this.tabMDXResult.Text = "MDX Result";
            this.tabMDXResult.UseVisualStyleBackColor = true;
            // 
            // tabParametersGrid
            // 
            this.tabParametersGrid.Controls.Add(this.dgvParameters);
            this.tabParametersGrid.Location = new System.Drawing.Point(4, 22);
            this.tabParametersGrid.Name = "tabParametersGrid";
            this.tabParametersGrid.Size = new System.Drawing.Size(794, 423);
            this.tabParametersGrid.TabIndex = 2;
            this.tabParametersGrid.Text = "tabParametersGrid";
            this.tabParametersGrid.UseVisualStyleBackColor = true;
            // 
            // dgvParameters
            // 
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvParameters.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle4;
            this.dgvParameters.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle5.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle5.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle5.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle5.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle5.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvParameters.DefaultCellStyle = dataGridViewCellStyle5;
            this.dgvParameters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvParameters.Location = new System.Drawing.Point(0, 0);
            this.dgvParameters.Name = "dgvParameters";
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle6.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle6.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle6.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle6.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle6.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvParameters.RowHeadersDefaultCellStyle = dataGridViewCellStyle6;
            this.dgvParameters.Size = new System.Drawing.Size(794, 423);
            this.dgvParameters.TabIndex = 0;
            // 
            // tabParaemtersXML
            // 
            this.tabParaemtersXML.Controls.Add(this.txbParameters);
            this.tabParaemtersXML.Location = new System.Drawing.Point(4, 22);
            this.tabParaemtersXML.Name = "tabParaemtersXML";
            this.tabParaemtersXML.Padding = new System.Windows.Forms.Padding(3);
            this.tabParaemtersXML.Size = new System.Drawing.Size(794, 423);
            this.tabParaemtersXML.TabIndex = 1;
            this.tabParaemtersXML.Text = "Parameters XML";
            this.tabParaemtersXML.UseVisualStyleBackColor = true;
            // 
            // txbParameters
            // 
            this.txbParameters.AcceptsReturn = true;
            this.txbParameters.AcceptsTab = true;
            this.txbParameters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txbParameters.Location = new System.Drawing.Point(3, 3);
            this.txbParameters.Multiline = true;
            this.txbParameters.Name = "txbParameters";
            this.txbParameters.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txbParameters.Size = new System.Drawing.Size(788, 417);
            this.txbParameters.TabIndex = 15;
            this.txbParameters.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txbParameters_KeyDown);
            // 
            // tabMDX
            // 
            this.tabMDX.Controls.Add(this.txbMDX);
            this.tabMDX.Location = new System.Drawing.Point(4, 22);
            this.tabMDX.Name = "tabMDX";
            this.tabMDX.Padding = new System.Windows.Forms.Padding(3);
            this.tabMDX.Size = new System.Drawing.Size(988, 274);
            this.tabMDX.TabIndex = 0;
            this.tabMDX.Text = "MDX";
            this.tabMDX.UseVisualStyleBackColor = true;
            // 
            // txbMDX
            // 
            this.txbMDX.AcceptsReturn = true;
            this.txbMDX.AcceptsTab = true;
            this.txbMDX.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txbMDX.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.txbMDX.Location = new System.Drawing.Point(3, 3);
            this.txbMDX.MaxLength = 0;
            this.txbMDX.Multiline = true;
            this.txbMDX.Name = "txbMDX";
            this.txbMDX.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txbMDX.Size = new System.Drawing.Size(982, 268);
            this.txbMDX.TabIndex = 13;
            this.txbMDX.WordWrap = false;
            this.txbMDX.TextChanged += new System.EventHandler(this.txbMDX_TextChanged);
            this.txbMDX.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txbMDX_KeyDown);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.splitContainer1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(996, 568);
            this.panel1.TabIndex = 11;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer2.IsSplitterFixed = true;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.TabControl);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.Status);
            this.splitContainer2.Size = new System.Drawing.Size(996, 330);
            this.splitContainer2.SplitterDistance = 300;
            this.splitContainer2.TabIndex = 20;
            // 
            // Main
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(996, 592);
            this.Controls.Add(this.btnExecMDX);
            this.Controls.Add(this.lblCurrentOLAPDatabase);
            this.Controls.Add(this.picRunning);
            this.Controls.Add(this.cbxReplaceParameter);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnModifyQuery);
            this.Controls.Add(this.btnStartTrace);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Main";
            this.Text = "MDX Parameter Capture & Replace";
            this.Load += new System.EventHandler(this.Main_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picRunning)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.pnlModifySQL.ResumeLayout(false);
            this.pnlModifySQL.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdProfilerResults)).EndInit();
            this.Status.ResumeLayout(false);
            this.Status.PerformLayout();
            this.TabControl.ResumeLayout(false);
            this.tabParametersGrid.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvParameters)).EndInit();
            this.tabParaemtersXML.ResumeLayout(false);
            this.tabParaemtersXML.PerformLayout();
            this.tabMDX.ResumeLayout(false);
            this.tabMDX.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.Panel2.PerformLayout();
            this.splitContainer2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Start and Stop trace, save trace results to a table
        /// </summary>
        private void btnStartTrace_Click(object sender, EventArgs e)
        {
            // The button and the two Trace menu items all call the same toggle, so they always
            // stay in step.
            StartStopTrace();
        }

        /// <summary>
        /// Toggles the trace on traceStatus: from "stop" it opens the reader, writer and worker;
        /// otherwise it shuts them down in order and reloads the results grid.
        /// </summary>
        private void StartStopTrace()
        {
            // Check current trace status
            if (traceStatus == "stop")
            {
                // Create a connection to Analysis Server
                OlapConnectionInfo connInfo = new OlapConnectionInfo();
                // The trace reader is created before the template check, but nothing is started if
                // that check fails.
                trcServer = new TraceServer();

                connInfo.UseIntegratedSecurity = true;
                // The trace connects with Windows credentials to the server named in the setup
                // dialog.
                connInfo.ServerName = traceServer;

                // load the trace template
                string TraceTemplateFileName = "QueryBegin.tdf";
                // test if the template file exists
                if (!System.IO.File.Exists(TraceTemplateFileName))
                {
                    // The template path is relative, so it is looked up in the process's current
                    // directory; on failure traceStatus stays "stop" and the UI is unchanged.
                    MessageBox.Show("Profiler trace template " + TraceTemplateFileName + " is not found in current directory");
                    return;
                }

                // The reader's events are filtered by whatever the template defines.
                trcServer.InitializeAsReader(connInfo, TraceTemplateFileName);

                // The writer targets tableName in dbName on sqlServer, fed from the reader just
                // opened, so the reader must be initialized first.
                SqlConnectionInfo sqlConnInfo = new SqlConnectionInfo(sqlServer);

                tableWriter = new TraceTable();
                sqlConnInfo.DatabaseName = dbName;
                tableWriter.InitializeAsWriter(trcServer, sqlConnInfo, tableName);

                // record current trace status, before the worker that reads it starts
                traceStatus = "start";

                //  Start a background worker thread to save trace data to SQL table
                worker = new Thread(DoWork);
                worker.IsBackground = true;
                // As a background thread, the worker does not keep the process alive if the form
                // closes while a trace is running.
                worker.Start();

                // Status items are looked up by name, so renaming lblProfilerStatus in the
                // designer breaks this line.
                Status.Items["lblProfilerStatus"].Text = "Profiler Trace Running on SSAS server " + traceServer;

                // enabled\disable button and menu
                traceToolStripMenuItem.DropDownItems["startToolStripMenuItem"].Enabled = false;
                traceToolStripMenuItem.DropDownItems["stopToolStripMenuItem"].Enabled = true;
                picRunning.Visible = true;
                btnStartTrace.Text = "Stop Trace";

                btnModifyQuery.Visible = false;
                pnlModifySQL.Visible = false;
                btnModifyQuery.Visible = false;

                // The grid and Execute MDX stay disabled while tracing, because ds and dv are only
                // refreshed after Stop.
                grdProfilerResults.Enabled = false;
                btnExecMDX.Enabled = false;
            }
            else
            {
                // change status info
                traceStatus = "stopping";
                // Setting "stopping" first makes the worker's loop condition false, so once
                // trcServer.Stop lets the current Write return, Join can complete.
                Status.Items["lblProfilerStatus"].Text = "Profiler Trace Stopping";

                // stop the trace so the worker's last Write returns, wait for the worker to end, then
                // close the table writer and the trace reader
                trcServer.Stop();
                worker.Join();
                tableWriter.Close();
                trcServer.Close();

                // change status info
                traceStatus = "stop";
                // Only after Join, Close and Close does the status go back to "stop", so another
                // Start cannot overlap with a worker still running.
                Status.Items["lblProfilerStatus"].Text = "Profiler Trace Stopped";

                traceToolStripMenuItem.DropDownItems["startToolStripMenuItem"].Enabled = true;
                traceToolStripMenuItem.DropDownItems["stopToolStripMenuItem"].Enabled = false;
                picRunning.Visible = false;
                btnStartTrace.Text = "Start Trace";

                // The results query text is reset on every Stop, overwriting any edit made in the
                // Modify SQL Query panel.
                btnModifyQuery.Visible = true;

                // default SQL query for query profiler trace table
                txbProfilerSQLQuery.Text = "select [RowNumber],[TextData],[RequestParameters],[EventClass],[ApplicationName],[ClientProcessID],[ConnectionID],[CurrentTime],[DatabaseName],[EventSubclass],[NTCanonicalUserName],[NTDomainName],[NTUserName],[RequestProperties],[SPID],[ServerName],[SessionID],[StartTime],[CPUTime],[Duration],[EndTime],[Error],[Severity],[Success] from " + tableName + " where RowNumber<>0";

                // refresh profiler trace results grid
                this.DisplayProfilerTraceResult();
                btnModifyQuery.Visible = true;

                grdProfilerResults.Enabled = true;
                btnExecMDX.Enabled = true;
            }
        }

        /// <summary>
        /// write trace data to specified table
        /// </summary>
        private void DoWork()
        {
            // Each Write copies trace data into the table; exceptions are swallowed so that one
            // failing write does not end the loop, which ends only when traceStatus changes.
            while ((traceStatus != "stopping") && (traceStatus != "stop"))
            {
                try
                {
                    tableWriter.Write();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Show profiler trace results in a datagridview
        /// </summary>
        private void DisplayProfilerTraceResult()
        {
            // open connection
            string SQLServerConnection = "Data Source=" + this.sqlServer + ";initial catalog=" + dbName + "; Integrated Security=True;";

            // build a dataset for SQL query results
            this.ds = SqlHelper.ExecuteDataset(SQLServerConnection, CommandType.Text, this.txbProfilerSQLQuery.Text);

            // Only rows whose EventClass equals 9 are listed, unless View Query End is checked. The
            // View Query End menu switches between this filter and all rows.
            dv = new DataView(this.ds.Tables[0], viewQueryEndToolStripMenuItem.Checked ? "" : "EventClass=9", "", DataViewRowState.CurrentRows);

            // Binding the view, not the table, makes grid row indexes match dv indexes, which
            // RowEnter relies on.
            grdProfilerResults.DataSource = dv;

            grdProfilerResults.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.ColumnHeader);
            grdProfilerResults.AllowUserToResizeColumns = true;
            // Setting widths by position requires the query to return at least three columns; with
            // the default query these are RowNumber, TextData and RequestParameters.
            grdProfilerResults.Columns[0].Width = 60;
            grdProfilerResults.Columns[1].Width = 450;
            grdProfilerResults.Columns[2].Width = 250;                
        }

        private void btnModifyQuery_Click(object sender, EventArgs e)
        {
            // Only shows the panel; the query runs when Refresh is pressed.
            pnlModifySQL.Visible = true;
        }

        private void btnRefreshProfilerSQLResult_Click(object sender, EventArgs e)
        {
            // Runs the edited SQL text as given and rebuilds the grid, then hides the editor;
            // Cancel hides it without running anything.
            DisplayProfilerTraceResult();
            pnlModifySQL.Visible = false;
        }

        private void grdProfilerResults_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Returns when the filtered view has no rows, so nothing is read from an empty view.
            if (dv.Count == 0)
            {
                return;
            }

            label1.Text = e.RowIndex.ToString() + " entered";

            int TextDataIndex = -1;
            int RequestParametersIndex = -1;

            // Indices are looked up in ds.Tables[0] but used on dv rows; this works because dv is
            // built over that same table, so its rows share the column layout.
            TextDataIndex = this.ds.Tables[0].Columns.IndexOf("TextData");
            RequestParametersIndex = this.ds.Tables[0].Columns.IndexOf("RequestParameters");

            // no TextData column found
            if (TextDataIndex == -1)
            {
                MessageBox.Show("Cannot find column TextData, please check your SQL query");
                return;
            }

            // get parameters
            string parameters = RequestParametersIndex == -1 ? "" : dv[e.RowIndex].Row.ItemArray.GetValue(RequestParametersIndex).ToString();
            // Each "\n" becomes "\n\r\n", so every line break in the stored text ends with a CR LF
            // pair that the multiline TextBox shows as a new line.
            this.txbParameters.Text = parameters.Replace("\n", "\n\r\n");

            // Kept before any substitution so the checkbox can restore it later.
            OriginalMDX = dv[e.RowIndex].Row.ItemArray.GetValue(TextDataIndex).ToString();

            if (parameters.Trim() != "")
            {
                // txbParameters was filled just above, which matters because DisplayMDXParameter
                // checks that box's length, not its argument, before substituting.
                txbMDX.Text = DisplayMDXParameter(dv[e.RowIndex].Row.ItemArray.GetValue(TextDataIndex).ToString(), parameters).Replace("\n", "\n\r\n");
            }
            else
            {
                txbMDX.Text = dv[e.RowIndex].Row.ItemArray.GetValue(TextDataIndex).ToString().Replace("\n", "\n\r\n");
                dgvParameters.DataSource = new DataTable();
            }

            // The row's DatabaseName becomes the catalog used when the query is executed; without
            // that column the catalog is left empty.
            int DatabaseNameIndex = dv.Table.Columns.IndexOf("DatabaseName");
            lblCurrentOLAPDatabase.Text = DatabaseNameIndex == -1 ? "" : dv[e.RowIndex].Row.ItemArray.GetValue(DatabaseNameIndex).ToString();

        }

        private string DisplayMDXParameter(string MDX, string Parameters)
        {
            if (this.cbxReplaceParameter.Checked && (this.txbParameters.Text.Length > 0))
            {
                DataSet parameterDS = new DataSet();

                XmlTextReader parameterReader = new XmlTextReader(new System.IO.StringReader(Parameters));
                // With no resolver, external references in the parameter XML are not fetched while
                // it is read.
                parameterReader.XmlResolver = null;
                parameterDS.ReadXml(parameterReader);

                // Sorting names in descending order puts a longer name before its prefix, e.g.
                // Year2 before Year, so @Year2 is replaced before the shorter @Year pattern could
                // match inside it.
                DataView parameterView = new DataView(parameterDS.Tables[0], "", "Name DESC", DataViewRowState.CurrentRows);

                // replace parameter in query with actual value
                for (int i = 0; i < parameterView.Count; i++)
                {
                    // Column 0 of the parameter table is used as the name and column 1 as the
                    // value, by position. Each match is case-insensitive and the value is wrapped
                    // in double quotes, so @Year with value 2010 becomes "2010". A "$" in the value
                    // is doubled so that it is taken as itself, not as a substitution.
                    MDX = Regex.Replace(MDX, "@" + parameterView[i][0].ToString(), "\"" + parameterView[i][1].ToString().Replace("$", "$$") + "\"", RegexOptions.IgnoreCase);
                }

                // The parsed parameter table is shown as is; the width setting below requires it
                // to have a second column.
                dgvParameters.DataSource = parameterDS.Tables[0];
                dgvParameters.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.ColumnHeader);
                dgvParameters.AllowUserToResizeColumns = true;
                dgvParameters.Columns[1].Width = 600;

                return MDX;
            }

            return MDX;
        }

        private void cbxReplaceParameter_CheckedChanged(object sender, EventArgs e)
        {
            if (this.cbxReplaceParameter.Checked == false)
            {
                // Only unchecking acts; checking again leaves the text as it is until a grid row
                // is entered again.
                txbMDX.Text = this.OriginalMDX;
            }
        }

        private void btnCopy_Click(object sender, EventArgs e)
        {
            
        }

        private void Main_Load(object sender, EventArgs e)
        {
            // Showing the form first puts the main window on screen behind the modal setup dialog.
            Show();

            lblCurrentOLAPDatabase.Visible = false;
            ShowSetupDialog();
        }

        private void ShowSetupDialog()
        {
            DialogLogin = new DlgSetup(traceServer, sqlServer, dbName, tableName);

            // On Cancel the previous connection values are kept unchanged.
            DialogResult rslt = DialogLogin.ShowDialog();

            if (rslt == DialogResult.OK)
            {
                this.traceServer = DialogLogin.txbTraceServer.Text;
                this.sqlServer = DialogLogin.txbSQLServer.Text;
                this.dbName = DialogLogin.txbDBName.Text;
                this.tableName = DialogLogin.txbTableName.Text;
            }
            else
            {
            }
        }

        private void connectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowSetupDialog();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();            
        }

        private void startToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StartStopTrace();
        }

        private void stopToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StartStopTrace();
        }

        private void txbMDX_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+A selects all text and Ctrl+C puts the selection on the clipboard; passing true
            // keeps the clipboard data after the application exits.
            if ((e.Control == true) && (e.KeyCode == Keys.A))
            {
                txbMDX.SelectAll();
            }
            else if ((e.Control == true) & (e.KeyCode == Keys.C))
            {
                Clipboard.SetDataObject(txbMDX.SelectedText, true);
            }
        }

        private void txbParameters_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Control == true) && (e.KeyCode == Keys.A))
            {
                txbParameters.SelectAll();
            }
            else if ((e.Control == true) & (e.KeyCode == Keys.C))
            {
                Clipboard.SetDataObject(txbParameters.SelectedText, true);
            }

        }

        private void txbMDX_TextChanged(object sender, EventArgs e)
        {
            // Execute MDX is shown only while the MDX box holds text, so clearing the box hides it
            // again.
            if (txbMDX.Text != "")
            {
                btnExecMDX.Visible = true;
            }
            else
            {
                btnExecMDX.Visible = false;
            }
        }

        private void btnExecuteMDX_Click(object sender, EventArgs e)
        {

        }

        private void button1_Click(object sender, EventArgs e)
        {
            string message = null;
            string connString = "Impersonation Level=Impersonate;Data Source=" + traceServer + ";Initial Catalog=" + lblCurrentOLAPDatabase.Text;

            Microsoft.AnalysisServices.Xmla.XmlaClient client = new Microsoft.AnalysisServices.Xmla.XmlaClient();

            try
            {
                client.Connect(connString, true);
                message = client.Send(txbMDX.Text, null);
            }
            finally
            {
                client.Disconnect();
            }

            tabMDXResult.Controls.Add(ASControlsWrapper.ASControls.GetQueryGrid(message));
        }

        private void btnExecMDX_Click(object sender, EventArgs e)
        {
            MessageBox.Show("this function is not working yet");

            
            tabMDXResult.Controls.Clear();

            string message = null; 
            string connString = "Data Source=" + traceServer + ";Initial Catalog=" + lblCurrentOLAPDatabase.Text;

            Microsoft.AnalysisServices.Xmla.XmlaClient client = new Microsoft.AnalysisServices.Xmla.XmlaClient();

            try
            {
                client.Connect(connString, true);
                client.ExecuteStatement(txbMDX.Text, out message, false, "", "");
            }
            finally
            {
                client.Disconnect();
            }

            System.Windows.Forms.Clipboard.SetDataObject(message, true);
            tabMDXResult.Controls.Add(ASControlsWrapper.ASControls.GetQueryGrid(message));
            
        }

        private void wordWrapToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The menu item's Checked flag is flipped here by hand and drives word wrap for both
            // the MDX and parameter boxes together.
            if (wordWrapToolStripMenuItem.Checked)
            {
                wordWrapToolStripMenuItem.Checked = false;
                txbMDX.WordWrap = false;
                txbParameters.WordWrap = false;

            }
            else
            {
                wordWrapToolStripMenuItem.Checked = true;
                txbMDX.WordWrap = true;
                txbParameters.WordWrap = true;
            }
               
        }

        private void btnQueryCancel_Click(object sender, EventArgs e)
        {
            pnlModifySQL.Visible = false;
        }

        private void saveFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // create save file dialog
            SaveFileDialog ResultSaveFileDialog = new SaveFileDialog();
            ResultSaveFileDialog.Title = "Save current trace infromation into a file";

            if (ResultSaveFileDialog.ShowDialog() == DialogResult.OK)
            {
                string FileName = ResultSaveFileDialog.FileName;

                // Saves the whole current DataSet, including rows hidden by the EventClass filter,
                // so a file can later be reopened with either view.
                ObjectSerializer.Serializer.SerializeObject(FileName, this.ds);
                Status.Items["lblProfilerStatus"].Text = "File saved on " + FileName;
            }
         
        }

        private void openFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog OpenFileDialog = new OpenFileDialog();
            OpenFileDialog.Title = "Select a file to load the trace information. The file should not be a Profiler trace file. It should be a serialized DataSet object";

            if (OpenFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string FileName = OpenFileDialog.FileName;

                // The file must hold a serialized DataSet, since the result is cast to one; it
                // replaces ds and then dv is rebuilt with the same filter rule used after a query.
                this.ds = (DataSet)ObjectSerializer.Serializer.DeSerializeObject(FileName);

                if (viewQueryEndToolStripMenuItem.Checked)
                {
                    dv = new DataView(this.ds.Tables[0], "", "", DataViewRowState.CurrentRows);
                }
                else
                {
                    dv = new DataView(this.ds.Tables[0], "EventClass=9", "", DataViewRowState.CurrentRows);
                }

                grdProfilerResults.DataSource = dv;

                grdProfilerResults.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.ColumnHeader);
                grdProfilerResults.AllowUserToResizeColumns = true;
                // Same positional widths as after a query, so the loaded table also needs at least
                // three columns.
                grdProfilerResults.Columns[0].Width = 60;
                grdProfilerResults.Columns[1].Width = 450;
                grdProfilerResults.Columns[2].Width = 250;
                
                Status.Items["lblProfilerStatus"].Text = "File open on " + FileName;
            }
        }

        private void viewQueryEndToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // only works when detaset is not null
            if (this.ds == null)
            {
                return;
            }

            // Flips the flag and rebuilds dv: checked shows every row, unchecked only
            // EventClass=9; DisplayProfilerTraceResult reads this flag too, so the choice carries
            // over to later refreshes.
            if (this.viewQueryEndToolStripMenuItem.Checked)
            {
                this.viewQueryEndToolStripMenuItem.Checked = false;
                dv = new DataView(this.ds.Tables[0], "EventClass=9", "", DataViewRowState.CurrentRows);
            }
            else
            {
                this.viewQueryEndToolStripMenuItem.Checked = true;
                dv = new DataView(this.ds.Tables[0], "", "", DataViewRowState.CurrentRows);
            }

            grdProfilerResults.DataSource = dv;

            grdProfilerResults.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.ColumnHeader);
            grdProfilerResults.AllowUserToResizeColumns = true;
            grdProfilerResults.Columns[0].Width = 60;
            grdProfilerResults.Columns[1].Width = 450;
            grdProfilerResults.Columns[2].Width = 250;

        }
    }
}
