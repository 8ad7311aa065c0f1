using System;

namespace Renlerio.Imaging.Script
{
    /// <summary>
    /// One message of the scanner, parser, resolver or interpreter.
    /// </summary>
    public sealed class Log
    {
        public Log(Logger.LogSeverity severity, string message, int line = 0)
        {
            Severity = severity;
            Message = message;
            Line = line;
        }

        public Logger.LogSeverity Severity { get; }

        public string Message { get; }

        /// <summary>
        /// The source line the message is about; 0 when unknown.
        /// </summary>
        public int Line { get; }

        public override string ToString()
        {
            return Line > 0 ? $"[line {Line}] {Severity}: {Message}" : $"{Severity}: {Message}";
        }
    }

    /// <summary>
    /// Hands the messages of the script library to whoever subscribes (the host application log).
    /// </summary>
    public static class Logger
    {
        public enum LogSeverity
        {
            Error,
            Warning,
            Information
        }

        public static event Action<Log> LogHandler;

        public static void Error(int line, string message) => Write(new Log(LogSeverity.Error, message, line));

        public static void Warning(int line, string message) => Write(new Log(LogSeverity.Warning, message, line));

        public static void Information(string message) => Write(new Log(LogSeverity.Information, message));

        private static void Write(Log log)
        {
            LogHandler?.Invoke(log);
        }
    }
}
