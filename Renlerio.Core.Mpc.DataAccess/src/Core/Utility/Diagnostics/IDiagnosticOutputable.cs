/*
 * Declares a debug-string method whose line prefix defaults to empty.
 */
namespace Renlerio.Core.Utility.Diagnostics
{
	public interface IDiagnosticOutputable
	{
        string ToDebugString(string linePrefix = "");
	}
}
