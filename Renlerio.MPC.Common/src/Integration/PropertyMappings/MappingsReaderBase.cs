/*
 * Keeps process-wide caches of property-mapping models, which subclasses load through the four
 * abstract Retrieve methods. Each public Get method builds a key from the publish set, entity type
 * and an optional extra part, then looks in its cache under a read lock. On a miss it calls the
 * matching Retrieve method under that cache's write lock and stores any non-null result through
 * the matching SetCache method. Inbound props, relationships and reference entities are projected
 * to read-only objects on the way out. The caches and the last-seen publish date are static, so
 * every instance and subclass shares them, and constructing an instance clears all four when the
 * publish date has moved.
 */
using Renlerio.Common.Diagnostics;
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;
using Renlerio.MPC.Common.StateManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Renlerio.MPC.Common.Integration.PropertyMappings
{
	// NOTE:  cache != properties on instances
	internal abstract class MappingsReaderBase
	{
		#region --- Public Vars & constructor ---
		private readonly PublishSetIdentifier _publishSetId;
		private readonly string _entityType;
		private readonly string _entityUseType;
		private readonly MappingKind _mappingKind;

		/// <summary>
		/// When no log is passed to the constructor, this stays null until the DiagLog property
		/// first creates one.
		/// </summary>
		private DiagLog _diagLog;  // created on the 1st chance we die below.

		protected PublishSetIdentifier PublishSetId { get { return _publishSetId; } }
		protected string EntityType => _entityType;
		protected string EntityUseType => _entityUseType;
		protected MappingKind MappingKind { get { return _mappingKind; } }
		protected DiagLog DiagLog { get { return _diagLog ?? (_diagLog = new DiagLog()); } }

		protected MappingsReaderBase(PublishSetIdentifier publishSetId, MappingKind mappingKind, string entityType, string entityUseType = null, DiagLog log = null)
		{
			// entityUseType and log may be null, but publishSetId and a non-blank entityType are
			// needed because every cache key starts with them.
			if (null == publishSetId) throw new ArgumentNullException(nameof(publishSetId));
			if (string.IsNullOrWhiteSpace(entityType)) throw new ArgumentNullException(nameof(entityType));

			_publishSetId = publishSetId;
			_entityType = entityType;
			_entityUseType = entityUseType;
			_mappingKind = mappingKind;
			_diagLog = log;

			// this should be the first time in, but can happen
			if (checkLastPublishTime())
			{
				ClearInboundCache();
				ClearOutboundCache();
			}
		}

		private bool checkLastPublishTime()
		{
			bool didClear = false;
			// Clears when GlobalState reports a publish date other than the one last recorded by
			// any instance; while GlobalState still holds DateTime.MinValue, every construction
			// clears the caches.
			if (_lastPublishTime != GlobalState.LastPublishDate || GlobalState.LastPublishDate == DateTime.MinValue)
			{
				_lastPublishTime = GlobalState.LastPublishDate;
				didClear = true;
			}
			return didClear;
		}
		#endregion

		#region --- Abstract members ---	
		/// <summary>
		/// Each Retrieve method runs only on a cache miss, while that cache's write lock is held; a
		/// null return is handed back to the caller and nothing is cached, so the next call
		/// retrieves again.
		/// </summary>
		protected abstract IEnumerable<MappedInboundPropModel> RetrieveInboundProps();
		protected abstract IEnumerable<MappedRelationshipModel> RetrieveInboundRelationships();
		protected abstract IEnumerable<MappedReferenceEntityModel> RetrieveMappedReferenceEntities(string seriesId, Guid parentEntityId);
		protected abstract MappedEntityModel RetrieveMappedEntity(string seriesId);
		#endregion

		#region --- Local caches and associated locks ---
		// Note - cache's don't need to exist beyond the life of the CF Service, but we need to keep them unless something triggers a publish / clear cache occurs (see checkLastPublishTime())
		private static readonly CaseInsensitiveDictionary<IEnumerable<MappedInboundPropModel>> _inboundPropsCache = new CaseInsensitiveDictionary<IEnumerable<MappedInboundPropModel>>();
		private static readonly CaseInsensitiveDictionary<IEnumerable<MappedRelationshipModel>> _inboundEntityRelsCache = new CaseInsensitiveDictionary<IEnumerable<MappedRelationshipModel>>();
		private static readonly CaseInsensitiveDictionary<IEnumerable<MappedReferenceEntityModel>> _referenceEntityCache = new CaseInsensitiveDictionary<IEnumerable<MappedReferenceEntityModel>>();
		private static readonly CaseInsensitiveDictionary<MappedEntityModel> _mappedEntityCache = new CaseInsensitiveDictionary<MappedEntityModel>();

		/// <summary>
		/// Shared like the caches, so the publish check compares GlobalState against the publish
		/// date last seen by any instance.
		/// </summary>
		private static DateTime _lastPublishTime = DateTime.MinValue;
		/// <summary>
		/// One lock per cache, so loading one kind of mapping does not block lookups in the other
		/// three caches.
		/// </summary>
		private static readonly ReaderWriterLockSlim _inboundPropsLock = new ReaderWriterLockSlim();
		private static readonly ReaderWriterLockSlim _inboundEntityRelsLock = new ReaderWriterLockSlim();
		private static readonly ReaderWriterLockSlim _referenceEntitiesLock = new ReaderWriterLockSlim();
		private static readonly ReaderWriterLockSlim _entityLock = new ReaderWriterLockSlim();
		#endregion

		#region --- Local cache management ---
		public static void ClearInboundCache()
		{
			// Both write locks are taken before clearing, so no reader sees one inbound cache
			// cleared and the other still full.
			_inboundPropsLock.EnterWriteLock();
			_inboundEntityRelsLock.EnterWriteLock();
			try
			{
				_inboundPropsCache.Clear();
				_inboundEntityRelsCache.Clear();
			}
			finally
			{
				_inboundPropsLock.ExitWriteLock();
				_inboundEntityRelsLock.ExitWriteLock();
			}
		}

		public static void ClearOutboundCache()
		{
			// Takes the reference-entity lock and then the entity lock, clearing both outbound
			// caches together.
			_referenceEntitiesLock.EnterWriteLock();
			_entityLock.EnterWriteLock();
			try
			{
				_referenceEntityCache.Clear();
				_mappedEntityCache.Clear();
			}
			finally
			{
				_referenceEntitiesLock.ExitWriteLock();
				_entityLock.ExitWriteLock();
			}
		}
		#endregion

		#region --- Public/protected methods ---
		public IEnumerable<MappedInboundProp> GetInboundProperties()
		{
			var key = getCacheKey();
			var mappedInboundPropsDto = getValue_LockImpl(key, _inboundPropsLock, _inboundPropsCache, RetrieveInboundProps, SetCacheInboundProperties);
			// Select is deferred, so ToReadOnly runs each time the caller enumerates the result; a
			// null cache result comes back as null.
			var mappedInboundProps = mappedInboundPropsDto?.Select(p => p.ToReadOnly());
			return mappedInboundProps;
		}

		public IEnumerable<MappedRelationship> GetInboundEntityRelationships()
		{
			var key = getCacheKey();
			var mappedInboundRelsDto = getValue_LockImpl(key, _inboundEntityRelsLock, _inboundEntityRelsCache, RetrieveInboundRelationships, SetCacheInboundEntityRels);
			var mappedInboundRels = mappedInboundRelsDto?.Select(r => r.ToReadOnly(null));
			return mappedInboundRels;
		}

		public IEnumerable<MappedReferenceEntity> GetMappedReferenceEntities(string seriesId, Guid parentEntityId)
		{
			var seriesParentKey = $"{seriesId}-{parentEntityId}";
			var key = getCacheKey(seriesParentKey);
			// parentEntityId is part of the key, so each parent of a series is cached separately.
			var mappedRefEntitiesDto = getValue_LockImpl(key, _referenceEntitiesLock, _referenceEntityCache, () => RetrieveMappedReferenceEntities(seriesId, parentEntityId), referenceEntities => SetCacheReferenceEntities(seriesParentKey, referenceEntities));
			var mappedRefEntities = mappedRefEntitiesDto?.Select(ce => ce.ToReadOnly(seriesId));
			return mappedRefEntities;
		}

		public MappedEntityModel GetMappedEntityModel(string seriesId)
		{
			var key = getCacheKey(seriesId);
			// The cached model instance itself is returned, with no read-only projection, so every
			// caller gets the same object.
			var mappedEntity = getValue_LockImpl(key, _entityLock, _mappedEntityCache, () => RetrieveMappedEntity(seriesId), entity => SetCachedMappedEntity(seriesId, entity));
			return mappedEntity;
		}

		protected void SetCacheInboundProperties(IEnumerable<MappedInboundPropModel> inboundProps)
		{
			var key = getCacheKey();
			// getValue_LockImpl calls this while it already holds the write lock, and a
			// ReaderWriterLockSlim built with the default no-recursion policy throws if the same
			// thread enters again; the lock is only taken and released here when the caller is not
			// holding it.
			var lockAcquired = !_inboundPropsLock.IsWriteLockHeld;
			if (lockAcquired) _inboundPropsLock.EnterWriteLock();
			try
			{
				// A null value removes the entry instead of storing null, so the next Get for this
				// key reads as a miss and retrieves again.
				if (null == inboundProps)
				{
					_inboundPropsCache.Remove(key);
				}
				else
				{
					_inboundPropsCache[key] = inboundProps;
				}
			}
			finally
			{
				if (lockAcquired) _inboundPropsLock.ExitWriteLock();
			}
		}

		protected void SetCacheInboundEntityRels(IEnumerable<MappedRelationshipModel> entityRels)
		{
			var key = getCacheKey();
			var lockAcquired = !_inboundEntityRelsLock.IsWriteLockHeld;
			if (lockAcquired) _inboundEntityRelsLock.EnterWriteLock();
			try
			{
				if (null == entityRels)
				{
					_inboundEntityRelsCache.Remove(key);
				}
				else
				{
					_inboundEntityRelsCache[key] = entityRels;
				}
			}
			finally
			{
				if (lockAcquired) _inboundEntityRelsLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// The seriesId argument is used as the extra key part, so GetMappedReferenceEntities
		/// passes its combined series-parent string here to match the key it read with.
		/// </summary>
		protected void SetCacheReferenceEntities(string seriesId, IEnumerable<MappedReferenceEntityModel> referenceEntities)
		{
			var key = getCacheKey(seriesId);
			var lockAcquired = !_referenceEntitiesLock.IsWriteLockHeld;
			if (lockAcquired) _referenceEntitiesLock.EnterWriteLock();
			try
			{
				if (null == referenceEntities)
				{
					_referenceEntityCache.Remove(key);
				}
				else
				{
					_referenceEntityCache[key] = referenceEntities;
				}
			}
			finally
			{
				if (lockAcquired) _referenceEntitiesLock.ExitWriteLock();
			}
		}

		protected void SetCachedMappedEntity(string seriesId, MappedEntityModel mappedEntity)
		{
			var key = getCacheKey(seriesId);
			var lockAcquired = !_entityLock.IsWriteLockHeld;
			if (lockAcquired) _entityLock.EnterWriteLock();
			try
			{
				if (null == mappedEntity)
				{
					_mappedEntityCache.Remove(key);
				}
				else
				{
					_mappedEntityCache[key] = mappedEntity;
				}
			}
			finally
			{
				if (lockAcquired) _entityLock.ExitWriteLock();
			}
		}
		#endregion

		#region --- Helpers ---
		private string getCacheKey(string extraKey = null)
		{
			// The key starts with the publish set guid and entity type, so readers for different
			// publish sets or entity types do not share entries. A non-blank extraKey is appended
			// after a hyphen; for example, extraKey "S1" adds "-S1" at the end.
			var key = $@"{PublishSetId.PublishSetGuid}-{EntityType}" + (string.IsNullOrWhiteSpace(_entityType) ? string.Empty : $"-{_entityUseType}") + (string.IsNullOrWhiteSpace(extraKey) ? string.Empty : $"-{extraKey}");
			return key;
		}

		/// <summary>
		/// The read lock is released before the write lock is taken, because a ReaderWriterLockSlim
		/// holding only a read lock cannot be upgraded to a write lock.
		/// </summary>
		private static T getValue_LockImpl<T>(string cacheKey, ReaderWriterLockSlim locker, CaseInsensitiveDictionary<T> cache, Func<T> populateCacheCallback, Action<T> saveCacheCallback)
		{
			// check read cache
			locker.EnterReadLock();
			T val;
			try { val = getDictValue(cache, cacheKey); }
			finally { locker.ExitReadLock(); }
			// A miss shows up as default(T), which is null for these reference types; a cached
			// empty collection is non-null and counts as a hit.
			if (null != val) return val;

			// try to populate the cache if it didn't exist
			locker.EnterWriteLock();
			try
			{
				// Retrieval runs while the write lock is held, so other threads reading or writing
				// this cache wait until it finishes.
				val = populateCacheCallback();
				// Only non-null results are passed to the save callback, but a null result is
				// still returned to the caller.
				if (null != val) saveCacheCallback(val);
			}
			finally { locker.ExitWriteLock(); }

			return val;
		}

		#pragma warning disable S2234 // Arguments to "Contains" methods should be (string) key use custom case insensitive dict
		private static T getDictValue<T>(CaseInsensitiveDictionary<T> dict, string key)
		{
			// Returns default(T) when the key is absent, and getValue_LockImpl reads that as a
			// miss.
			return dict.TryGetValue(key, out var result) ? result : default;
		}
		#pragma warning restore S2234
		#endregion
	}
}
