namespace Renlerio.Windows.Wmi
{
	using System;
	using System.Text;
	using System.Management;
	using System.Windows.Forms;

	/// <summary>
	/// Represents a common control for selecting a directory on a local or remote system.
	/// </summary>
	/// <remarks>
	/// The Folder Browser uses WMI to enumerate directories from a local or remote computer.
	/// <seealso cref="SetDriveFilter(DriveTypes[])">Configuring drive types</seealso>
	/// <seealso cref="FolderBrowserShowFlags">Configuring directory types</seealso>
	/// <seealso cref="ShowRootComputer">Configuring visibility of the root computer</seealso>
	/// </remarks>
	public sealed class FolderBrowser : IDisposable
	{
		/// <summary>
		/// One form is kept for the life of this object, so Title and SelectedPath persist between
		/// ShowDialog calls. After Dispose it is null, and those members throw
		/// NullReferenceException.
		/// </summary>
		FolderBrowserForm _frm = new FolderBrowserForm();
		readonly FolderBrowserImpl _data = new FolderBrowserImpl();
		private bool _disposed;
		
		/// <summary>
		/// Releases all resources used by this <see cref="FolderBrowser"/>.
		/// </summary>
		public void Dispose()
		{
			// Repeated calls do nothing once the form is released.
			if (!_disposed && _frm != null)
			{
				_disposed = true;
				_frm.Dispose();
				_frm = null;
			}
		}
		/// <summary>
		/// Implements IFolderBrowserData 
		/// </summary>
		private class FolderBrowserImpl : IFolderBrowserData
		{
			/// <summary>
			/// Defaults to the local machine name.
			/// </summary>
			string _rootComputer = Environment.MachineName;
			FolderBrowserShowFlags _flags = 0;
			bool _showRoot = false;
			DriveTypes[] _driveTypes = null;
			ConnectionOptions _cnOptions = null;

			public FolderBrowserShowFlags Flags
			{
				get { return _flags; }
				set { _flags = value; }
			}
			public bool ShowRoot
			{
				get { return _showRoot; }
				set { _showRoot = value; }
			}
			/// <summary>
			/// Rebuilt on every read from the stored drive types. With no filter it is an empty
			/// string. A single value 3 gives "DriveType=3", and further values are joined with "
			/// OR ".
			/// </summary>
			public string Condition
			{
				get 
				{
					StringBuilder cond = new StringBuilder();
					if (_driveTypes != null)
					{
						for (int i=0; i<_driveTypes.Length; i++)
						{
							if (i > 0)
								cond.Append(" OR ");

							cond.Append("DriveType=" + (int)_driveTypes[i]);
						}
					}
					return cond.ToString();
				}
			}
			public string RootComputer
			{
				get { return _rootComputer; }
				set { _rootComputer = value; }
			}
			public ConnectionOptions ConnectionOptions
			{
				get { return _cnOptions; }
			}

			/// <summary>
			/// Keeps the caller's array reference, not a copy. Later edits to that array change
			/// Condition.
			/// </summary>
			internal void SetDiskFilter(DriveTypes[] driveTypes)
			{
				_driveTypes = driveTypes;
			}

			internal void ClearConnectionOptions()
			{
				_cnOptions = null;
			}
		}
		/// <summary>
		/// Sets the types of storage media whose drives are listed.
		/// </summary>
		/// <seealso cref="LogicalDisk"/>
		/// <seealso cref="LogicalDisk.DriveType"/> 
		public void SetDriveFilter(DriveTypes[] driveTypes)
		{
			_data.SetDiskFilter(driveTypes);
		}
		/// <summary>
		/// Gets or sets the computer from which to load directories.
		/// </summary>
		/// <value>
		/// The value of the computer from which to load directories as a UNC path or host name.  The default is the current computer name as read from <see cref="Environment.MachineName"/>.
		/// </value>
		public string RootComputer
		{
			get { return _data.RootComputer; }
			set { _data.RootComputer = value; }
		}
		/// <summary>
		/// Gets or sets a value indicating whether to list nodes for the <see cref="RootComputer"/> in the tree view.
		/// </summary>
		/// <value><b>true</b> to show the <see cref="RootComputer"/> in the tree view; otherwise, a value of <b>false</b> to initially show the drives.</value>
		public bool ShowRootComputer
		{
			get { return _data.ShowRoot; }
			set { _data.ShowRoot = value; }
		}
		/// <summary>
		/// Gets or sets the items to display in the tree view.
		/// </summary>
		/// <value>Bit-wise mask of <see cref="FolderBrowserShowFlags"/> to display only desired folders.</value>
		public FolderBrowserShowFlags Flags
		{
			get { return _data.Flags; }
			set { _data.Flags = value; }
		}
		/// <summary>
		/// Gets or sets the title of the dialog.
		/// </summary>
		/// <value>The text displayed in the title bar of the dialog.  The default is "Folder Browser".</value>
		public string Title
		{
			get { return _frm.Text; }
			set { _frm.Text = value; }
		}
		/// <summary>
		/// Gets or sets the path of the folder.
		/// </summary>
		/// <remarks>
		/// If the value set in this property does not exist, it is ignored.
		/// To allow the user to navigate to a newly created directory during any invocation of the
		/// <c>FolderBrowser</c> dialog, do not set this property.  Otherwise, set this property
		/// to the path that existed before the user created any new directories.
		/// </remarks>
		/// <value>
		/// The value (from the last invocation of the <c>FolderBrowser</c> dialog) outside the tree 
		/// view or <see cref="string.Empty">empty</see> if the user did not select a folder.
		/// </value>
		public string SelectedPath
		{
			get	{ return _frm.SelectedPath;	}
			set	{ _frm.SelectedPath = value; }
		}
		/// <summary>
		/// Runs the <c>FolderBrowser</c> dialog box modally.
		/// </summary>
		/// <returns>
		/// The <see cref="DialogResult"/> achieved when the user selects OK, or cancels the dialog.
		/// </returns>
		/// <remarks>
		/// This method passes the persistent data from this instance and calls the <see cref="Form.ShowDialog(IWin32Window)"/> 
		/// method on a managed form to display the tree view.  Interacting with the dialog box invokes a credential 
		/// prompt, if applicable, and enumerates directories on the corresponding host.  A modal dialog blocks user 
		/// access to this instance until the user selects OK or Cancel on the folder browser form.
		/// </remarks>
		/// <seealso cref="ShowDialog(IWin32Window)"/>
		public DialogResult ShowDialog()
		{
			return ShowDialog(null);
		}
		/// <summary>
		/// Runs the <c>FolderBrowser</c> dialog box modally from a parent window.
		/// </summary>
		/// <param name="owner">The <see cref="IWin32Window"/> that owns the folder browser dialog box.</param>
		/// <returns>
		/// The <see cref="DialogResult"/> achieved when the user selects OK, or cancels the dialog.
		/// </returns>
		/// <remarks>
		/// This method passes the persistent data from this instance and calls the <see cref="Form.ShowDialog(IWin32Window)"/> 
		/// method on a managed form to display the tree view.  Interacting with the dialog box invokes a credential 
		/// prompt, if applicable, and enumerates directories on the corresponding host.  A modal dialog blocks user 
		/// access to this instance until the user selects OK or Cancel on the folder browser form.
		/// </remarks>
		/// <seealso cref="ShowDialog()"/>
		public DialogResult ShowDialog(IWin32Window owner)
		{
			// Overrides the CenterParent start position set by the form designer.
			_frm.StartPosition = FormStartPosition.CenterScreen;
			// Must come before ShowDialog, because OnLoad reads _data and uses the prompt created
			// here from the current ConnectionOptions.
			_frm.SetData(_data);
			// The prompt has already taken the options, so clearing them here does not affect this
			// run.
			_data.ClearConnectionOptions(); // so we dont connect again if user selects other dirs
			return _frm.ShowDialog(owner);
		}
	}
}
