using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using Renlerio.Common.Utility;

namespace Renlerio.Common.Diagnostics
{
    /// <summary>
    /// A diagnostic logger that writes level-filtered messages to the diagnostic log
    /// and forwards them to the diagnostic output channel.
    /// </summary>
    public sealed class DiagLog
    {
        /// <summary>
        /// Kept within 0..3 by the int constructor and the Level setter, and set to 0 or 3 by the
        /// bool constructor. The parameterless constructor stores the configured value without
        /// clamping. 0 means off.
        /// </summary>
        int _diagnosticLevel;

        /// <summary> The most detailed level, written only when the log is fully on. </summary>
        public const int VERBOSE = 3;

        const LogVerbosity DefaultLogVerbosity = LogVerbosity.SimpleHeader;

        readonly Messaging.IMessageChannel _channel;

        /// <summary>
        /// Constructs a new DiagLog instance that reads its value from the expman.xml
        /// settings file.
        /// </summary>
        public DiagLog()
        {
            try
            {
                // Any failure reading the settings leaves logging off, rather than failing
                // construction.
                _diagnosticLevel = Configuration.Settings.ExpSettings.Diagnostics.Level;
            }
            catch (Exception) // just in case anybody runs Renlerio.Common on a file-system-only installation.
            {
                _diagnosticLevel = 0;
            }
            this.LogVerbosity = DefaultLogVerbosity;
            // Every constructor obtains the channel, so send() can use it without a null check.
            _channel = Messaging.MessageHelper.GetDiagOutputChannel();
        }

        /// <summary>
        /// Constructs a new DiagLog instance. This overload
        /// is simple logger that can be used to shortcut the
        /// logger on/off flag in expman.xml. This overload initializes
        /// the Level to 3 or 0, depending on the on/off flag.
        /// </summary>
        /// <param name="on">Whether to initialize the level to 3 or 0.</param>
        public DiagLog(bool on)
        {
            _diagnosticLevel = on ? 3 : 0;
            this.LogVerbosity = DefaultLogVerbosity;
            _channel = Messaging.MessageHelper.GetDiagOutputChannel();
        }

        /// <summary>
        /// Constructs a new DiagLog instance with the specified level.
        /// Whether logging is on or off is determined solely by whether
        /// the 'level' is greater than zero.
        /// </summary>
        /// <param name="level">Diagnostic level, limited to the range 0 to 3,
        /// where 0 turns the diagnostic log off.</param>
        public DiagLog(int level)
        {
            _diagnosticLevel = MiscUtil.ToRange(level, 0, 3);
            this.LogVerbosity = DefaultLogVerbosity;
            _channel = Messaging.MessageHelper.GetDiagOutputChannel();
        }

        /// <summary>
        /// A new target is built for each write, from the assembly of the caller.
        /// </summary>
        private LogTarget getTarget(Assembly asm)
        {
            return new LogTarget(asm);
        }        

        private delegate void SendDelegate(string message);

        private void sendImpl(string message)
        {
            _channel.Send(message, Messaging.MessageType.Info);
        }

        private void send(string msg)
        {
            SendDelegate s = new SendDelegate(sendImpl);

            // Sending runs asynchronously on the delegate's BeginInvoke, so the caller is not
            // blocked by the channel. Messages may reach the channel in a different order than
            // they were written. The delegate travels as the async state so the callback can call
            // EndInvoke on the same instance.
            s.BeginInvoke(msg, (r) =>
            {
                var s2 = (SendDelegate)r.AsyncState;
                s2.EndInvoke(r);
            }, s);
        }
        
        /// <summary>
        /// Gets or sets the diagnostic logging level (0: off, up to 3).
        /// The value is zero if logging is off, and is limited to the range 0 to 3.
        /// </summary>
        public int Level
        {
            get
            {
                return _diagnosticLevel;
            }

            set
            {
                // Out-of-range values are clamped, not rejected: 7 becomes 3 and -1 becomes 0.
                _diagnosticLevel = MiscUtil.ToRange(value, 0, 3);
            }
        }

        /// <summary>
        /// Gets whether this DiagnosticLog is enabled, i.e. whether the level is greater than zero.
        /// </summary>
        public bool On
        {
            get
            {
                return _diagnosticLevel > 0;
            }
        }

        /// <summary>
        /// Gets or sets the log write method.
        /// </summary>
        public LogVerbosity LogVerbosity { get; set; }

        /// <summary>
        /// Writes the given message to the log if the log is on.
        /// </summary>
        /// <param name="msg">String message to write into the log.</param>
        public void WriteIf(int minLevel, string msg)
        {
            // Both tests are needed. With the log off, even a minLevel of 0 or less writes
            // nothing.
            if (!this.On || _diagnosticLevel < minLevel)
                return;
            
            // GetCallingAssembly must be called here, in the public method, so it reports the
            // assembly that called WriteIf. Moving it into a shared helper would report this
            // assembly instead.
            write(getTarget(Assembly.GetCallingAssembly()), msg, this.LogVerbosity);
            // The message is sent to the channel even when it is empty, although write() skips
            // empty messages.
            send(msg);
        }

        /// <summary>
        /// Writes the given message to the log if the log is on.
        /// </summary>
        /// <param name="msg">String message to write into the log.</param>
        /// <param name="verbosity">Log output verbosity.</param>
        public void WriteIf(int minLevel, string msg, LogVerbosity verbosity)
        {
            if (!this.On || _diagnosticLevel < minLevel)
                return;
            
            write(getTarget(Assembly.GetCallingAssembly()), msg, verbosity);
            send(msg);
        }

        /// <summary>
        /// Writes the given message to the log if the log is on.
        /// </summary>
        /// <param name="msg">String message to write into the log.</param>
        public void WriteIf(int minLevel, Func<string> msg)
        {
            if (!this.On || _diagnosticLevel < minLevel)
                return;

            // The delegate is evaluated only after the level check passes, so costly message
            // building is skipped while logging is filtered out.
            string s = msg();
            write(getTarget(Assembly.GetCallingAssembly()), s, this.LogVerbosity);
            send(s);
        }

        /// <summary>
        /// Writes the given message to the log if the log is on.
        /// </summary>
        /// <param name="msg">String message to write into the log.</param>
        /// <param name="verbosity">Log output verbosity.</param>
        public void WriteIf(int minLevel, Func<string> msg, LogVerbosity verbosity)
        {
            if (!this.On || _diagnosticLevel < minLevel)
                return;

            string s = msg();
            write(getTarget(Assembly.GetCallingAssembly()), s, verbosity);
            send(s);
        }

        /// <summary>
        /// Writes the given message to the log.
        /// </summary>
        /// <param name="msg">String message to write into the log.</param>
        internal void Write(string msg)
        {
            // The internal Write overloads do not check On or Level; the caller is responsible for
            // deciding whether to log.
            this.write(getTarget(Assembly.GetCallingAssembly()), msg, this.LogVerbosity);
            send(msg);
        }

        /// <summary>
        /// Writes the given message to the log.
        /// </summary>
        /// <param name="msg">String message to write into the log.</param>
        /// <param name="verbosity">Log output verbosity.</param>
        internal void Write(string msg, LogVerbosity verbosity)
        {
            write(getTarget(Assembly.GetCallingAssembly()), msg, verbosity);
            send(msg);
        }
        
        /// <summary>
        /// Writes the given message to the log.
        /// </summary>
        /// <param name="msg">String message to write into the log.</param>
        internal void Write(Func<string> msg)
        {
            string s = msg();
            this.write(getTarget(Assembly.GetCallingAssembly()), s, this.LogVerbosity);
            send(s);
        }

        /// <summary>
        /// Writes the given message to the log.
        /// </summary>
        /// <param name="msg">String message to write into the log.</param>
        /// <param name="verbosity">Log output verbosity.</param>
        internal void Write(Func<string> msg, LogVerbosity verbosity)
        {
            string s = msg();
            write(getTarget(Assembly.GetCallingAssembly()), s, verbosity);
            send(s);
        }

        private void write(LogTarget target, string msg, LogVerbosity verbosity)
        {
            // Null or empty messages never reach the log file.
            if (string.IsNullOrEmpty(msg))
                return;

            Log.WriteDiagToTargetDirect(target, msg, verbosity);
        }
    }

    /// <summary>
    /// Class for a very useful tool for outputing the timing of portions of a program
    /// using a block such as    
    /// using (new DiagTiming(log, "start")) { do stuff }
    /// after which time the time taken to do the stuff is saved in the diagnostic log.
    /// </summary>
    public sealed class DiagTiming : IDisposable
    {
        readonly int _id;
        readonly DiagLog _log;
        readonly Stopwatch _stopwatch;
        readonly string _msg;
        /// <summary>
        /// Timing requires level 2 or higher in the configuration settings, in addition to this log
        /// being on.
        /// </summary>
        const int MinDiagLevel = 2;

        static int _nextId;
        static int getId()
        {
            // Interlocked gives distinct ids across threads. Increment-then-return means the first
            // id is 1.
            return System.Threading.Interlocked.Increment(ref _nextId);
        }

        /// <summary>
        /// Constructs the object, and if the diagnostic log is on, then it also starts the timer.
        /// </summary>
        /// <param name="log">Log that will be used to output the start and end messages.</param>
        /// <param name="msg">Statement  that will be part of the start and end messages.</param>
        public DiagTiming(DiagLog log, string msg)
        {
            _log = log;
            // If this check fails, _stopwatch stays null and Dispose writes nothing, so the START
            // and END lines always come in pairs.
            if (_log.On && Configuration.Settings.ExpSettings.Diagnostics.Level >= MinDiagLevel)
            {
                _id = getId();
                _msg = msg;
                _stopwatch = Stopwatch.StartNew();        
                // Write evaluates the delegate immediately, so the id and text are fixed at this
                // point.
                _log.Write(getMsg("START: " + msg));
            }
        }

        private Func<string> getMsg(string msg)
        {
            // The id is printed as eight hex digits so START and END lines can be matched: id 26
            // gives "[0000001a]: START: load".
            return () => "[" + _id.ToString("x8") + "]: " + msg;
        }

        /// <summary>
        /// Disposes this instance, and outputs the timing message if the diagnostic log is on.
        /// </summary>
        public void Dispose()
        {
            if (_stopwatch != null)
            {
                _stopwatch.Stop();
                // ElapsedMilliseconds is a whole number of milliseconds, truncated, so very short
                // blocks report 0 ms.
                _log.Write(getMsg("END (" + _stopwatch.ElapsedMilliseconds + " ms): " + _msg));
            }
        }
    }
}
