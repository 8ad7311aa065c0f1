using System;

namespace Renlerio.Common.Configuration.Settings
{
	public enum DialogDisplayMode
	{
		Default = 0,
		/// <summary> Same as <see cref="Default"/>: not set here, so the enclosing setting applies. </summary>
		None = Default,
		Overlay = 1,
		/// <summary>
		/// This is an error-level Obsolete, so naming Dialog fails to compile, but casting 2 still
		/// yields it.
		/// </summary>
		[Obsolete("Enumeration member no longer supported and will be removed in a future version.", true)]
		Dialog = 2
	}
}
