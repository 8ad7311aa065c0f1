namespace Renlerio.MPC.WinApps.Common.Data
{
	/// <summary>
	/// Describes a group of SQL scripts
	/// </summary>
	public enum ScriptType
	{
		/// <summary>
		/// Standard scripts apply changes; Undo scripts form a separate group.
		/// </summary>
		Standard,
		Undo
	}
}
