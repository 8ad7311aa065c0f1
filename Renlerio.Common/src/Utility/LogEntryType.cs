namespace Renlerio.Common.Utility
{
	/// <summary>
	/// Defines type of log entry.
	/// </summary>
	public enum LogEntryType
	{
		/// <summary>Used to indicate a normal event occurrence.</summary>
		Information,
		/// <summary>Used to indicate something failed, but not entirely.</summary>
		Warning,
		/// <summary>Used to indicate something critically failed.</summary>
		Error,
		/// <summary>Used to indicate a non-critical failure or event, or some other event that's interesting to diagnose.</summary>
		Diagnostic
	}
}
