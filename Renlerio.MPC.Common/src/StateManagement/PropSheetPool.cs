/*
 * Keeps per-series queues of preloaded SheetView objects so callers take a ready sheet rather than
 * loading one from the raw prop sheet file on demand. PropSheetPool loads sheets on thread-pool
 * work items, counting them as pending until queued, tracks auto-filled sheets as unclaimed so
 * they can cover later Provision requests, and grows its auto-fill target with provisioned demand
 * up to 1024. PropSheetPoolProxy fronts the pools for one caller, starting with a single-series
 * worker and upgrading to a multi-series worker when another series appears; its workers count
 * provisioned sheets so Retrieve consumes them and ReleaseUnused hands leftovers back as
 * unclaimed.
 */
using Renlerio.Common.Configuration;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using FarPoint.Web.Spread;

namespace Renlerio.MPC.Common.StateManagement
{
    internal sealed class PropSheetPool : IPropSheetPool
    {
        /// <summary>
        /// Guards the counters together with the queue; AutoFill and Retrieve re-enter it by
        /// calling DumpContents and addSheets while already holding it.
        /// </summary>
        private readonly object _syncObj = new object();
        private readonly SeriesCacheInfo _cacheInfo;
        private readonly PropSheetRawFile _rawPropSheet;
        private readonly ConcurrentQueue<SheetView> _pool;

        /// <summary>
        /// Fractional remainder of target growth carried between Provision calls, so half-sheet
        /// increments add up.
        /// </summary>
        private double _growth = 0;
        /// <summary>
        /// Number of sheets currently sitting in the queue.
        /// </summary>
        private int _count = 0;
        /// <summary>
        /// Number of sheets scheduled on a work item but not yet queued.
        /// </summary>
        private int _pending = 0;
        /// <summary>
        /// Auto-filled sheets not yet reserved by a Provision call.
        /// </summary>
        private int _unclaimed = 0;
        /// <summary>
        /// Target that backfill tops count plus pending up to; starts at BackfillSize, grows in
        /// Provision, is capped at 1024 and returns to BackfillSize on DumpContents with resize.
        /// </summary>
        private int _maxAutoBackfillSize;

        public PropSheetPool(SeriesCacheInfo cacheInfo, string fileName)
        {
            _cacheInfo = cacheInfo;
            _maxAutoBackfillSize = cacheInfo.BackfillSize;
            _pool = new ConcurrentQueue<SheetView>();
            _rawPropSheet = PropSheetRawFile.LoadFromFile(fileName);

            if (!cacheInfo.Disabled)
            {
                // These initial sheets are not user-requested, so each counts as unclaimed once
                // loaded; a disabled pool starts empty.
                addSheets(cacheInfo.AutoFill ? cacheInfo.BackfillSize : 1);
            }
        }

        public Renlerio.Core.Mpc.DataAccess.Identifiers.SeriesIdentifier Series => _cacheInfo.SeriesId;

        public string FileName => _rawPropSheet.FileName;

        public bool FileExists => File.Exists(_rawPropSheet.FileName);

        internal void DumpContents(bool resize = false, bool dumpPropSheetContents = false)
        {
            lock (_syncObj)
            {
                // With dumpPropSheetContents the pool's contents at the time of the dump are
                // logged.
                if (dumpPropSheetContents)
                {
                    // Counters are copied to locals so the message reports the values from before
                    // the reset below, whenever the lambda is evaluated.
                    int count = _count, pending = _pending, unclaimed = _unclaimed;
                    log(() => $"PropSheet pool [{Series.SeriesId}] dumped: {count} sheet(s), {pending} pending, {unclaimed} unclaimed.");
                }
                _pending = 0;
                _count = 0;
                _unclaimed = 0;
                if (resize) _maxAutoBackfillSize = _cacheInfo.BackfillSize;
                while (_pool.TryDequeue(out _)) { }
            }
        }

        public void AutoFill(bool dump)
        {
            if (!_cacheInfo.Disabled && _cacheInfo.AutoFill)
            {
                lock (_syncObj)
                {
                    if (dump)
                    {
                        DumpContents(false);
                        addSheets(_maxAutoBackfillSize);
                    }
                    else
                    {
                        // Adds only the gap between the target and queued plus pending sheets:
                        // target 6 with 2 queued and 1 pending adds 3, and addSheets ignores a gap
                        // of zero or less.
                        var numToAdd = _maxAutoBackfillSize - (_count + _pending);
                        addSheets(numToAdd);
                    }
                }
            }
        }

        void IPropSheetPool.Provision(int count)
        {
            // Provision draws on unclaimed auto-filled sheets first; added is only the shortfall
            // actually scheduled for loading, and only that shortfall grows the target.
            var added = addSheets(count, true);
            if (added > 0 && !_cacheInfo.Disabled && _maxAutoBackfillSize < 1024)
            {
                lock (_syncObj)
                {
                    // Half of each shortfall goes to the target, with the fraction carried in
                    // _growth: added 3 gives f 1.5, incr 1, _growth 0.5; a later added 1 gives f
                    // 1.0, incr 1, _growth 0.
                    var f = (added * 0.5) + _growth;
                    var incr = (int)Math.Truncate(f);
                    _growth = f - incr;
                    if (incr > 0)
                    {
                        _maxAutoBackfillSize += incr;
                        if (_maxAutoBackfillSize > 1024)
                        {
                            // The logged increment is trimmed to what was applied: target 1023
                            // plus incr 2 becomes 1024 with incr 1.
                            incr -= _maxAutoBackfillSize - 1024;
                            _maxAutoBackfillSize = 1024;
                        }
                        log(() => $"PropSheet pool [{Series.SeriesId}] auto-fill size increased by {incr} to {_maxAutoBackfillSize}.");
                    }
                }
            }
        }

        void IPropSheetPool.Release(int count)
        {
            // Sheets a caller provisioned but never retrieved go back to unclaimed, so later
            // Provision calls reuse them instead of loading more.
            lock (_syncObj) { _unclaimed += count; }
        }

        SheetView IPropSheetPool.Retrieve()
        {
            SheetView sheetView = null;
            try
            {
                // Spins until an item is available; a failed load enqueues null, which is
                // returned as is so the wait ends.
                var taken = false;
                // The lock is released and the thread yields between attempts so loader work items
                // can get the lock and enqueue.
                while (!taken)
                {
                    lock (_syncObj)
                    {
                        if (_pool.TryDequeue(out sheetView))
                        {
                            taken = true;
                            _count--;
                            log(() => $"PropSheet pool [{Series.SeriesId}] dequeued; remaining: {_count}.");
                        }
                    }

                    Thread.Yield();
                }
            }
            finally
            {
                // Runs even if the wait throws, and tops count plus pending back up to the target
                // whenever the pool is enabled, whether or not AutoFill is set: target 4 with 1
                // queued and 1 pending schedules 2.
                if (!_cacheInfo.Disabled)
                {
                    lock (_syncObj)
                    {
                        var remaining = _maxAutoBackfillSize - (_count + _pending);
                        if (remaining > 0)
                        {
                            log(() => $"PropSheet pool [{Series.SeriesId}] backfill; count: {remaining}.");
                            addSheets(remaining);
                        }
                    }
                }
            }
            return sheetView;
        }

        private int addSheets(int num, bool isUserRequested = false)
        {
            // A zero or negative request schedules nothing and reports 0 added.
            if (num <= 0) return 0;

            lock (_syncObj)
            {
                // if this is a user-requested provision, see if we can satisfy it form the 
                // auto-backfill pend.  if so, we can just return without a full addition.
                if (isUserRequested)
                {
                    // With _unclaimed 5 and num 3, 2 remain and nothing is loaded; with _unclaimed
                    // 2 and num 5 it drops to -3, so 3 sheets are loaded and _unclaimed goes back
                    // to 0.
                    _unclaimed -= num;
                    if (_unclaimed >= 0) return 0;
                    num = Math.Abs(_unclaimed);
                    _unclaimed = 0;
                }

                // Counted as pending before the work item runs so backfill calculations made
                // meanwhile already include these sheets.
                _pending += num;
            }

            // One work item loads all num sheets in sequence; each is queued and moved from
            // pending to count under the lock, and only auto-fill sheets become unclaimed since
            // user-requested ones are already reserved.
            ThreadPool.QueueUserWorkItem(x =>
            {
                for (var i = 0; i < num; i++)
                {
                    var sheetView = loadSheetDirect();
                    lock (_syncObj)
                    {
                        _pool.Enqueue(sheetView);
                        _pending--;
                        _count++;
                        if (!isUserRequested) _unclaimed++;
                    }
                }
            });
            return num;
        }

        /// <summary>
        /// Returns null after logging any load failure; addSheets still queues that null, which is
        /// what ends a waiting Retrieve.
        /// </summary>
        private SheetView loadSheetDirect()
        {
            SheetView sheetView;
            try
            {
                var sw = Stopwatch.StartNew();
                sheetView = _rawPropSheet.GetSheet(false);
                sw.Stop();
                Log.WriteDiagIf(true, () => $"PropSheet load time: {sw.ElapsedMilliseconds} ms\r\nFile: {Path.GetFileName(_rawPropSheet.FileName)}");
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "An error occurred loading the PropSheet for series '" + Series.SeriesId + "'.");
                sheetView = null;
            }
            return sheetView;
        }

        private void log(Func<string> fn)
        {
            // The message is built only when master cache activity logging is on, which is why
            // callers pass a lambda.
            if (WebConfiguratorSettings.LogMasterCacheActivity)
            {
                Log.WriteDiag(fn);
            }
        }
    }

    internal sealed class PropSheetPoolProxy
    {
        /// <summary>
        /// Created on first use and replaced at most once, by the multi-series upgrade.
        /// </summary>
        private PropSheetPoolProxyWorkerBase _worker = null;

        private PropSheetPoolProxyWorkerBase getWorker(Renlerio.Core.Mpc.DataAccess.Identifiers.SeriesIdentifier series)
        {
            if (_worker == null)
            {
                _worker = new SinglePropSheetPoolProxyWorker(series);
            }
            else if (_worker is SinglePropSheetPoolProxyWorker spw && !StringExt.AreEqual(spw.Series.SeriesId, series.SeriesId))
            {
                _worker = spw.Upgrade();
            }
            return _worker;
        }

        public string GetFileName(Renlerio.Core.Mpc.DataAccess.Identifiers.SeriesIdentifier series) => getWorker(series).GetFileName(series);

        public void Provision(Renlerio.Core.Mpc.DataAccess.Identifiers.SeriesIdentifier series, int count) => getWorker(series).Provision(series, count);

        public SheetView Retrieve(Renlerio.Core.Mpc.DataAccess.Identifiers.SeriesIdentifier series) => getWorker(series).Retrieve(series);

        /// <summary>
        /// Hands each series' provisioned but unretrieved sheets back to its pool as unclaimed;
        /// does nothing before first use.
        /// </summary>
        public void ReleaseUnused() => _worker?.Release();
    }

    internal abstract class PropSheetPoolProxyWorkerBase
    {
        internal abstract string GetFileName(Renlerio.Core.Mpc.DataAccess.Identifiers.SeriesIdentifier series);

        internal abstract void Provision(Renlerio.Core.Mpc.DataAccess.Identifiers.SeriesIdentifier series, int count);

        internal abstract void Release();

        internal abstract SheetView Retrieve(Renlerio.Core.Mpc.DataAccess.Identifiers.SeriesIdentifier series);
    }

    internal sealed class SinglePropSheetPoolProxyWorker : PropSheetPoolProxyWorkerBase
    {
        private readonly IPropSheetPool _pool;
        /// <summary>
        /// Sheets this worker provisioned but has not yet retrieved.
        /// </summary>
        private int _pendingCount = 0;

        internal SinglePropSheetPoolProxyWorker(Renlerio.Core.Mpc.DataAccess.Identifiers.SeriesIdentifier seriesId)
        {
            Series = seriesId;
            _pool = MasterCache.GetPropSheetPool(seriesId);
            // Throws when MasterCache returns no pool for the series.
            if (_pool == null) throw new Exception("Invalid series specification: " + seriesId);
        }

        internal Renlerio.Core.Mpc.DataAccess.Identifiers.SeriesIdentifier Series { get; }

        internal MultiplePropSheetPoolProxyWorker Upgrade()
        {
            var proxy = new MultiplePropSheetPoolProxyWorker();
            proxy.AddSeries(Series, _pool, _pendingCount);
            return proxy;
        }

        /// <summary>
        /// The argument is not consulted because the proxy only routes this worker's own series
        /// here.
        /// </summary>
        internal override string GetFileName(Renlerio.Core.Mpc.DataAccess.Identifiers.SeriesIdentifier series) => _pool.FileName;

        internal override void Provision(Renlerio.Core.Mpc.DataAccess.Identifiers.SeriesIdentifier series, int count)
        {
            _pendingCount += count;
            _pool.Provision(count);
        }

        internal override void Release()
        {
            if (_pendingCount > 0)
            {
                _pool.Release(_pendingCount);
                _pendingCount = 0;
            }
        }

        internal override SheetView Retrieve(Renlerio.Core.Mpc.DataAccess.Identifiers.SeriesIdentifier series)
        {
            // Uses one of this worker's provisioned sheets if any; otherwise provisions one, which
            // either reserves an unclaimed sheet or schedules a load, before blocking in Retrieve.
            if (_pendingCount == 0)
            {
                _pool.Provision(1);
            }
            else
            {
                _pendingCount--;
            }
            return _pool.Retrieve();
        }
    }

    internal sealed class MultiplePropSheetPoolProxyWorker : PropSheetPoolProxyWorkerBase
    {
        private readonly Renlerio.Core.Utility.Collections.CaseInsensitiveDictionary<PoolInfo> _pools = new Renlerio.Core.Utility.Collections.CaseInsensitiveDictionary<PoolInfo>();

        internal void AddSeries(Renlerio.Core.Mpc.DataAccess.Identifiers.SeriesIdentifier seriesId, IPropSheetPool pool, int pendingCount)
        {
            _pools.Add(seriesId.SeriesId, new PoolInfo(pool) { Pending = pendingCount });
        }

        private PoolInfo getPool(Renlerio.Core.Mpc.DataAccess.Identifiers.SeriesIdentifier series, out bool isNew)
        {
            // A series not seen before gets its pool from MasterCache on first use and is flagged
            // as new.
            if (!_pools.TryGetValue(series.SeriesId, out var pool))
            {
                isNew = true;
                pool = addPool(series);
            }
            else
            {
                isNew = false;
            }
            return pool;
        }

        private PoolInfo addPool(Renlerio.Core.Mpc.DataAccess.Identifiers.SeriesIdentifier series)
        {
            var pool = MasterCache.GetPropSheetPool(series);
            if (pool == null) throw new Exception("Invalid series specification: " + series);
            var info = new PoolInfo(pool);
            _pools.Add(series.SeriesId, info);
            return info;
        }

        internal override string GetFileName(Renlerio.Core.Mpc.DataAccess.Identifiers.SeriesIdentifier series)
        {
            var pool = getPool(series, out _);
            return pool.Pool.FileName;
        }

        internal override void Provision(Renlerio.Core.Mpc.DataAccess.Identifiers.SeriesIdentifier series, int count)
        {
            var pool = getPool(series, out _);
            pool.Pending += count;
            pool.Pool.Provision(count);
        }

        internal override void Release()
        {
            foreach (var info in _pools)
            {
                var pool = info.Value;
                if (pool.Pending > 0)
                {
                    pool.Pool.Release(pool.Pending);
                    pool.Pending = 0;
                }
            }
        }

        internal override SheetView Retrieve(Renlerio.Core.Mpc.DataAccess.Identifiers.SeriesIdentifier series)
        {
            var pool = getPool(series, out var isNew);
            // A new entry has nothing pending, so either condition provisions one sheet before
            // retrieving, as the single worker does.
            if (pool.Pending == 0 | isNew)
            {
                pool.Pool.Provision(1);
            }
            else
            {
                pool.Pending -= 1;
            }
            return pool.Pool.Retrieve();
        }

        /// <summary>
        /// Pairs a series' pool with the count of sheets this worker provisioned from it and has
        /// not yet retrieved.
        /// </summary>
        private class PoolInfo
        {
            public PoolInfo(IPropSheetPool pool) => Pool = pool;

            public IPropSheetPool Pool { get; }

            public int Pending { get; set; }
        }
    }
}
