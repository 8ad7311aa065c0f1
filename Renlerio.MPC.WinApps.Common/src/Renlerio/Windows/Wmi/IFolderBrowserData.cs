using System.Management;

namespace Renlerio.Windows.Wmi;

/// <summary>
/// Interface presented for containers of drive/directory/path data
/// </summary>
internal interface IFolderBrowserData
{

	/// <summary>
	/// Flags for filtering drive directories
	/// </summary>
	FolderBrowserShowFlags Flags { get; set; }


	/// <summary>
	/// Boolean indicating whether or not to show root in tree browser
	/// </summary>
	bool ShowRoot { get; set; }


	/// <summary>
	/// Query condition for files and drives
	/// </summary>
	string Condition { get; }


	/// <summary>
	/// Name of remote computer
	/// </summary>
	string RootComputer { get; set; }


	/// <summary>
	/// Object containing connection options to remote computer
	/// </summary>
	ConnectionOptions ConnectionOptions { get; }

}
