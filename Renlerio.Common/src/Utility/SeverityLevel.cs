namespace Renlerio.Common.Utility
{
	/// <summary>
	/// How serious a diagnostic entry is, as the diagnostics level it needs: with the configured
	/// level at 2, errors and warnings are written and information is not.
	/// </summary>
	public enum SeverityLevel
	{
		Error = 1,
		Warning = 2,
		Information = 3
	}
}
