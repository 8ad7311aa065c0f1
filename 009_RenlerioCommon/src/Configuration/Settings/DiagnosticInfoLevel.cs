namespace Renlerio.Common.Configuration.Settings
{
	/// <summary>
	/// Named diagnostic levels of the Diagnostics section's Level (0 to 3).
	/// </summary>
	public static class DiagnosticInfoLevel
	{
		/// <summary>The most detailed level, at which request timings are reported.</summary>
		public const int Detailed = DiagnosticsSection.MaxDiagLevel;
	}
}
