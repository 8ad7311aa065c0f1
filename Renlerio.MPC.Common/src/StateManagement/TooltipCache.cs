/*
 * Stores tooltip patterns for one publish set in a case-insensitive dictionary behind a
 * reader-writer lock. Set stores only keys that are not yet present, taking the writer lock just
 * for that write. Get returns null for unknown keys.
 */
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using System.Threading;
using Renlerio.Core.Utility.Collections;

namespace Renlerio.MPC.Common.StateManagement
{
	[System.Diagnostics.DebuggerDisplay("Pattern: {Pattern}")]
	public sealed class TooltipInfo
	{
		public string Pattern { get; set; }
	}

	public sealed class TooltipCache
	{
		/// <summary>
		/// Milliseconds to wait for each lock acquisition or upgrade.
		/// </summary>
		const int LockWaitDelay = 25;

		readonly CaseInsensitiveDictionary<TooltipInfo> _dict = new CaseInsensitiveDictionary<TooltipInfo>();
		readonly ReaderWriterLock _rwl = new ReaderWriterLock();

		internal TooltipCache(IPublishSetIdentifier publishSetIdentifier)
		{
			PublishSetIdentifier = publishSetIdentifier;
		}

		public IPublishSetIdentifier PublishSetIdentifier { get; }

		public void Set(string key, TooltipInfo value)
		{
			try
			{
				_rwl.AcquireReaderLock(LockWaitDelay);

				if (!_dict.ContainsKey(key))
				{
					var lc = _rwl.UpgradeToWriterLock(LockWaitDelay);

					try
					{
						// The upgrade can briefly release the reader lock, and the indexer
						// overwrites rather than throws if another thread added the key meanwhile.
						_dict[key] = value;
					}
					finally
					{
						// Restores the reader lock so that the outer finally still has a reader
						// lock to release.
						_rwl.DowngradeFromWriterLock(ref lc);
					}
				}
			}
			finally
			{
				_rwl.ReleaseReaderLock();
			}
		}

		public TooltipInfo Get(string key)
		{
			try
			{
				_rwl.AcquireReaderLock(LockWaitDelay);

				TooltipInfo ti;
				return _dict.TryGetValue(key, out ti) ? ti : null;
			}
			finally
			{
				_rwl.ReleaseReaderLock();
			}
		}
	}
}
