/*
 * A fixed-size modal dialog, opened centred on its parent, that shows four connection values
 * filled in from the constructor. OK and Cancel close it with DialogResult OK or Cancel, and Enter
 * and Escape act as those buttons. It keeps nothing after it closes, so the caller reads the
 * edited values from its text boxes.
 */
namespace MDXParameter
{
    using System.Windows.Forms;

    public class DlgSetup : Form
    {
        private System.ComponentModel.IContainer components = null;

        public DlgSetup(string traceServer, string sqlServer, string dbName, string tableName)
        {
            InitializeComponent();

            txbTraceServer.Text = traceServer;
            txbSQLServer.Text = sqlServer;
            txbDBName.Text = dbName;
            txbTableName.Text = tableName;
        }

        private Label lblTraceServer;
        private Label lblSQLServer;
        private Label lblDBName;
        private Label lblTableName;
        /// <summary>
        /// These boxes are public so the caller can read the edited values after ShowDialog
        /// returns.
        /// </summary>
        public TextBox txbTraceServer;
        public TextBox txbSQLServer;
        public TextBox txbDBName;
        public TextBox txbTableName;
        private Button btnOK;
        private Button btnCancel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblTraceServer = new System.Windows.Forms.Label();
            this.lblSQLServer = new System.Windows.Forms.Label();
            this.lblDBName = new System.Windows.Forms.Label();
            this.lblTableName = new System.Windows.Forms.Label();
            this.txbTraceServer = new System.Windows.Forms.TextBox();
            this.txbSQLServer = new System.Windows.Forms.TextBox();
            this.txbDBName = new System.Windows.Forms.TextBox();
            this.txbTableName = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblTraceServer
            // 
            this.lblTraceServer.AutoSize = true;
            this.lblTraceServer.Location = new System.Drawing.Point(12, 18);
            this.lblTraceServer.Name = "lblTraceServer";
            this.lblTraceServer.Size = new System.Drawing.Size(114, 13);
            this.lblTraceServer.TabIndex = 0;
            this.lblTraceServer.Text = "Trace Server (SSAS)";
            // 
            // txbTraceServer
            // 
            this.txbTraceServer.Location = new System.Drawing.Point(120, 15);
            this.txbTraceServer.Name = "txbTraceServer";
            this.txbTraceServer.Size = new System.Drawing.Size(200, 20);
            this.txbTraceServer.TabIndex = 1;
            // 
            // lblSQLServer
            // 
            this.lblSQLServer.AutoSize = true;
            this.lblSQLServer.Location = new System.Drawing.Point(12, 44);
            this.lblSQLServer.Name = "lblSQLServer";
            this.lblSQLServer.Size = new System.Drawing.Size(60, 13);
            this.lblSQLServer.TabIndex = 2;
            this.lblSQLServer.Text = "SQL Server";
            // 
            // txbSQLServer
            // 
            this.txbSQLServer.Location = new System.Drawing.Point(120, 41);
            this.txbSQLServer.Name = "txbSQLServer";
            this.txbSQLServer.Size = new System.Drawing.Size(200, 20);
            this.txbSQLServer.TabIndex = 3;
            // 
            // lblDBName
            // 
            this.lblDBName.AutoSize = true;
            this.lblDBName.Location = new System.Drawing.Point(12, 70);
            this.lblDBName.Name = "lblDBName";
            this.lblDBName.Size = new System.Drawing.Size(48, 13);
            this.lblDBName.TabIndex = 4;
            this.lblDBName.Text = "Database";
            // 
            // txbDBName
            // 
            this.txbDBName.Location = new System.Drawing.Point(120, 67);
            this.txbDBName.Name = "txbDBName";
            this.txbDBName.Size = new System.Drawing.Size(200, 20);
            this.txbDBName.TabIndex = 5;
            // 
            // lblTableName
            // 
            this.lblTableName.AutoSize = true;
            this.lblTableName.Location = new System.Drawing.Point(12, 96);
            this.lblTableName.Name = "lblTableName";
            this.lblTableName.Size = new System.Drawing.Size(30, 13);
            this.lblTableName.TabIndex = 6;
            this.lblTableName.Text = "Table";
            // 
            // txbTableName
            // 
            this.txbTableName.Location = new System.Drawing.Point(120, 93);
            this.txbTableName.Name = "txbTableName";
            this.txbTableName.Size = new System.Drawing.Size(200, 20);
            this.txbTableName.TabIndex = 7;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(164, 125);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 8;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(245, 125);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // DlgSetup
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(332, 160);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.txbTableName);
            this.Controls.Add(this.lblTableName);
            this.Controls.Add(this.txbDBName);
            this.Controls.Add(this.lblDBName);
            this.Controls.Add(this.txbSQLServer);
            this.Controls.Add(this.lblSQLServer);
            this.Controls.Add(this.txbTraceServer);
            this.Controls.Add(this.lblTraceServer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgSetup";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Trace Database Setup";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
