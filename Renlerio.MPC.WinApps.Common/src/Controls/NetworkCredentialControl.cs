using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Renlerio.Common.Network;

namespace Renlerio.MPC.WinApps.Common.Controls
{
	/// <summary>
	/// User name and password boxes of a login prompt. Initialized with saved logins, the user name box offers
	/// their names and fills in the password of the one typed or picked.
	/// </summary>
	public class NetworkCredentialControl : UserControl
	{
		private readonly Label _lblUserName;
		private readonly PromptingTextBox _txtUserName;
		private readonly Label _lblPassword;
		private readonly TextBox _txtPassword;
		/// <summary>
		/// Starts empty rather than null so fillSavedPassword can search it before Initialize runs;
		/// after Initialize it holds only logins that have a user name.
		/// </summary>
		private NetworkCredential[] _saved = new NetworkCredential[0];

		public event EventHandler CredentialsChanged;

		public NetworkCredentialControl()
		{
			_lblUserName = new Label { Text = "&User Name:", AutoSize = false, Location = new Point(0, 6), Size = new Size(80, 15) };
			_txtUserName = new PromptingTextBox { Name = "txtUserName", Location = new Point(86, 3), Width = 280, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
				AutoCompleteMode = AutoCompleteMode.SuggestAppend, AutoCompleteSource = AutoCompleteSource.CustomSource };
			_lblPassword = new Label { Text = "&Password:", AutoSize = false, Location = new Point(0, 34), Size = new Size(80, 15) };
			_txtPassword = new TextBox { Name = "txtPassword", Location = new Point(86, 31), Width = 280, UseSystemPasswordChar = true, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };

			// The password is filled before the event is raised, so handlers see the matched
			// password; when that changes the password text, the password box raises the event
			// once more.
			_txtUserName.TextChanged += (s, e) => { fillSavedPassword(); OnCredentialsChanged(EventArgs.Empty); };
			_txtPassword.TextChanged += (s, e) => OnCredentialsChanged(EventArgs.Empty);

			Controls.AddRange(new Control[] { _lblUserName, _txtUserName, _lblPassword, _txtPassword });
			Size = new Size(370, 55);
		}

		[DefaultValue("&User Name:")]
		public string UserNameLabel
		{
			get { return _lblUserName.Text; }
			set { _lblUserName.Text = value; }
		}

		/// <summary>
		/// A hint shown in the empty user name box, such as "e.g., username@domain".
		/// </summary>
		[DefaultValue("")]
		public string UserNamePrompt
		{
			get { return _txtUserName.PromptText; }
			set { _txtUserName.PromptText = value; }
		}

		/// <summary>
		/// Trimmed, so a name of only spaces counts as no name.
		/// </summary>
		[Browsable(false)]
		public string UserNameText => _txtUserName.Text.Trim();

		[Browsable(false)]
		public bool HasUserName => UserNameText.Length > 0;

		[Browsable(false)]
		public bool HasPassword => _txtPassword.TextLength > 0;

		[Browsable(false)]
		public bool HasCredentials => HasUserName && HasPassword;

		public void Initialize(NetworkCredential credential)
		{
			// A null login becomes an empty list, which clears both boxes.
			Initialize(credential == null ? new NetworkCredential[0] : new[] { credential });
		}

		/// <summary>
		/// Offers the given logins; the first one fills the boxes. None (or null) leaves both boxes empty.
		/// </summary>
		public void Initialize(NetworkCredential[] credentials)
		{
			// Drops null entries and entries without a user name, so displayName and the
			// autocomplete list never meet them.
			_saved = (credentials ?? new NetworkCredential[0]).Where(c => c != null && !string.IsNullOrEmpty(c.UserName)).ToArray();
			_txtUserName.AutoCompleteCustomSource.Clear();
			// Cleared first, so each call replaces the list instead of adding to it.
			_txtUserName.AutoCompleteCustomSource.AddRange(_saved.Select(displayName).ToArray());

			NetworkCredential first = _saved.FirstOrDefault();
			// Setting this text runs the TextChanged handler, which finds the first login again
			// and fills its password.
			_txtUserName.Text = first == null ? string.Empty : displayName(first);
			// Sets the same password again, and clears the box when there are no logins, which the
			// handler alone would not do.
			_txtPassword.Text = first?.Password ?? string.Empty;
		}

		public NetworkCredential GetCredentials()
		{
			// Built from the trimmed name, so spaces around the typed name do not reach the
			// credentials; the password is passed untrimmed.
			return NetworkHelper.BuildCredentials(UserNameText, _txtPassword.Text);
		}

		public void FocusUserName()
		{
			_txtUserName.Focus();
			_txtUserName.SelectAll();
		}

		public void FocusPassword()
		{
			_txtPassword.Focus();
			_txtPassword.SelectAll();
		}

		protected virtual void OnCredentialsChanged(EventArgs e)
		{
			CredentialsChanged?.Invoke(this, e);
		}

		private void fillSavedPassword()
		{
			// Matches against the trimmed text; e.g. a saved login with Domain "CORP" and UserName
			// "ann" matches the typed text "corp\Ann ".
			NetworkCredential match = _saved.FirstOrDefault(c => string.Equals(displayName(c), UserNameText, StringComparison.OrdinalIgnoreCase));
			// No match leaves the password box alone, so a typed password survives edits to the
			// name that match no saved login.
			if (match != null)
				_txtPassword.Text = match.Password;
		}

		private static string displayName(NetworkCredential c)
		{
			return string.IsNullOrEmpty(c.Domain) ? c.UserName : c.Domain + "\\" + c.UserName;
		}
	}
}
