using System;
using System.Windows.Forms;
using Renlerio.MPC.Common.Integration.MSCrm;
using Renlerio.MPC.WinApps.Common.Properties;
using Renlerio.MPC.WinApps.Common.Utility;
using Renlerio.Common.Network;
using System.Net;
using System.ComponentModel;
using System.Drawing;

namespace Renlerio.MPC.WinApps.Common.Forms
{
    /// <summary>
    ///		Provides a graphical prompt for username and password entry.
    /// </summary>
    public sealed class CredentialsForm : Form
    {
        /// <summary>
        ///     Indicates whether the Microsoft CRM auth mode is Online.
        /// </summary>
        private readonly bool              _isCrmOnline;

        /// <summary>
        ///     The Microsoft Dynamics CRM online auth type.
        /// </summary>
        private readonly MSCrmOnlineAuthType _crmOnlineAuthType;

        /// <summary>
        ///     Indicates whether the Microsoft CRM user has chosen to pass through their logged-on credentials.
        /// </summary>
        private bool                        _useLoggedOnUserCreds;

        /// <summary>
        ///     Determines whether the form has been shown since it was created.
        /// </summary>
        private bool                        _alreadyActivated;

        /// <summary>
        ///		Creates a CredentialsForm instance.
        /// </summary>
        private CredentialsForm(NetworkCredential initialCredential)
        {
            this.InitializeComponent();

            this.netCreds.Initialize(initialCredential);

            // The checkbox starts checked, so a login is remembered by default wherever a storage
            // key is set.
            this.chkSaveCredentials.Checked = true;
            this.chkSaveCredentials.Visible = true;
            // The first state follows HasPassword, while later edits follow HasCredentials through
            // netCreds_CredentialsChanged.
            this.btnOk.Enabled = this.netCreds.HasPassword;

            //don't offer anything about logged on user unless asked
            this.btnUseLoggedOnUserCreds.Visible = false;
        }

        /// <summary>
        ///		Creates a CredentialsForm instance.
        /// </summary>
        private CredentialsForm(NetworkCredential initialCredential, MSCrmAuthMode crmAuthMode, MSCrmOnlineAuthType crmOnlineAuthType)
            : this(initialCredential)
        {
            this._crmOnlineAuthType = crmOnlineAuthType;
            // Only this constructor sets these fields, so all non-CRM prompts treat the form as
            // not Online.
            this._isCrmOnline = MSCrmAuthMode.Online == crmAuthMode;

            //offer the logged-on user only where appropriate
            if (crmAuthMode == MSCrmAuthMode.ActiveDirectory)
                btnUseLoggedOnUserCreds.Visible = true;
        }

        /// <summary>
        ///     Initializes the credentials display with the indicated integration's saved credential.
        /// </summary>
        public void InitWithSavedCredentials(string integrationType, string integrationUrl)
        {
            //record for when we need to remember
            _integrationType = integrationType;
            // btnOk_Click saves only when both fields are non-empty, so saving happens only after
            // this method has been called with both values.
            _integrationUrl = integrationUrl;

            //ask for saved credentials
            NetworkCredential[] initial = SavedCredentialUtil.ReadMultiSavedCredentials(integrationType, integrationUrl);
            // This runs after the constructor has loaded initialCredential, so any saved logins
            // for this type and URL replace it. Every prompt calls this before ShowDialog, so
            // OnActivated already sees the loaded values when it picks the focus.
            this.netCreds.Initialize(initial);
        }

        /// <summary>
        ///     Occurs when the form has been shown for the first time.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnActivated(EventArgs e)
        {
            // Activated fires again each time the window regains focus, for example after
            // switching back from another application. The flag keeps the caret from being moved
            // away from where the user left it.
            if (_alreadyActivated)
                return;
            else
                _alreadyActivated = true;

            //password?
            if (netCreds.HasUserName)
            {
                // When both values are present, focus goes to the user name so the whole login can
                // be checked or changed. When only the name is known, focus goes straight to the
                // password.
                if (netCreds.HasPassword)
                    netCreds.FocusUserName();
                else
                    netCreds.FocusPassword();
            }
            else
            {
                netCreds.FocusUserName();
            }
        }

        /// <summary>
        ///     Prompts the user for Microsoft Dynamics CRM credentials.
        /// </summary>
        /// <param name="userNameWithDomain">The user name with domain, if applicable.</param>
        /// <returns>A NetworkCredential instance.</returns>
        public static NetworkCredential PromptMSCrm(IWin32Window owner, MSCrmAuthMode crmAuthMode, MSCrmOnlineAuthType crmOnlineAuthType, string userNameWithDomain)
        {
            // Only the user name is prefilled. A null or empty name gives no initial credential,
            // so the control starts blank.
            NetworkCredential initialCredential = !string.IsNullOrEmpty(userNameWithDomain)
                ? NetworkHelper.BuildCredentials(userNameWithDomain, string.Empty) : null;

            return PromptMSCrm(owner, crmAuthMode, crmOnlineAuthType, initialCredential);
        }

        /// <summary>
        ///     Prompts the user for Microsoft Dynamics CRM credentials.
        /// </summary>
        /// <param name="initialCredential">The optional initial credential.</param>
        /// <param name="crmUrl">The optional CRM URL that the credential evaluation will used and supersedes other initialization.</param>
        /// <returns>A NetworkCredential instance.</returns>
        public static NetworkCredential PromptMSCrm(IWin32Window owner, MSCrmAuthMode crmAuthMode, MSCrmOnlineAuthType crmOnlineAuthType, NetworkCredential initialCredential = null, string crmUrl = null)
        {
            bool rememberCreds;
            // The remember choice is thrown away here, so callers of this overload cannot tell
            // whether the user asked for it.
            return PromptMSCrm(owner, crmAuthMode, crmOnlineAuthType, out rememberCreds, initialCredential, crmUrl);
        }

        /// <summary>
        ///     Prompts the user for Microsoft Dynamics CRM credentials.
        /// </summary>
        /// <param name="initialCredential">The optional initial credential.</param>
        /// <param name="crmUrl">The optional CRM URL that the credential evaluation will used and supersedes other initialization.</param>
        /// <returns>A NetworkCredential instance.</returns>
        public static NetworkCredential PromptMSCrm(IWin32Window owner, MSCrmAuthMode crmAuthMode, MSCrmOnlineAuthType crmOnlineAuthType, out bool rememberCreds, NetworkCredential initialCredential = null, string crmUrl = null)
        {
            //prompt
            using (CredentialsForm login = new CredentialsForm(initialCredential, crmAuthMode, crmOnlineAuthType))
            {
                //if url supplied, then use and allow override of initialization
                if (!string.IsNullOrEmpty(crmUrl))
                    login.InitWithSavedCredentials("CRM", crmUrl);

                login.Text = "Microsoft CRM Credentials";
                // Only the Office365 auth type gets its own image and sample name. All other types
                // use the Windows ones.
                login.picBackground.Image = (MSCrmOnlineAuthType.Office365 == crmOnlineAuthType)
                    ? Resources.LoginOffice365
                    : Resources.LoginWindows;
                login.netCreds.UserNamePrompt = (MSCrmOnlineAuthType.Office365 == crmOnlineAuthType)
                    ? "e.g., username@orgname.onmicrosoft.com"
                    : "e.g., domain\\username OR username@domain";

                // The results must be read inside the using block, because the form is disposed as
                // soon as it ends.
                DialogResult showResult = login.ShowDialog(owner);
                // The checkbox value is passed back even when the dialog is cancelled. It starts
                // checked, so callers get true unless the user unticked it, and they must test the
                // returned credential for null first. For CRM and NAV without a URL, nothing is
                // written to the store even when this is true.
                rememberCreds = login.chkSaveCredentials.Checked;
                // Cancel, Escape or closing the window all return null. Only OK and the
                // current-login button give a credential.
                return (showResult == DialogResult.OK) ? login.GetCredentials() : null;
            }
        }

        /// <summary>
        ///     Prompts the user for Microsoft Dynamics NAV credentials.
        /// </summary>
        /// <param name="userNameWithDomain">The user name with domain, if applicable.</param>
        /// <param name="navUrl">The optional NAV URL.</param>
        /// <returns>A NetworkCredential instance.</returns>
        public static NetworkCredential PromptMSNav(IWin32Window owner, string userNameWithDomain, string navUrl = null)
        {
            NetworkCredential initialCredential = !string.IsNullOrEmpty(userNameWithDomain)
                ? NetworkHelper.BuildCredentials(userNameWithDomain, string.Empty) : null;

            return PromptMSNav(owner, initialCredential, navUrl);
        }

        /// <summary>
        ///     Prompts the user for Microsoft Dynamics NAV credentials.
        /// </summary>
        /// <param name="initialCredential">The optional initial credential.</param>
        /// <param name="navUrl">The optional NAV URL.</param>
        /// <returns>A NetworkCredential instance.</returns>
        public static NetworkCredential PromptMSNav(IWin32Window owner, NetworkCredential initialCredential = null, string navUrl = null)
        {
            bool rememberCreds;
            // The remember choice is thrown away here, as in the CRM overload.
            return PromptMSNav(owner, out rememberCreds, initialCredential, navUrl);
        }

        /// <summary>
        ///     Prompts the user for Microsoft Dynamics NAV credentials.
        /// </summary>
        /// <param name="rememberCreds">A value indicating whether the user has asked remember the credentials.</param>
        /// <param name="initialCredential">The optional initial credential.</param>
        /// <param name="navUrl">The optional NAV URL.</param>
        /// <returns>A NetworkCredential instance.</returns>
        public static NetworkCredential PromptMSNav(IWin32Window owner, out bool rememberCreds, NetworkCredential initialCredential = null, string navUrl = null)
        {
            //prompt
            using (CredentialsForm login = new CredentialsForm(initialCredential))
            {
                //if url supplied, then use and allow override of initialization
                if (!string.IsNullOrEmpty(navUrl))
                    login.InitWithSavedCredentials("NAV", navUrl);

                login.Text = "Microsoft NAV Credentials";
                login.picBackground.Image = Resources.LoginWindows;
                login.netCreds.UserNamePrompt = "e.g., domain\\username OR username@domain";
                // NAV always offers the current Windows login, unlike CRM, where it is offered
                // only for ActiveDirectory.
                login.btnUseLoggedOnUserCreds.Visible = true;

                DialogResult showResult = login.ShowDialog(owner);
                rememberCreds = login.chkSaveCredentials.Checked;
                return (showResult == DialogResult.OK) ? login.GetCredentials() : null;
            }
        }

        /// <summary>
        ///     Prompts the user for Microsoft AX credentials.
        /// </summary>
        /// <param name="initialCredential">The optional initial credential.</param>
        /// <returns>A NetworkCredential instance.</returns>
        public static NetworkCredential PromptMSAx(IWin32Window owner, NetworkCredential initialCredential = null)
        {
            bool rememberCreds;
            // The remember choice is thrown away here. AX still saves when the box is checked,
            // because the save happens inside the dialog.
            return PromptMSAx(owner, out rememberCreds, initialCredential);
        }

        /// <summary>
        ///     Prompts the user for Microsoft AX credentials.
        /// </summary>
        /// <param name="rememberCreds">A value indicating whether the user has asked remember the credentials.</param>
        /// <param name="initialCredential">The optional initial credential.</param>
        /// <returns>A NetworkCredential instance.</returns>
        public static NetworkCredential PromptMSAx(IWin32Window owner, out bool rememberCreds, NetworkCredential initialCredential = null)
        {
            //prompt
            using (CredentialsForm login = new CredentialsForm(initialCredential))
            {
                // AX, NetSuite and Salesforce pass a fixed label instead of a URL. Their saved
                // logins are therefore always loaded and always written on OK, with one stored set
                // per system whatever server is used.
                login.InitWithSavedCredentials("AX", "Microsoft AX");
                login.Text = "Microsoft AX Credentials";
                login.picBackground.Image = Resources.LoginWindows;
                login.netCreds.UserNamePrompt = "e.g., domain\\username OR username@domain";
                // AX offers the current Windows login in the same way as NAV.
                login.btnUseLoggedOnUserCreds.Visible = true;

                DialogResult showResult = login.ShowDialog(owner);
                rememberCreds = login.chkSaveCredentials.Checked;
                return (System.Windows.Forms.DialogResult.OK == showResult) ? login.GetCredentials() : null;
            }
        }

        /// <summary>
        ///     Prompts the user for NetSuite credentials.
        /// </summary>
        /// <param name="initialCredential">The optional initial credential.</param>
        /// <returns>A NetworkCredential instance.</returns>
        public static NetworkCredential PromptNetSuite(IWin32Window owner, NetworkCredential initialCredential = null)
        {
            bool rememberCreds;
            // The remember choice is thrown away here, but NetSuite still saves inside the dialog
            // when the box is checked.
            return PromptNetSuite(owner, out rememberCreds, initialCredential);
        }

        /// <summary>
        ///     Prompts the user for NetSuite credentials.
        /// </summary>
        /// <param name="rememberCreds">A value indicating whether the user has asked to remember the credential.</param>
        /// <param name="initialCredential">The optional initial credential.</param>
        /// <returns>A NetworkCredential instance.</returns>
        public static NetworkCredential PromptNetSuite(IWin32Window owner, out bool rememberCreds, NetworkCredential initialCredential = null)
        {
            //prompt
            using (CredentialsForm login = new CredentialsForm(initialCredential))
            {
                login.Icon = Icon.FromHandle(Resources.iconNetSuite.GetHicon());
                // NetSuite and Salesforce never show the current-login button, because the
                // constructor hides it and nothing here turns it back on.
                login.InitWithSavedCredentials("NS", "netsuite");
                login.Text = "NetSuite Credentials";
                login.picBackground.Image = Resources.LoginNetSuite;
                // The ampersand makes E the access key for the user name box.
                login.netCreds.UserNameLabel = "&E-mail:";
                login.netCreds.UserNamePrompt = "e.g., username@domain";

                DialogResult showResult = login.ShowDialog(owner);
                rememberCreds = login.chkSaveCredentials.Checked;
                return (System.Windows.Forms.DialogResult.OK == showResult) ? login.GetCredentials() : null;
            }
        }

        /// <summary>
        ///     Prompts the user for Salesforce credentials.
        /// </summary>
        /// <param name="initialCredential">The optional initial credential.</param>
        /// <returns>A NetworkCredential instance.</returns>
        public static NetworkCredential PromptSalesforce(IWin32Window owner, NetworkCredential initialCredential = null)
        {
            bool rememberCreds;
            // The remember choice is thrown away here, but Salesforce still saves inside the
            // dialog when the box is checked.
            return PromptSalesforce(owner, out rememberCreds, initialCredential);
        }

        /// <summary>
        ///     Prompts the user for Salesforce credentials.
        /// </summary>
        /// <param name="rememberCreds">A value indicating whether the user has asked to remember the credential.</param>
        /// <param name="initialCredential">The optional initial credential.</param>
        /// <returns>A NetworkCredential instance.</returns>
        public static NetworkCredential PromptSalesforce(IWin32Window owner, out bool rememberCreds, NetworkCredential initialCredential = null)
        {
            //prompt
            using (CredentialsForm login = new CredentialsForm(initialCredential))
            {
                login.Icon = Icon.FromHandle(Resources.iconSalesforce.GetHicon());
                login.InitWithSavedCredentials("SF", "salesforce");
                login.Text = "Salesforce Credentials";
                login.picBackground.Image = Resources.LoginSalesforce;
                login.netCreds.UserNamePrompt = "e.g., username@domain";

                DialogResult showResult = login.ShowDialog(owner);
                rememberCreds = login.chkSaveCredentials.Checked;
                return (System.Windows.Forms.DialogResult.OK == showResult) ? login.GetCredentials() : null;
            }
        }

        /// <summary>
        ///     Gets the resulting credentials.
        /// </summary>
        /// <returns>A NetworkCredential instance.</returns>
        public NetworkCredential GetCredentials()
        {
            //MS CRM passthru, use default credentials?
            if (_isCrmOnline || !_useLoggedOnUserCreds)
                return netCreds.GetCredentials();
            else
                return CredentialCache.DefaultNetworkCredentials;
        }

        #region Event Handlers

        /// <summary>
        ///     Occurs when the Microsoft CRM user wants to use their logged on credentials.
        /// </summary>
        /// <param name="sender">The object raising the event.</param>
        /// <param name="e">The event arguments.</param>
        private void btnUseLoggedOnUserCreds_Click(object sender, EventArgs e)
        {
            // The dialog closes at once, without the HasCredentials check and without saving
            // anything. GetCredentials then returns the current Windows login, except when the
            // form was built for CRM Online. NAV and AX go through the one-argument constructor,
            // which leaves _isCrmOnline false, so they do get the Windows login.
            this._useLoggedOnUserCreds = true;
            // Setting DialogResult on a modal form closes it and makes ShowDialog return this
            // value.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        ///     Occurs when the user presses the OK button.
        /// </summary>
        /// <param name="sender">The object raising the event.</param>
        /// <param name="e">The event arguments.</param>
        private void btnOk_Click(object sender, EventArgs e)
        {
            // The same rule that enables OK is checked again here. When it fails, the dialog stays
            // open and nothing is saved.
            if (this.netCreds.HasCredentials)
            {
                //save, if need to
                if (this.chkSaveCredentials.Checked && !string.IsNullOrEmpty(_integrationType) && !string.IsNullOrEmpty(_integrationUrl))
                    SavedCredentialUtil.WriteMultiSavedCredential(_integrationType, _integrationUrl, this.netCreds.UserNameText, this.netCreds.GetCredentials());

                //accept
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        ///     Occurs when the user changes either the username and/or the password.
        /// </summary>
        /// <param name="sender">The object raising the event.</param>
        /// <param name="e">The event arguments.</param>
        private void netCreds_CredentialsChanged(object sender, EventArgs e)
        {
            // OK stays enabled only while the control reports a usable user name and password
            // pair.
            this.btnOk.Enabled = this.netCreds.HasCredentials;
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(CredentialsForm));
            this.btnCancel = new global::System.Windows.Forms.Button();
            this.btnOk = new global::System.Windows.Forms.Button();
            this.picBackground = new global::System.Windows.Forms.PictureBox();
            this.btnUseLoggedOnUserCreds = new global::System.Windows.Forms.Button();
            this.chkSaveCredentials = new global::System.Windows.Forms.CheckBox();
            this.netCreds = new global::Renlerio.MPC.WinApps.Common.Controls.NetworkCredentialControl();
            ((global::System.ComponentModel.ISupportInitialize)(this.picBackground)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((global::System.Windows.Forms.AnchorStyles)((global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = global::System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = global::System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new global::System.Drawing.Point(307, 160);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new global::System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((global::System.Windows.Forms.AnchorStyles)((global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.FlatStyle = global::System.Windows.Forms.FlatStyle.System;
            this.btnOk.Location = new global::System.Drawing.Point(226, 160);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new global::System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new global::System.EventHandler(this.btnOk_Click);
            // 
            // picBackground
            // 
            this.picBackground.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.picBackground.Location = new global::System.Drawing.Point(0, 0);
            this.picBackground.Name = "picBackground";
            this.picBackground.Size = new global::System.Drawing.Size(394, 195);
            this.picBackground.TabIndex = 4;
            this.picBackground.TabStop = false;
            // 
            // btnUseLoggedOnUserCreds
            // 
            this.btnUseLoggedOnUserCreds.Anchor = ((global::System.Windows.Forms.AnchorStyles)((global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Left)));
            this.btnUseLoggedOnUserCreds.FlatStyle = global::System.Windows.Forms.FlatStyle.System;
            this.btnUseLoggedOnUserCreds.Location = new global::System.Drawing.Point(12, 160);
            this.btnUseLoggedOnUserCreds.Name = "btnUseLoggedOnUserCreds";
            this.btnUseLoggedOnUserCreds.Size = new global::System.Drawing.Size(121, 23);
            this.btnUseLoggedOnUserCreds.TabIndex = 4;
            this.btnUseLoggedOnUserCreds.Text = "&Use Current Login";
            this.btnUseLoggedOnUserCreds.UseVisualStyleBackColor = true;
            this.btnUseLoggedOnUserCreds.Click += new global::System.EventHandler(this.btnUseLoggedOnUserCreds_Click);
            // 
            // chkSaveCredentials
            // 
            this.chkSaveCredentials.Anchor = ((global::System.Windows.Forms.AnchorStyles)((global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Left)));
            this.chkSaveCredentials.AutoSize = true;
            this.chkSaveCredentials.Location = new global::System.Drawing.Point(84, 134);
            this.chkSaveCredentials.Name = "chkSaveCredentials";
            this.chkSaveCredentials.Size = new global::System.Drawing.Size(156, 17);
            this.chkSaveCredentials.TabIndex = 1;
            this.chkSaveCredentials.Text = "&Remember my credentials";
            this.chkSaveCredentials.UseVisualStyleBackColor = true;
            // 
            // netCreds
            // 
            this.netCreds.Anchor = ((global::System.Windows.Forms.AnchorStyles)((((global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Left) 
            | global::System.Windows.Forms.AnchorStyles.Right))));
            this.netCreds.BackColor = global::System.Drawing.Color.White;
            this.netCreds.Font = new global::System.Drawing.Font("Tahoma", 8.25F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.netCreds.Location = new global::System.Drawing.Point(12, 76);
            this.netCreds.Name = "netCreds";
            this.netCreds.Size = new global::System.Drawing.Size(370, 55);
            this.netCreds.TabIndex = 0;
            this.netCreds.UserNameLabel = "&User Name:";
            this.netCreds.UserNamePrompt = "";
            this.netCreds.CredentialsChanged += new global::System.EventHandler(this.netCreds_CredentialsChanged);
            // 
            // CredentialsForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new global::System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = global::System.Drawing.Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new global::System.Drawing.Size(394, 195);
            this.Controls.Add(this.chkSaveCredentials);
            this.Controls.Add(this.btnUseLoggedOnUserCreds);
            this.Controls.Add(this.netCreds);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.picBackground);
            this.Font = new global::System.Drawing.Font("Segoe UI", 8.25F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((global::System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CredentialsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = global::System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Service Credentials";
            ((global::System.ComponentModel.ISupportInitialize)(this.picBackground)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        ///     Required designer variable.
        /// </summary>
        private IContainer components;

        /// <summary>
        ///     Lets the user cancel the operation.
        /// </summary>
        private System.Windows.Forms.Button btnCancel;

        /// <summary>
        ///     Lets the user accept the operation.
        /// </summary>
        private System.Windows.Forms.Button btnOk;

        /// <summary>
        ///     Lets the user enter credentials.
        /// </summary>
        private Renlerio.MPC.WinApps.Common.Controls.NetworkCredentialControl netCreds;

        /// <summary>
        ///     The background of the form.
        /// </summary>
        private System.Windows.Forms.PictureBox picBackground;

        /// <summary>
        ///     Lets the user pass through their login.
        /// </summary>
        private System.Windows.Forms.Button btnUseLoggedOnUserCreds;

        /// <summary>
        ///     Indicates whether the user wishes to save credentials.
        /// </summary>
        private System.Windows.Forms.CheckBox chkSaveCredentials;

        /// <summary>
        ///     Integration type # for when we save
        /// </summary>
        private string _integrationType;

        /// <summary>
        ///     Integration URL # for when we save
        /// </summary>
        private string _integrationUrl;
    }
}
