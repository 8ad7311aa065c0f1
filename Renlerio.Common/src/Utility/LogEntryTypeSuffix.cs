/*
 * Short log entry type suffixes; LogTargetHelper indexes Suffixes by the integer message type, so
 * order matters.
 */
namespace Renlerio.Common.Utility
{
	public static class LogEntryTypeSuffix
	{
        public const string Information = "Info";
        public const string Warning = "Warn";
        public const string Error = "Err";
        public const string Diagnostic = "Diag";

        public static readonly string[] Suffixes = new string[] { Information, Warning, Error, Diagnostic };
	}
}
