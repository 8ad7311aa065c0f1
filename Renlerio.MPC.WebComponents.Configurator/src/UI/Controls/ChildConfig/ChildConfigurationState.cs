using System;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls.ChildConfig
{
	/// <summary>
	/// Provides a bitwise enumeration indicating the current state of a child
	/// configuration for a popout option.
	/// </summary>
	[Flags]
	public enum ChildConfigurationState
	{
		/// <summary>
		/// Indicates that the child configuration link should not be available because
		/// the configuration does not exist and cannot be created.
		/// (Indicates the absence of any flag)
		/// </summary>
		Hidden = 0,
		None = Hidden,
		/// <summary>
		/// Indicates that there was an error in the process of getting or creating the
		/// child configuration.
		/// </summary>
		Error = 1,
		/// <summary>
		/// Indicates that the child configuration does not have an existing server-side
		/// instance in the database.
		/// </summary>
		New = 2,
		/// <summary>
		/// Indicates that the child configuration has an existing server-side instance
		/// in the database.
		/// </summary>
		Existing = 4,
		/// <summary>
		/// Indicates that the child configuration may be opened in read-only mode, which
		/// should only be used for indicating that the child configuration has been
		/// finalized.
		/// </summary>
		ReadOnly = 8
	}
}
