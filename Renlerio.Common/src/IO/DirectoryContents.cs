using System;

namespace Renlerio.Common.IO
{
	/// <summary>
	/// Represent kinds of directory contents.
	/// </summary>
	[Flags]
	public enum DirectoryContents
	{
		/// <summary>File contents.</summary>
		Files = 0x1,
		/// <summary>Directory contents.</summary>
		Directories = 0x2,
		/// <summary>All contents. </summary>
		All = Files | Directories,
		/// <summary>The files alone, leaving subfolders; the same as <see cref="Files"/>.</summary>
		FilesOnly = Files
	}
}
