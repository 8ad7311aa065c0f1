using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml;
using System.Xml.Serialization;

namespace Renlerio.Common.Utility
{
    /// <summary>
    /// One log entry, stored as one "msg" element (a file of its own, or the xml column of the
    /// database log). The verbosity given to <see cref="Create"/> decides which parts are filled:
    /// environment header, exception chain, loaded assemblies, call stack and web request.
    /// </summary>
    [XmlRoot("msg")]
    public sealed class LogMessage
    {
        private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(LogMessage));

        [XmlAttribute("type")]
        public LogEntryType Type { get; set; }

        /// <summary> The creation time, local, in ISO 8601 form (yyyy-MM-ddTHH:mm:ss.fff). </summary>
        [XmlAttribute("date")]
        public string DateTime
        {
            get { return CreateTime.ToString("yyyy-MM-dd'T'HH:mm:ss.fff", CultureInfo.InvariantCulture); }
            set { CreateTime = System.DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind); }
        }

        [XmlIgnore]
        public DateTime CreateTime { get; set; }

        [XmlElement("source")]
        public string AppSourceName { get; set; }

        [XmlElement("version")]
        public string ProductVersion { get; set; }

        [XmlElement("user")]
        public string UserId { get; set; }

        [XmlElement("session")]
        public string SessionId { get; set; }

        [XmlElement("environment")]
        public string Environment { get; set; }

        [XmlElement("title")]
        public string Title { get; set; }

        [XmlElement("body")]
        public string Body { get; set; }

        [XmlArray("exceptions"), XmlArrayItem("exception")]
        public LogExceptionItem[] ExceptionStack { get; set; }

        [XmlArray("callStack"), XmlArrayItem("frame")]
        public LogCallStackItem[] CallStack { get; set; }

        [XmlArray("assemblies"), XmlArrayItem("assembly")]
        public LogAssemblyItem[] Assemblies { get; set; }

        [XmlElement("web")]
        public WebSummaryDetails WebSummaryDetails { get; set; }

        /// <summary> Where the entry goes; not stored. </summary>
        [XmlIgnore]
        public LogTarget Target { get; set; }

        public static LogMessage Create(LogTarget target, LogEntryType type, string title, string body, Exception ex, LogVerbosity verbosity)
        {
            var msg = new LogMessage
            {
                Target = target,
                Type = type,
                CreateTime = System.DateTime.Now,
                AppSourceName = target?.AppSourceName ?? string.Empty,
                ProductVersion = (Assembly.GetEntryAssembly() ?? typeof(LogMessage).Assembly).GetName().Version.ToString(),
                UserId = Thread.CurrentPrincipal?.Identity?.Name ?? string.Empty,
                Title = title ?? string.Empty,
                Body = body ?? ex?.Message ?? string.Empty
            };
            if (msg.UserId.Length == 0) msg.UserId = System.Environment.UserName;

            HttpContext http = HttpContext.Current;
            if ((verbosity & LogVerbosity.AllHeaderMask) != LogVerbosity.NoHeader)
            {
                msg.Environment = System.Environment.MachineName;
                if ((verbosity & LogVerbosity.FullHeader) == LogVerbosity.FullHeader)
                {
                    msg.Environment += string.Format("; {0}; CLR {1}; process {2}", System.Environment.OSVersion, System.Environment.Version, Process.GetCurrentProcess().ProcessName);
                    msg.SessionId = http?.Session?.SessionID;
                }
            }

            if (ex != null && (verbosity & LogVerbosity.AllExceptionTraceMask) != LogVerbosity.NoExceptionTrace)
                msg.ExceptionStack = LogExceptionItem.FromException(ex, verbosity & LogVerbosity.AllExceptionTraceMask);

            if ((verbosity & LogVerbosity.LoadedAssemblies) == LogVerbosity.LoadedAssemblies)
                msg.Assemblies = AppDomain.CurrentDomain.GetAssemblies().Select(LogAssemblyItem.FromAssembly).OrderBy(a => a.Name).ToArray();

            if ((verbosity & LogVerbosity.AllCallStackTraceMask) != LogVerbosity.NoCallStackTrace)
                msg.CallStack = LogCallStackItem.FromStackTrace(new StackTrace(1, true), (verbosity & LogVerbosity.FullCallStackTrace) != LogVerbosity.FullCallStackTrace);

            if (http != null && (verbosity & LogVerbosity.AllWebSettingsMask) != LogVerbosity.NoWebSettings)
                msg.WebSummaryDetails = WebSummaryDetails.FromRequest(http, verbosity & LogVerbosity.AllWebSettingsMask);

            return msg;
        }

        /// <summary> As the other Create, with the body built by fnBody (not called when null). </summary>
        public static LogMessage Create(LogTarget target, LogEntryType type, string title, Func<string> fnBody, Exception ex, LogVerbosity verbosity)
        {
            return Create(target, type, title, fnBody?.Invoke(), ex, verbosity);
        }

        /// <summary> The entry as an XML document whose root is "msg". </summary>
        public static string Serialize(LogMessage message)
        {
            var settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            using (var ms = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(ms, settings))
                {
                    _serializer.Serialize(writer, message);
                }
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }
    }

    /// <summary> One exception of the chain, outermost first. </summary>
    public sealed class LogExceptionItem
    {
        public string Type { get; set; }
        public string Message { get; set; }
        public string Source { get; set; }
        public string StackTrace { get; set; }

        /// <summary>
        /// OneLevel keeps only the outer exception; Short the whole inner chain without stack
        /// traces; Medium adds the stack trace of the outer exception; Full that of every one.
        /// </summary>
        internal static LogExceptionItem[] FromException(Exception ex, LogVerbosity trace)
        {
            var items = new System.Collections.Generic.List<LogExceptionItem>();
            for (var e = ex; e != null; e = e.InnerException)
            {
                bool withStack = trace == LogVerbosity.FullExceptionTrace || (trace == LogVerbosity.MediumExceptionTrace && items.Count == 0);
                items.Add(new LogExceptionItem { Type = e.GetType().FullName, Message = e.Message, Source = e.Source, StackTrace = withStack ? e.StackTrace : null });
                if (trace == LogVerbosity.OneLevelExceptionTrace) break;
            }
            return items.ToArray();
        }
    }

    /// <summary> One frame of the call stack at the time the entry was made. </summary>
    public sealed class LogCallStackItem
    {
        public string Type { get; set; }
        public string Method { get; set; }
        public string File { get; set; }
        public int Line { get; set; }

        /// <summary> With renlerioOnly, frames of types outside the Renlerio namespaces are left out. </summary>
        internal static LogCallStackItem[] FromStackTrace(StackTrace trace, bool renlerioOnly)
        {
            return trace.GetFrames().Where(f => f.GetMethod() != null)
                .Select(f => new { Frame = f, Method = f.GetMethod() })
                .Where(x => x.Method.DeclaringType != typeof(LogMessage) && x.Method.DeclaringType != typeof(Log))
                .Where(x => !renlerioOnly || (x.Method.DeclaringType?.Namespace ?? string.Empty).StartsWith("Renlerio", StringComparison.Ordinal))
                .Select(x => new LogCallStackItem { Type = x.Method.DeclaringType?.FullName, Method = x.Method.Name, File = x.Frame.GetFileName(), Line = x.Frame.GetFileLineNumber() })
                .ToArray();
        }
    }

    /// <summary> One assembly loaded in the application domain. </summary>
    public sealed class LogAssemblyItem
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string Location { get; set; }

        internal static LogAssemblyItem FromAssembly(Assembly asm)
        {
            var name = asm.GetName();
            return new LogAssemblyItem { Name = name.Name, Version = name.Version?.ToString(), Location = asm.IsDynamic ? null : asm.Location };
        }
    }

    /// <summary>
    /// The web request being served: Simple gives the URL and method, Basic adds the client and
    /// referrer, Full adds the request headers.
    /// </summary>
    public sealed class WebSummaryDetails
    {
        public string Url { get; set; }
        public string HttpMethod { get; set; }
        public string UserAgent { get; set; }
        public string ClientAddress { get; set; }
        public string Referrer { get; set; }

        [XmlArrayItem("header")]
        public string[] Headers { get; set; }

        internal static WebSummaryDetails FromRequest(HttpContext http, LogVerbosity web)
        {
            HttpRequest request;
            try { request = http.Request; }
            catch (HttpException) { return null; }

            var details = new WebSummaryDetails { Url = request.RawUrl, HttpMethod = request.HttpMethod };
            if ((web & LogVerbosity.BasicWebSettings) == LogVerbosity.BasicWebSettings)
            {
                details.UserAgent = request.UserAgent;
                details.ClientAddress = request.UserHostAddress;
                details.Referrer = request.UrlReferrer?.ToString();
            }
            if (web == LogVerbosity.FullWebSettings)
                details.Headers = request.Headers.AllKeys.Select(k => k + ": " + request.Headers[k]).ToArray();
            return details;
        }
    }
}
