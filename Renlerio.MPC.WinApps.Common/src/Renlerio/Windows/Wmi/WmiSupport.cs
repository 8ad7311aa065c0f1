namespace Renlerio.Windows.Wmi
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Management;
	using System.Net;
	using System.Windows.Forms;
	using Renlerio.MPC.WinApps.Common.Controls;

	/// <summary>
	/// Connects to a computer's root\cimv2 namespace and converts WMI values.
	/// </summary>
	public static class WmiHelper
	{
		/// <summary>
		/// True when the object is an instance of the named WMI class.
		/// </summary>
		public static bool IsClassType(ManagementBaseObject obj, string className)
		{
			return obj != null && string.Equals((string)obj["__CLASS"], className, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Converts a CIM datetime ("yyyymmddHHMMSS.mmmmmmsUUU") to local time.
		/// </summary>
		public static DateTime ToDateTime(string dmtfDate)
		{
			return ManagementDateTimeConverter.ToDateTime(dmtfDate);
		}

		/// <summary>
		/// Opens root\cimv2 on the computer (the local one for null, "." or its own name). When a remote computer
		/// refuses the current login and a prompt is given, the user is asked for another until the connection
		/// opens; null when the user cancels.
		/// </summary>
		public static ManagementScope ConnectToScope(string computerName, WmiCredentialPrompt prompt)
		{
			bool local = string.IsNullOrEmpty(computerName) || computerName == "."
				|| string.Equals(computerName.TrimStart('\\'), Environment.MachineName, StringComparison.OrdinalIgnoreCase);
			string path = local ? @"root\cimv2" : @"\\" + computerName.TrimStart('\\') + @"\root\cimv2";

			while (true)
			{
				// WMI refuses explicit credentials on a local connection, so they only go with remote ones.
				var scope = new ManagementScope(path, local || prompt == null ? null : prompt.Options);
				try
				{
					scope.Connect();
					return scope;
				}
				catch (Exception ex) when (!local && prompt != null && isAccessDenied(ex))
				{
					if (!prompt.Prompt(computerName))
						return null;
				}
			}
		}

		private static bool isAccessDenied(Exception ex)
		{
			return ex is UnauthorizedAccessException || (ex is ManagementException me && me.ErrorCode == ManagementStatus.AccessDenied);
		}
	}

	/// <summary>
	/// Asks the user for the login to use on a remote computer and keeps it in its ConnectionOptions.
	/// </summary>
	public class WmiCredentialPrompt
	{
		private readonly IWin32Window _owner;

		public WmiCredentialPrompt(IWin32Window owner, ConnectionOptions options)
		{
			_owner = owner;
			Options = options ?? new ConnectionOptions();
		}

		public ConnectionOptions Options { get; }

		/// <summary>
		/// Shows the login prompt; false when the user cancels.
		/// </summary>
		public bool Prompt(string computerName)
		{
			using (var form = new Form { Text = "Log on to " + computerName, FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false,
				MaximizeBox = false, ShowInTaskbar = false, StartPosition = FormStartPosition.CenterParent, ClientSize = new Size(394, 110) })
			{
				var creds = new NetworkCredentialControl { Location = new Point(12, 12), Width = 370 };
				creds.Initialize(string.IsNullOrEmpty(Options.Username) ? null : new NetworkCredential(Options.Username, string.Empty));
				var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(226, 76), Enabled = creds.HasCredentials };
				var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(307, 76) };
				creds.CredentialsChanged += (s, e) => ok.Enabled = creds.HasCredentials;
				form.Controls.AddRange(new Control[] { creds, ok, cancel });
				form.AcceptButton = ok;
				form.CancelButton = cancel;

				if (form.ShowDialog(_owner) != DialogResult.OK)
					return false;

				NetworkCredential c = creds.GetCredentials();
				Options.Username = string.IsNullOrEmpty(c.Domain) ? c.UserName : c.Domain + "\\" + c.UserName;
				Options.Password = c.Password;
				return true;
			}
		}
	}

	/// <summary>
	/// A collection of WMI objects that hands out wrappers of them (see Directory.DirectoryCollection).
	/// </summary>
	public abstract class WmiCollectionBase : ICollection
	{
		protected readonly ManagementObjectCollection col;

		protected WmiCollectionBase(ManagementObjectCollection col)
		{
			this.col = col;
		}

		public int Count => col.Count;
		public bool IsSynchronized => col.IsSynchronized;
		public object SyncRoot => this;

		public abstract IEnumerator GetEnumerator();

		public virtual void CopyTo(Array array, int index)
		{
			col.CopyTo(array, index);
		}
	}

	/// <summary>
	/// Walks a ManagementObjectCollection; Current wraps the object in the derived class's type.
	/// </summary>
	public abstract class WmiEnumeratorBase : IEnumerator
	{
		protected readonly ManagementObjectCollection.ManagementObjectEnumerator enumerator;

		protected WmiEnumeratorBase(ManagementObjectCollection.ManagementObjectEnumerator enumerator)
		{
			this.enumerator = enumerator;
		}

		public abstract object Current { get; }

		public bool MoveNext()
		{
			return enumerator.MoveNext();
		}

		public void Reset()
		{
			enumerator.Reset();
		}
	}

	/// <summary>
	/// Wraps one Win32_LogicalDisk instance.
	/// </summary>
	public sealed class LogicalDisk
	{
		private readonly ManagementBaseObject _curr;

		private LogicalDisk(ManagementBaseObject obj)
		{
			if (!WmiHelper.IsClassType(obj, "Win32_LogicalDisk"))
				throw new ArgumentException("Invalid class type");
			_curr = obj;
		}

		public string DeviceID => (string)_curr["DeviceID"];
		public string VolumeName => (string)_curr["VolumeName"];
		public DriveTypes DriveType => _curr["DriveType"] == null ? DriveTypes.Unknown : (DriveTypes)Convert.ToInt32(_curr["DriveType"]);

		public class LogicalDiskCollection : WmiCollectionBase
		{
			public LogicalDiskCollection(ManagementObjectCollection col) : base(col)
			{
			}

			public override IEnumerator GetEnumerator()
			{
				return new LogicalDiskEnumerator(col.GetEnumerator());
			}

			public class LogicalDiskEnumerator : WmiEnumeratorBase
			{
				public LogicalDiskEnumerator(ManagementObjectCollection.ManagementObjectEnumerator e) : base(e)
				{
				}

				public override object Current => new LogicalDisk(enumerator.Current);
			}
		}

		/// <summary>
		/// The logical disks of the computer that match the WQL condition (all when it is empty); null when the
		/// user cancels the credential prompt.
		/// </summary>
		public static LogicalDiskCollection GetDisks(string computerName, string condition, WmiCredentialPrompt prompt)
		{
			ManagementScope scope = WmiHelper.ConnectToScope(computerName, prompt);
			if (scope == null)
				return null;

			string query = "SELECT * FROM Win32_LogicalDisk" + (string.IsNullOrEmpty(condition) ? string.Empty : " WHERE " + condition);
			return new LogicalDiskCollection(new ManagementObjectSearcher(scope, new SelectQuery(query)).Get());
		}
	}
}
