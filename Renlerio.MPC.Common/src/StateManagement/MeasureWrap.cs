using System;
using System.Diagnostics;
using Renlerio.Common.Configuration;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.Common.PerfMeasure
{
    /// <summary>
    /// Times one named step when performance measuring is on (webConfigurator perfMeasureIsEnabled)
    /// and writes the elapsed time, and the managed memory change, to the diagnostics log at End.
    /// StartNew returns null when measuring is off, so callers end it with ?.End().
    /// </summary>
    public sealed class MeasureWrap
    {
        private readonly string _name;
        private readonly bool _forceGarbageCollection;
        private readonly long _startMemory;
        private readonly Stopwatch _stopwatch;

        private MeasureWrap(string name, bool forceGarbageCollection)
        {
            _name = name;
            _forceGarbageCollection = forceGarbageCollection;
            _startMemory = GC.GetTotalMemory(forceGarbageCollection);
            _stopwatch = Stopwatch.StartNew();
        }

        public static MeasureWrap StartNew(string name, bool forceGarbageCollection)
        {
            return WebConfiguratorSettings.PerfMeasureIsEnabled ? new MeasureWrap(name, forceGarbageCollection) : null;
        }

        public TimeSpan Elapsed => _stopwatch.Elapsed;

        public void End()
        {
            _stopwatch.Stop();
            long memoryDelta = GC.GetTotalMemory(_forceGarbageCollection) - _startMemory;
            Log.WriteDiag($"PerfMeasure: {_name} took {_stopwatch.ElapsedMilliseconds} ms, managed memory {memoryDelta:+#,0;-#,0;0} bytes.");
        }
    }
}
