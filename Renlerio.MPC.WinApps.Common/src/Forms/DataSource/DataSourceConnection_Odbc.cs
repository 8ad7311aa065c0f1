/*
 * Edits an ODBC connection string in one of two modes picked in a combo box: a system DSN name, or
 * an explicit driver plus a grid of attribute pairs. PopulateControls parses an existing string
 * into the controls, and GetConnectionString builds a string back from them. Text edits, grid list
 * changes and combo changes all call Change(). The grid is bound to the shared _properties list,
 * which is emptied before each population. After any change to SelectedValue,
 * updateForConnectionType must run so that only the active mode's controls are visible; OnPaint
 * draws the grid border only in Explicit mode.
 */
using System;
using System.ComponentModel;
using System.Data.Odbc;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Renlerio.Common;
using Renlerio.Common.DataAccess;
using Renlerio.Common.DataAccess.Odbc;
using Renlerio.Common.Utility;
using Renlerio.MPC.WinApps.Common.Controls;
using Renlerio.Core.Utility;
using Renlerio.Core.Mpc.DataAccess.Odbc;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.MPC.WinApps.Common.Forms.DataSource
{
    public class DataSourceConnection_Odbc : DataSourceConnectionControlCxnBase
    {
        /// <summary>
        /// Only SystemDsn and Explicit are bound to the combo box in setupControls. A FileDSN value
        /// leaves visibility unchanged, and GetConnectionString returns null for it.
        /// </summary>
        private enum OdbcConnectionType
        {
            [EnumDisplay("System DSN", 0)] SystemDsn,
            [EnumDisplay("File DSN", 1)] FileDSN,
            [EnumDisplay("Explicit connection information", 2)] Explicit
        }

        /// <summary>
        /// The tripled braces emit literal braces around the driver: driver "SQL Server" with
        /// attributes "Server=db1" gives "Driver={SQL Server};Server=db1".
        /// </summary>
        private const string ConnectionStringFormat_WithTokens = "Driver={{{0}}};{1}";
        /// <summary>
        /// For example, DSN "Sales" gives "DSN=Sales".
        /// </summary>
        private const string ConnectionStringFormat_SystemDSN = "DSN={0}";

        /// <summary>
        /// Holds the explicit-mode attributes and serves as the grid's data source.
        /// PopulateControls fills it with every parsed property after the driver, and any change to
        /// it raises Change().
        /// </summary>
        private readonly BindingList<OdbcProperty> _properties = new BindingList<OdbcProperty>();

        #region Form Controls

        private System.ComponentModel.IContainer components;
        private Label lblImportant;
        private BrowseTextBox txtSystemDsn;
        private System.Windows.Forms.ComboBox cboConnectionType;
        private System.Windows.Forms.Label lblConnectionType;
        private System.Windows.Forms.Label lblSystemDsn;
        private BrowseTextBox txtDriver;
        private System.Windows.Forms.Label lblDriver;
        private System.Windows.Forms.DataGridView dgvAttributes;
        private Label lblProperties;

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
            components = new System.ComponentModel.Container();
            lblImportant = new Label();
            lblProperties = new Label();
            dgvAttributes = new System.Windows.Forms.DataGridView();
            txtDriver = new BrowseTextBox(components);
            cboConnectionType = new System.Windows.Forms.ComboBox();
            lblDriver = new System.Windows.Forms.Label();
            lblConnectionType = new System.Windows.Forms.Label();
            txtSystemDsn = new BrowseTextBox(components);
            lblSystemDsn = new System.Windows.Forms.Label();
            var pnlContent = new Panel();
            pnlContent.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (dgvAttributes)).BeginInit();
            SuspendLayout();

            pnlContent.Controls.Add(lblImportant);
            pnlContent.Controls.Add(lblProperties);
            pnlContent.Controls.Add(dgvAttributes);
            pnlContent.Controls.Add(txtDriver);
            pnlContent.Controls.Add(cboConnectionType);
            pnlContent.Controls.Add(lblDriver);
            pnlContent.Controls.Add(lblConnectionType);
            pnlContent.Controls.Add(txtSystemDsn);
            pnlContent.Controls.Add(lblSystemDsn);
            pnlContent.Dock = DockStyle.Fill;
            pnlContent.Location = new System.Drawing.Point(0, 78);
            pnlContent.Name = "pnlContent";
            pnlContent.Size = new System.Drawing.Size(500, 232);
            pnlContent.TabIndex = 1;
            // 
            // lblImportant
            // 
            lblImportant.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lblImportant.ForeColor = Color.Maroon;
            lblImportant.Location = new System.Drawing.Point(3, 0);
            lblImportant.Name = "lblImportant";
            lblImportant.Size = new System.Drawing.Size(494, 36);
            lblImportant.TabIndex = 0;
            lblImportant.Text = "IMPORTANT NOTE: For your connections to work when published, the DSN and/or ODBC driver must be installed on" +
                                " the server.";
            // 
            // lblProperties
            // 
            lblProperties.AutoSize = true;
            lblProperties.Location = new System.Drawing.Point(54, 123);
            lblProperties.Name = "lblProperties";
            lblProperties.Size = new System.Drawing.Size(61, 13);
            lblProperties.TabIndex = 7;
            lblProperties.Text = "&Attributes:";
            // 
            // dgvAttributes
            // 
            dgvAttributes.Anchor = (AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Bottom)
                                                    | AnchorStyles.Left)
                                                   | AnchorStyles.Right);
            dgvAttributes.BackgroundColor = System.Drawing.SystemColors.ControlLight;
            dgvAttributes.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            dgvAttributes.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgvAttributes.Location = new System.Drawing.Point(122, 120);
            dgvAttributes.Name = "dgvAttributes";
            dgvAttributes.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            dgvAttributes.Size = new System.Drawing.Size(375, 74);
            dgvAttributes.TabIndex = 8;
            // 
            // txtDriver
            // 
            txtDriver.Anchor = (AnchorStyles) ((AnchorStyles.Top | AnchorStyles.Left)
                                               | AnchorStyles.Right);
            txtDriver.Location = new System.Drawing.Point(122, 93);
            txtDriver.Name = "txtDriver";
            txtDriver.Size = new System.Drawing.Size(375, 22);
            txtDriver.Style = BrowseTextBoxStyle.Default;
            txtDriver.TabIndex = 6;
            txtDriver.Browse += txtDriver_Browse;
            txtDriver.TextChanged += textChanged;
            // 
            // cboConnectionType
            // 
            cboConnectionType.Anchor = (AnchorStyles) ((AnchorStyles.Top | AnchorStyles.Left)
                                                       | AnchorStyles.Right);
            cboConnectionType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cboConnectionType.FormattingEnabled = true;
            cboConnectionType.Location = new System.Drawing.Point(122, 39);
            cboConnectionType.Name = "cboConnectionType";
            cboConnectionType.Size = new System.Drawing.Size(375, 21);
            cboConnectionType.TabIndex = 2;
            // 
            // lblDriver
            // 
            lblDriver.Location = new System.Drawing.Point(20, 96);
            lblDriver.Name = "lblDriver";
            lblDriver.Size = new System.Drawing.Size(95, 13);
            lblDriver.TabIndex = 5;
            lblDriver.Text = "&Driver:";
            lblDriver.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblConnectionType
            // 
            lblConnectionType.AutoSize = true;
            lblConnectionType.Location = new System.Drawing.Point(20, 42);
            lblConnectionType.Name = "lblConnectionType";
            lblConnectionType.Size = new System.Drawing.Size(95, 13);
            lblConnectionType.TabIndex = 1;
            lblConnectionType.Text = "&Connection Type:";
            // 
            // txtSystemDsn
            // 
            txtSystemDsn.Anchor = (AnchorStyles) ((AnchorStyles.Top | AnchorStyles.Left)
                                                  | AnchorStyles.Right);
            txtSystemDsn.Location = new System.Drawing.Point(122, 66);
            txtSystemDsn.Name = "txtSystemDsn";
            txtSystemDsn.Size = new System.Drawing.Size(375, 22);
            txtSystemDsn.Style = BrowseTextBoxStyle.Default;
            txtSystemDsn.TabIndex = 4;
            txtSystemDsn.Browse += txtSystemDsn_Browse;
            txtSystemDsn.TextChanged += textChanged;
            // 
            // lblSystemDsn
            // 
            lblSystemDsn.Location = new System.Drawing.Point(20, 69);
            lblSystemDsn.Name = "lblSystemDsn";
            lblSystemDsn.Size = new System.Drawing.Size(95, 13);
            lblSystemDsn.TabIndex = 3;
            lblSystemDsn.Text = "System &DSN:";
            lblSystemDsn.TextAlign = System.Drawing.ContentAlignment.TopRight;
            
            // 
            // DataSourceConnection_Odbc
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(pnlContent);
            Name = "DataSourceConnection_Odbc";
            Controls.SetChildIndex(pnlContent, 0);

            pnlContent.ResumeLayout(false);
            pnlContent.PerformLayout();
            ((System.ComponentModel.ISupportInitialize) (dgvAttributes)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #region Constructor

        /// <summary>
        /// InitializeComponent must run before setupControls, which moves and rewires the
        /// designer-created controls. With initializeForDefault set, Init receives a fresh Odbc
        /// saved connection with a new id and a null connection string.
        /// </summary>
        public DataSourceConnection_Odbc(
            IDataSourceConnectionControlHost host, bool initializeForDefault) : base(host)
        {
            InitializeComponent();
            Title = "ODBC Data Source";

            setupControls();

            if (initializeForDefault)
            {
                Init(new SavedConnection(Guid.NewGuid(), null, (string)null, SavedConnectionType.Odbc), "");
            }
        }

        #endregion

        protected override SavedConnectionType ConnectionType
        {
            get { return SavedConnectionType.Odbc; }
        }

        protected override void PopulateControls(string cnStr)
        {
            // The list is cleared first, so attributes from an earlier string do not pile up.
            resetDgvAttributes();

            if ((cnStr != null) && !string.IsNullOrEmpty(cnStr))
            {
                var parser = OdbcConnectionString.Parse(cnStr).ToList();
                // The match is case-sensitive, so a string starting "driver=" goes to the DSN
                // branch. For "Driver={X};Server=db1", the first parsed property supplies the
                // driver text and "Server=db1" becomes one grid row.
                if (cnStr.StartsWith("Driver="))
                {
                    var driver = parser[0];

                    txtDriver.Text = driver.Value;
                    foreach (var p in parser.Skip(1))
                    {
                        _properties.Add(p);
                    }

                    cboConnectionType.SelectedValue = OdbcConnectionType.Explicit;
                    // This is called directly because SelectedValueChanged does not fire when
                    // Explicit is already selected.
                    updateForConnectionType();
                }
                else
                {
                    // Any other string is read as a system DSN, whose name is the first parsed
                    // value; "DSN=Sales" gives "Sales".
                    cboConnectionType.SelectedValue = OdbcConnectionType.SystemDsn;
                    updateForConnectionType();

                    txtSystemDsn.Text = parser.First().Value;
                }
            }
            else
            {
                // A null or empty string falls back to system DSN mode with both text boxes
                // cleared.
                cboConnectionType.SelectedValue = OdbcConnectionType.SystemDsn;

                txtSystemDsn.Clear();
                txtDriver.Clear();
                updateForConnectionType();
            }
        }

        private void resetDgvAttributes()
        {
            _properties.Clear();
            // Rebinding after Clear keeps the grid showing the emptied list.
            dgvAttributes.DataSource = _properties;
        }

        private void setupControls()
        {
            resetDgvAttributes();
            
            // Moves the driver row up into the DSN row's place, since only one mode shows at a
            // time. With the designer values, offset = 120 - 93 = 27: the grid goes to top 93 with
            // height 101, and the driver box moves from 93 to 66.
            int offset = dgvAttributes.Top - txtDriver.Top;
            dgvAttributes.Top -= offset;
            dgvAttributes.Height += offset;

            lblProperties.Top -= offset;

            txtDriver.Top -= offset;
            lblDriver.Top -= offset;

            // Add a border the hard way
            dgvAttributes.BorderStyle = BorderStyle.None;
            // Shrinking by 2 and shifting by 1 leaves a one-pixel gap on each side. OnPaint fills
            // that gap with a rectangle one pixel larger than the grid.
            dgvAttributes.Width -= 2;
            dgvAttributes.Height -= 2;

            dgvAttributes.Location = new Point(dgvAttributes.Left + 1, dgvAttributes.Top + 1);

            _properties.ListChanged += (sender, args) => Change();

            // Splits the space left after the row header and scrollbar evenly between the first
            // two columns. The cast truncates, so 301 pixels gives 150 for each column.
            dgvAttributes.Resize += (sender, args) =>
            {
                if (dgvAttributes.ColumnCount > 1)
                {
                    int clientWidth = dgvAttributes.ClientSize.Width - dgvAttributes.RowHeadersWidth
                                      - SystemInformation.VerticalScrollBarWidth;
                    dgvAttributes.Columns[0].Width = (int) (clientWidth * 0.5);
                    dgvAttributes.Columns[1].Width = (int) (clientWidth * 0.5);
                }
            };
            // A disabled grid stops offering the new-row line and greys out its cells. OnPaint
            // likewise picks a fainter border pen.
            dgvAttributes.EnabledChanged += (sender, args) =>
            {
                var dgv = (DataGridView) sender;

                if (dgv.Enabled)
                {
                    dgv.AllowUserToAddRows = true;
                    dgv.BackgroundColor = SystemColors.ControlLight;
                    dgv.DefaultCellStyle.BackColor = SystemColors.Window;
                    dgv.DefaultCellStyle.SelectionBackColor = SystemColors.Highlight;
                    dgv.DefaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
                }
                else
                {
                    dgv.AllowUserToAddRows = false;
                    dgv.BackgroundColor = SystemColors.Control;
                    dgv.DefaultCellStyle.BackColor = SystemColors.Control;
                    dgv.DefaultCellStyle.SelectionBackColor = SystemColors.Control;
                    dgv.DefaultCellStyle.SelectionForeColor = SystemColors.ControlText;
                }
            };

            // The handler is attached only after binding, so filling the list does not reach it.
            BindingHelper.BindEnum(cboConnectionType, false, new[]
            {
                OdbcConnectionType.SystemDsn,
                OdbcConnectionType.Explicit
            });
            cboConnectionType.SelectedValueChanged += cboConnectionType_SelectedValueChanged;

            cboConnectionType.SelectedValue = OdbcConnectionType.SystemDsn;
            // This is called directly because, if binding already selected SystemDsn, setting the
            // same value raises no change event.
            updateForConnectionType();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Draws a rectangle just outside the grid. It is dark when the grid is enabled and the
            // control colour when it is not. Invalidate in the combo handler makes this border
            // appear and disappear with the mode.
            if (OdbcConnectionType.Explicit == (OdbcConnectionType) cboConnectionType.SelectedValue)
            {
                var r = new Rectangle(dgvAttributes.Left - 1, dgvAttributes.Top - 1,
                    dgvAttributes.Width + 1, dgvAttributes.Height + 1);
                e.Graphics.DrawRectangle(dgvAttributes.Enabled ? SystemPens.ControlDark : SystemPens.Control, r);
            }
        }

        protected override void OnTestConnection()
        {
            // Any exception from Open propagates to the caller; the using block disposes the
            // connection either way.
            string cnStr = ConnectionString;

            using (var cn = new OdbcConnection(cnStr))
            {
                cn.Open();
                cn.Close();
            }
        }

        /// <summary>
        /// Returns null when the active mode's required field is empty. For FileDSN it also returns
        /// null, because no case sets the string.
        /// </summary>
        public override string GetConnectionString(bool maskSensitiveData)
        {
            string cnStr = null;
            bool valid = false;

            var type = ((OdbcConnectionType) cboConnectionType.SelectedValue);
            switch (type)
            {
                case OdbcConnectionType.SystemDsn:
                    string dsn = GetText(txtSystemDsn);
                    valid = !string.IsNullOrEmpty(dsn);
                    cnStr = valid ? string.Format(ConnectionStringFormat_SystemDSN, dsn) : null;
                    break;
                case OdbcConnectionType.Explicit:
                    // Masks a PWD attribute when asked, wraps values containing ';' in braces, and
                    // turns a null value into an empty string. For example, "a;b" gives "{a;b}".
                    Func<OdbcProperty, string> subvalue = (p) =>
                    {
                        if (maskSensitiveData && p.Attribute.AreEqual("PWD"))
                        {
                            return MaskedValue;
                        }

                        string val;
                        if ((p.Value != null) && p.Value.Contains(";"))
                        {
                            val = ("{" + p.Value + "}");
                        }
                        else
                        {
                            if ((val = p.Value) != null)
                            {
                                return val;
                            }
                            return string.Empty;
                        }
                        return val;
                    };
                    var buf = new DelimitedString(";");
                    foreach (var p in _properties)
                    {
                        buf.Append(p.Attribute + "=" + subvalue(p));
                    }

                    // An empty driver yields null even when the grid has attributes.
                    string driver = GetText(txtDriver);
                    valid = !string.IsNullOrEmpty(driver);
                    cnStr = valid ? string.Format(ConnectionStringFormat_WithTokens, driver, buf) : null;
                    break;
            }

            return cnStr;
        }

        #region Events

        /// <summary>
        /// Updates visibility, repaints the grid border, then notifies the host through Change().
        /// </summary>
        private void cboConnectionType_SelectedValueChanged(object sender, EventArgs e)
        {
            updateForConnectionType();

            Invalidate();
            Change();
        }

        /// <summary>
        /// Shows only the active mode's controls; FileDSN leaves them as they are.
        /// </summary>
        private void updateForConnectionType()
        {
            var type = ((OdbcConnectionType) cboConnectionType.SelectedValue);
            switch (type)
            {
                case OdbcConnectionType.SystemDsn:
                    lblSystemDsn.Visible = true;
                    txtSystemDsn.Visible = true;
                    lblDriver.Visible = false;
                    txtDriver.Visible = false;
                    lblProperties.Visible = false;
                    dgvAttributes.Visible = false;
                    break;

                case OdbcConnectionType.Explicit:
                    lblSystemDsn.Visible = false;
                    txtSystemDsn.Visible = false;
                    lblDriver.Visible = true;
                    txtDriver.Visible = true;
                    lblProperties.Visible = true;
                    dgvAttributes.Visible = true;
                    break;

                case OdbcConnectionType.FileDSN:
                    break;
            }
        }

        /// <summary>
        /// Both text boxes share this handler, so any text edit raises Change().
        /// </summary>
        private void textChanged(object sender, EventArgs e)
        {
            Change();
        }

        private void txtSystemDsn_Browse(object sender, EventArgs e)
        {
            string result;
            // Lists system DSNs, starting from the current trimmed text. Only OK writes the choice
            // back, and that assignment raises TextChanged and then Change().
            if (DialogResult.OK ==
                FormManager.ShowItemSelectionForm(this, OdbcUtil.EnumSystemDSNs, "System Data Source Names",
                    txtSystemDsn.Text.Trim(), out result))
            {
                txtSystemDsn.Text = result;
            }
        }

        private void txtDriver_Browse(object sender, EventArgs e)
        {
            string result;
            // Lists installed ODBC drivers, starting from the current trimmed driver text; a
            // cancelled dialog leaves the box untouched.
            if (DialogResult.OK ==
                FormManager.ShowItemSelectionForm(this, OdbcUtil.EnumDrivers, "ODBC Drivers", txtDriver.Text.Trim(),
                    out result))
            {
                // TextChanged on the driver box then raises Change().
                txtDriver.Text = result;
            }
        }

        #endregion
    }
}
