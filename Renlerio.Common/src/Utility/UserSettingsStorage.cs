namespace Renlerio.Common.Utility
{
	/// <summary>
	/// Specifies what user setting store to use.
	/// </summary>
    public enum UserSettingsStorage
	{
		/// <summary>
		/// .NET Isolated storage for the current user
		/// </summary>
		IsolatedStorage = 0,
		/// <summary>
		/// ASP.NET file-based app.config or web.config, for use with web or administrative server apps only
		/// </summary>
		File = 1
	}
}
