/*
 * Reads property mapping definitions for several entity families from the database behind an
 * MpcQuery. For each entity name, a SQL query from MappingsSqlProvider is run and the reader is
 * handed to a collect callback. The callback builds one HeaderElement or ReferenceElement and lets
 * an IMappingVisitor accept or replace each mapping and then the whole element. When consolidation
 * is on, mappings that differ only by series are merged afterwards. Inbound property rows are
 * loaded once into a dictionary guarded by a reader-writer lock, and callers get clones. Dispose
 * releases the query object, which every reading method uses.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility;
using static Renlerio.Common.Utility.GuidExt;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.Integration.PropertyMappings.Conversion.Visitors;
using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.Conversion
{
    /// <summary>
    /// Holds one database query object for its lifetime, so it should be disposed once no more
    /// mappings need reading; GetInboundProperties is lock-protected, while the other readers share
    /// the query object without locking.
    /// </summary>
    public sealed class MappingsConverter : IDisposable
    {
        /// <summary>
        /// Inbound property rows whose EntityType matches this value (via IsEqualTo) keep their
        /// PropID but have AttributeName cleared before they are cached.
        /// </summary>
        public const string EntityName_UserDefined = "user-defined";

        /// <summary>
        /// Guards the one-time creation and fill of _inboundProperties; reads of an already-filled
        /// dictionary only need the upgradeable read lock.
        /// </summary>
        private readonly ReaderWriterLockSlim _inboundPropsLock = new ReaderWriterLockSlim();

        /// <summary>
        /// Guid.Empty marks "not loaded yet"; PublishSetGuid replaces it with the value from the
        /// database.
        /// </summary>
        private Guid _publishSetGuid = Guid.Empty;
        /// <summary>
        /// Created in the constructor from the saved connection, and disposed and set to null in
        /// Dispose.
        /// </summary>
        private MpcQuery _db;
        /// <summary>
        /// Null until the first GetInboundProperties call, then filled once from a single query. It
        /// maps each entity type to its list of inbound properties and is never reloaded
        /// afterwards.
        /// </summary>
        private CaseInsensitiveDictionary<IList<MappedInboundPropModel>> _inboundProperties;

        /// <summary>
        /// Kept so AddOrUpdateMappings can build a separate save adapter on the same connection.
        /// </summary>
        private readonly SavedConnection _savedConnection;
        private readonly IProgress<ProgressMessageEventArgs> _progress;
        /// <summary>
        /// When true, header and reference results go through doSeriesMappingConsolidation before
        /// they are returned.
        /// </summary>
        private readonly bool _consolidateSeries;

        /// <summary>
        /// Opens the query object immediately through MpcQuery.InitDcDb; progress may be null, and
        /// every report then becomes a no-op.
        /// </summary>
        public MappingsConverter(SavedConnection connection, bool consolidateSeries, IProgress<ProgressMessageEventArgs> progress = null)
        {
            _savedConnection = connection;
            _db = MpcQuery.InitDcDb(connection);
            _consolidateSeries = consolidateSeries;
            _progress = progress;
        }

        public Guid PublishSetGuid
        {
            // Lazily queries the publish set. If the query yields Guid.Empty, the field stays at
            // the "not loaded" marker, so each later access runs the query again.
            get { return !_publishSetGuid.IsEmpty() ? _publishSetGuid : (_publishSetGuid = getPublishSetGuid()); }
        }

        /// <summary>
        /// Deletes rows in several passes so that child rows go before the rows they point to. For
        /// a chain A←B←C, the first pass deletes C, the second B, and the third deletes nothing and
        /// ends the loop; A, which has no parent, is removed by the final statement. The reported
        /// total is the sum of all passes.
        /// </summary>
        public void DeleteAllExistingMappings()
        {
            var totalRecordsDeleted = 0;
            // Seeded with 1 so the loop body runs at least once.
            var batchDeleteResult = 1;
            while (batchDeleteResult != 0)
            {
                // Matches only child rows that no other child row names as its parent, i.e. the
                // current leaves of the tree.
                batchDeleteResult = _db.Execute("DELETE FROM CT_MappedEntity WHERE ParentEntityID IS NOT NULL AND MappedEntityID NOT IN (SELECT ParentEntityID FROM CT_MappedEntity WHERE ParentEntityID IS NOT NULL)");
                totalRecordsDeleted += batchDeleteResult;
            }
            
            // Clears child rows the leaf loop could not reach, such as rows that still name each
            // other as parents.
            totalRecordsDeleted += _db.Execute("DELETE FROM CT_MappedEntity WHERE ParentEntityID IS NOT NULL");
            // Removes the remaining top-level rows that have no parent.
            totalRecordsDeleted += _db.Execute("DELETE FROM CT_MappedEntity");
            _progress?.Report(new ProgressMessageEventArgs(string.Format("Deleted {0} Mapped Entity Sets.", totalRecordsDeleted)));
        }

        /// <summary>
        /// Returns the inbound properties for one entity type. The first call loads the rows of
        /// every type into _inboundProperties. An unknown type gives an empty array rather than
        /// null.
        /// </summary>
        public IEnumerable<MappedInboundPropModel> GetInboundProperties(string entityType)
        {
            IList<MappedInboundPropModel> props;

            // Cache the inbound properties if not already cached
            _inboundPropsLock.EnterUpgradeableReadLock();
            try
            {
                if (_inboundProperties == null)
                {
                    // The write lock is taken while still holding the upgradeable read lock, which
                    // ReaderWriterLockSlim allows. It blocks other readers while the dictionary is
                    // filled.
                    _inboundPropsLock.EnterWriteLock();
                    try
                    {
                        if (_inboundProperties == null)
                        {
                            // The dictionary is assigned first and then filled by
                            // collectInboundProperties through GetData.
                            _inboundProperties = new CaseInsensitiveDictionary<IList<MappedInboundPropModel>>();

                            var query = MappingsSqlProvider.GetContextPropertySql(_db.IsAccessDb);
                            // ReSharper disable once AccessToDisposedClosure
                            using (var cmd = _db.CreateCommand(query))
                                _db.GetData(cmd, _inboundProperties, collectInboundProperties);
                        }
                    }
                    finally { _inboundPropsLock.ExitWriteLock(); }
                }

                // props stays null when the type has no rows; the code below turns that into an
                // empty array.
                _inboundProperties.TryGetValue(entityType, out props);
            }
            finally { _inboundPropsLock.ExitUpgradeableReadLock(); }

            // Map the cached properties to a clone to handle thread safety
            IEnumerable<MappedInboundPropModel> mappedPropsClones = (props == null)
                                           ? new MappedInboundPropModel[0]
                                           : props.Select(input => input.Clone()).ToArray();
            // Each call returns fresh clones made with Clone, so callers can change their copies
            // without touching the shared cache.
            return mappedPropsClones;
        }

        /// <summary>
        /// Saving goes through a new EntityMappingToolsDataAdapter built from the saved connection,
        /// not through _db, so it does not reset the inbound property cache or the publish set
        /// GUID.
        /// </summary>
        public void AddOrUpdateMappings(MappingSetBase mappings)
        {
            var saveProvider = new EntityMappingToolsDataAdapter(_savedConnection);
            saveProvider.SaveDesignCenterMappings(mappings);
        }

        /// <summary>
        /// Each vendor family below has the same trio: a synchronous call, an async call without a
        /// token, and an async call with a token. All three pass that family's entity-name list and
        /// a matching visitor to the generic header or reference method.
        /// </summary>
        public IEnumerable<HeaderElement> GetMSCrmHeaderMappings()
        {
            return GetHeaderMappings(HeaderEntityNames.CrmEntities,
                                     new MSCrmMappingVisitor(_progress));
        }

        /// <summary>
        /// Awaits the token overload instead of returning its task directly as the other families
        /// do; the result is the same list.
        /// </summary>
        public async Task<IEnumerable<HeaderElement>> GetMSCrmHeaderMappingsAsync()
        {
            return await GetMSCrmHeaderMappingsAsync(CancellationToken.None);
        }

        public async Task<IEnumerable<HeaderElement>> GetMSCrmHeaderMappingsAsync(CancellationToken cancelToken)
        {
            return await GetHeaderMappingsAsync(HeaderEntityNames.CrmEntities,
                                                new MSCrmMappingVisitor(_progress),
                                                cancelToken);
        }

        public IEnumerable<HeaderElement> GetMSNavHeaderMappings()
        {
            return GetHeaderMappings(HeaderEntityNames.NavEntities,
                                     new MSNavMappingVisitor(_progress));
        }

        public Task<IEnumerable<HeaderElement>> GetMSNavHeaderMappingsAsync()
        {
            return GetMSNavHeaderMappingsAsync(CancellationToken.None);
        }

        public Task<IEnumerable<HeaderElement>> GetMSNavHeaderMappingsAsync(CancellationToken cancelToken)
        {
            return GetHeaderMappingsAsync(HeaderEntityNames.NavEntities,
                                          new MSNavMappingVisitor(_progress),
                                          cancelToken);
        }

        public IEnumerable<HeaderElement> GetMSAxHeaderMappings()
        {
            return GetHeaderMappings(HeaderEntityNames.AxEntities,
                                     new MSAxMappingVisitor(_progress));
        }

        public Task<IEnumerable<HeaderElement>> GetMSAxHeaderMappingsAsync()
        {
            return GetMSAxHeaderMappingsAsync(CancellationToken.None);
        }

        public Task<IEnumerable<HeaderElement>> GetMSAxHeaderMappingsAsync(CancellationToken cancelToken)
        {
            return GetHeaderMappingsAsync(HeaderEntityNames.AxEntities,
                                          new MSAxMappingVisitor(_progress),
                                          cancelToken);
        }

        public IEnumerable<HeaderElement> GetNsHeaderMappings()
        {
            return GetHeaderMappings(HeaderEntityNames.NsEntities,
                                     new NetSuiteMappingVisitor(_progress));
        }

        public Task<IEnumerable<HeaderElement>> GetNsHeaderMappingsAsync()
        {
            return GetNsHeaderMappingsAsync(CancellationToken.None);
        }

        public Task<IEnumerable<HeaderElement>> GetNsHeaderMappingsAsync(CancellationToken cancelToken)
        {
            return GetHeaderMappingsAsync(HeaderEntityNames.NsEntities,
                                          new NetSuiteMappingVisitor(_progress),
                                          cancelToken);
        }

        public IEnumerable<ReferenceElement> GetMSCrmReferenceMappings()
        {
            return GetReferenceMappings(ReferenceEntityNames.CrmEntities,
                                        new MSCrmMappingVisitor(_progress));
        }

        public Task<IEnumerable<ReferenceElement>> GetMSCrmReferenceMappingsAsync()
        {
            return GetMSCrmReferenceMappingsAsync(CancellationToken.None);
        }

        public Task<IEnumerable<ReferenceElement>> GetMSCrmReferenceMappingsAsync(CancellationToken cancelToken)
        {
            return GetReferenceMappingsAsync(ReferenceEntityNames.CrmEntities,
                                             new MSCrmMappingVisitor(_progress),
                                             cancelToken);
        }

        public IEnumerable<ReferenceElement> GetMSNavReferenceMappings()
        {
            return GetReferenceMappings(ReferenceEntityNames.NavEntities,
                                        new MSNavMappingVisitor(_progress));
        }

        public Task<IEnumerable<ReferenceElement>> GetMSNavReferenceMappingsAsync()
        {
            return GetMSNavReferenceMappingsAsync(CancellationToken.None);
        }

        public Task<IEnumerable<ReferenceElement>> GetMSNavReferenceMappingsAsync(CancellationToken cancelToken)
        {
            return GetReferenceMappingsAsync(ReferenceEntityNames.NavEntities,
                                             new MSNavMappingVisitor(_progress),
                                             cancelToken);
        }

        public IEnumerable<ReferenceElement> GetMSAxReferenceMappings()
        {
            return GetReferenceMappings(ReferenceEntityNames.AxEntities,
                                        new MSAxMappingVisitor(_progress));
        }

        public Task<IEnumerable<ReferenceElement>> GetMSAxReferenceMappingsAsync()
        {
            return GetMSAxReferenceMappingsAsync(CancellationToken.None);
        }

        public Task<IEnumerable<ReferenceElement>> GetMSAxReferenceMappingsAsync(CancellationToken cancelToken)
        {
            return GetReferenceMappingsAsync(ReferenceEntityNames.AxEntities,
                                             new MSAxMappingVisitor(_progress),
                                             cancelToken);
        }

        public IEnumerable<ReferenceElement> GetNsReferenceMappings()
        {
            return GetReferenceMappings(ReferenceEntityNames.NsEntities,
                                        new NetSuiteMappingVisitor(_progress));
        }

        public Task<IEnumerable<ReferenceElement>> GetNsReferenceMappingsAsync()
        {
            return GetNsReferenceMappingsAsync(CancellationToken.None);
        }

        public Task<IEnumerable<ReferenceElement>> GetNsReferenceMappingsAsync(CancellationToken cancelToken)
        {
            return GetReferenceMappingsAsync(ReferenceEntityNames.NsEntities,
                                             new NetSuiteMappingVisitor(_progress),
                                             cancelToken);
        }

        /// <summary>
        /// The Gp family is offered only for reference mappings here, and it uses the
        /// BasicMappingVisitor instead of a family-specific one.
        /// </summary>
        public IEnumerable<ReferenceElement> GetGpReferenceMappings()
        {
            return this.GetReferenceMappings(ReferenceEntityNames.GpEntities,
                                             new BasicMappingVisitor(_progress));
        }

        public Task<IEnumerable<ReferenceElement>> GetGpReferenceMappingsAsync()
        {
            return GetGpReferenceMappingsAsync(CancellationToken.None);
        }

        public Task<IEnumerable<ReferenceElement>> GetGpReferenceMappingsAsync(CancellationToken cancelToken)
        {
            return GetReferenceMappingsAsync(ReferenceEntityNames.GpEntities,
                                             new BasicMappingVisitor(_progress),
                                             cancelToken);
        }

        /// <summary>
        /// Runs synchronously with no cancellation. A null visitor falls back to
        /// BasicMappingVisitor inside the implementation.
        /// </summary>
        public IEnumerable<HeaderElement> GetHeaderMappings(IEnumerable<string> entities, IMappingVisitor visitor)
        {
            return getHeaderMappings_Impl(entities, visitor, CancellationToken.None);
        }

        /// <summary>
        /// Runs the implementation on a thread-pool task through Task.Factory.StartNew. If the
        /// token is already cancelled before the task starts, the task is cancelled. Once it is
        /// running, cancellation only stops the loop early.
        /// </summary>
        public Task<IEnumerable<HeaderElement>> GetHeaderMappingsAsync(IEnumerable<string> entities, IMappingVisitor visitor, CancellationToken cancelToken)
        {
            return Task<IEnumerable<HeaderElement>>.Factory.StartNew(() =>
                                                                         getHeaderMappings_Impl(entities, visitor,
                                                                                                cancelToken),
                                                                     cancelToken);
        }


        /// <summary>
        /// Runs one query per entity name. GetData passes the reader and the shared results list to
        /// collectEntityMappings, which appends at most one HeaderElement per entity. An empty
        /// entity list returns an empty list.
        /// </summary>
        private IEnumerable<HeaderElement> getHeaderMappings_Impl(
            IEnumerable<string> entities, IMappingVisitor validator, CancellationToken cancelToken)
        {
            var results = new List<HeaderElement>();
            if (validator == null) validator = new BasicMappingVisitor(_progress);

            foreach (var entity in entities)
            {
                // On cancellation the partial results are returned as they stand, without series
                // consolidation.
                if (cancelToken.IsCancellationRequested) return results;

                // The message is built in a lambda, so the string is only composed when a progress
                // sink exists.
                sendProgressMessage(false, () => "Collect Mappings for entity: " + entity);

                var query = MappingsSqlProvider.GetHeaderMappingsSql(_db.IsAccessDb, entity);
                // ReSharper disable once AccessToDisposedClosure
                using (var cmd = _db.CreateCommand(query))
                    _db.GetData(cmd, results, (reader, list) => collectEntityMappings(reader, list, entity, validator, cancelToken));
            }

            // Consolidate identical series mappings if desired
            if (_consolidateSeries)
            {
                // Consolidation changes the elements already in results instead of building new
                // ones.
                doSeriesMappingConsolidation(results);
            }
            
            return results;
        }

        /// <summary>
        /// Applies the per-list consolidation to the mappings of every header element.
        /// </summary>
        private void doSeriesMappingConsolidation(List<HeaderElement> headerEntities)
        {
            foreach (var element in headerEntities)
            {
                doSeriesMappingConsolidation(element.Mappings);
            }
        }

        /// <summary>
        /// Applies the per-list consolidation to the mappings of every reference element.
        /// </summary>
        private void doSeriesMappingConsolidation(List<ReferenceElement> childEntities)
        {
            foreach (var element in childEntities)
            {
                doSeriesMappingConsolidation(element.Mappings);
            }
        }

        /// <summary>
        /// Groups mappings by target attribute name, source property ID and target data type. In
        /// each group with more than one member, the first is kept with SeriesID cleared and the
        /// rest are removed. For example, three mappings that share those values but have SeriesID
        /// "1", "2" and "3" become one mapping with a null SeriesID. A mapping that is alone in its
        /// group keeps its SeriesID.
        /// </summary>
        private void doSeriesMappingConsolidation(List<OutboundPropElement> mappings)
        {
            var duplicatedSeriesMappings = mappings
                .GroupBy(m => new { m.TargetAttributeName, m.SourcePropID, m.TargetDataType })
                .ToArray();

            foreach (var dupGroup in duplicatedSeriesMappings)
            {
                if (dupGroup.Count() > 1)
                {
                    var saveMapping = dupGroup.First();
                    var removeMappings = dupGroup.Skip(1);

                    saveMapping.SeriesID = null;
                    foreach (var remove in removeMappings)
                    {
                        mappings.Remove(remove);
                    }
                }
            }
        }

        /// <summary>
        /// Runs synchronously with no cancellation; a null visitor falls back to
        /// BasicMappingVisitor.
        /// </summary>
        public IEnumerable<ReferenceElement> GetReferenceMappings(IEnumerable<string> entities, IMappingVisitor visitor)
        {
            return getReferenceMappings_Impl(entities, visitor, CancellationToken.None);
        }

        /// <summary>
        /// Same thread-pool wrapping as GetHeaderMappingsAsync, but for reference mappings.
        /// </summary>
        public Task<IEnumerable<ReferenceElement>> GetReferenceMappingsAsync(IEnumerable<string> entities, IMappingVisitor visitor, CancellationToken cancelToken)
        {
            return Task<IEnumerable<ReferenceElement>>.Factory.StartNew(() =>
                                                                            getReferenceMappings_Impl(entities, visitor,
                                                                                                      cancelToken),
                                                                        cancelToken);
        }


        /// <summary>
        /// Same shape as getHeaderMappings_Impl, but collectReferenceMappings builds
        /// ReferenceElements and attaches key lists.
        /// </summary>
        private IEnumerable<ReferenceElement> getReferenceMappings_Impl(
            IEnumerable<string> entities, IMappingVisitor visitor, CancellationToken cancelToken)
        {
            var results = new List<ReferenceElement>();
            if (visitor == null) visitor = new BasicMappingVisitor(_progress);

            foreach (var entity in entities)
            {
                // Unlike the header version, cancellation here returns null rather than the
                // partial list, so callers must expect null.
                if (cancelToken.IsCancellationRequested) return null;

                var query = MappingsSqlProvider.GetReferenceMappingsSql(_db.IsAccessDb, entity);
                // ReSharper disable once AccessToDisposedClosure
                using (var cmd = _db.CreateCommand(query))
                    _db.GetData(cmd, results, (dr, list) => collectReferenceMappings(dr, list, entity, visitor, cancelToken));
            }

            // Consolidate identical series mappings if desired
            if (_consolidateSeries)
            {
                doSeriesMappingConsolidation(results);
            }
            
            return results;
        }

        /// <summary>
        /// Reads the publish set GUID as a scalar, with Guid.Empty as the default value passed to
        /// GetScalar.
        /// </summary>
        private Guid getPublishSetGuid()
        {
            var query = MappingsSqlProvider.GetPublishSetSql(_db.IsAccessDb);
            // ReSharper disable once AccessToDisposedClosure
            using (var cmd = _db.CreateCommand(query))
                return _db.GetScalar(cmd, Guid.Empty);
        }

        /// <summary>
        /// The verbose flag is passed on to the progress event. Because of the null-conditional
        /// call, msgFunc is not even invoked when there is no progress sink.
        /// </summary>
        private void sendProgressMessage(bool verbose, Func<string> msgFunc)
        {
            _progress?.Report(new ProgressMessageEventArgs(msgFunc(), verbose));
        }

        #region Data Collection Callbacks

        /// <summary>
        /// Turns every row of one reader into mappings for a single HeaderElement. Column ordinals
        /// are looked up once before the loop. Rows that lack FieldName or SourceProp are skipped,
        /// and a missing HostDataType defaults to "String". The visitor may replace each mapping
        /// through ref and decides whether it is kept. It then decides, and may replace, the whole
        /// element before it is added.
        /// </summary>
        private void collectEntityMappings(IDataReader dr, ICollection<HeaderElement> resultList, string entityType,
                                           IMappingVisitor visitor, CancellationToken cancelToken)
        {
            var entityElem = new HeaderElement { Type = entityType };

            var indxFieldName = dr.GetOrdinal("FieldName");
            var indxSourceProp = dr.GetOrdinal("SourceProp");
            var indxHostDataType = dr.GetOrdinal("HostDataType");
            var indxFieldLength = dr.GetOrdinal("FieldLength");
            var indxRefEntityType = dr.GetOrdinal("RefEntityType");
            var indxSummarize = dr.GetOrdinal("Summarize");
            var indxSeriesId = dr.GetOrdinal("SeriesID");
            var accessDb = _db.IsAccessDb;

            while (dr.Read())
            {
                // A cancelled read returns before the element reaches resultList, so a partly read
                // entity is dropped rather than returned incomplete.
                if (cancelToken.IsCancellationRequested) return;

                if (!dr.IsDBNull(indxFieldName) && !dr.IsDBNull(indxSourceProp))
                {
                    var dataType = dr.IsDBNull(indxHostDataType) ? "String" : dr.GetString(indxHostDataType);
                    var mappingElem = new OutboundPropElement(dr.GetString(indxFieldName), dr.GetString(indxSourceProp), dataType);

                    if (!dr.IsDBNull(indxFieldLength))
                        mappingElem.MaxLength = (accessDb) ? dr.GetInt16(indxFieldLength) : dr.GetInt32(indxFieldLength);
                    
                    if (!dr.IsDBNull(indxRefEntityType))
                        mappingElem.RefEntityName = dr.GetString(indxRefEntityType);

                    if (!dr.IsDBNull(indxSummarize))
                        mappingElem.LineAggregate = dr.GetString(indxSummarize);

                    if (!dr.IsDBNull(indxSeriesId))
                        mappingElem.SeriesID = dr.GetString(indxSeriesId);

                    sendProgressMessage(true, () => "Validate mapping: Name: " + mappingElem.TargetAttributeName +
                                      " - SourceProp: " + mappingElem.SourcePropID +
                                      " - DataType: " + mappingElem.TargetDataType);
                    
                    // Validation runs after all optional columns are set, so the visitor sees the
                    // complete mapping.
                    if (visitor.ValidateMapping(entityElem, ref mappingElem))
                        entityElem.Mappings.Add(mappingElem);
                }
            }

            sendProgressMessage(true, () => string.Format("Validate entity mappings: Type: {0} Mappings count: {1}",
                                                          entityElem.Type, entityElem.Mappings.Count));
            // The element is added even when it has no mappings, if the visitor accepts it.
            if (visitor.ValidateHeaderElement(ref entityElem))
                resultList.Add(entityElem);
        }

        /// <summary>
        /// Reference counterpart of collectEntityMappings. It reads no Summarize or SeriesID
        /// columns, so reference mappings never carry a SeriesID from this reader.
        /// </summary>
        private void collectReferenceMappings(IDataReader dr, List<ReferenceElement> resultList, string entityType,
                                              IMappingVisitor visitor, CancellationToken cancelToken)
        {
            var entityElem = new ReferenceElement { Type = entityType };

            var indxFieldName = dr.GetOrdinal("FieldName");
            var indxSourceProp = dr.GetOrdinal("SourceProp");
            var indxHostDataType = dr.GetOrdinal("HostDataType");
            var indxFieldLength = dr.GetOrdinal("FieldLength");
            var indxRefEntityType = dr.GetOrdinal("RefEntityType");
            var accessDb = _db.IsAccessDb;

            while (dr.Read())
            {
                // As in the header collector, a cancelled read drops the partial element.
                if (cancelToken.IsCancellationRequested) return;

                if (!dr.IsDBNull(indxFieldName) && !dr.IsDBNull(indxSourceProp))
                {
                    var dataType = dr.IsDBNull(indxHostDataType) ? "String" : dr.GetString(indxHostDataType);
                    var mappingElem = new OutboundPropElement(dr.GetString(indxFieldName),
                                                              dr.GetString(indxSourceProp),
                                                              dataType);

                    if (!dr.IsDBNull(indxFieldLength))
                        mappingElem.MaxLength = (accessDb) ? dr.GetInt16(indxFieldLength) : dr.GetInt32(indxFieldLength);
                    
                    if (!dr.IsDBNull(indxRefEntityType))
                        mappingElem.RefEntityName = dr.GetString(indxRefEntityType);

                    sendProgressMessage(true, () => "Validate reference mapping: Name: " + mappingElem.TargetAttributeName +
                                      " - SourceProp: " + mappingElem.SourcePropID +
                                      " - DataType: " + mappingElem.TargetDataType);
                    
                    if (visitor.ValidateMapping(entityElem, ref mappingElem))
                    {
                        entityElem.Mappings.Add(mappingElem);
                    }
                }
            }

            sendProgressMessage(true, () => string.Format("Validate reference entity mappings: Type: {0} Mappings count: {1}",
                                                          entityElem.Type, entityElem.Mappings.Count()));
            if (visitor.ValidateReferenceElement(ref entityElem))
            {
                // Keys come from the static EntityKeysLookup and are added only to elements the
                // visitor accepted; entity types not in the lookup get no keys.
                if (ReferenceEntityNames.EntityKeysLookup.ContainsKey(entityType))
                {
                    foreach (var keyElement in ReferenceEntityNames.EntityKeysLookup[entityType])
                    {
                        entityElem.Keys.Add(keyElement);
                    }
                }
                
                resultList.Add(entityElem);
            }
        }

        /// <summary>
        /// Fills the dictionary from a single reader that spans all entity types, creating a list
        /// the first time a type appears. Rows missing EntityType, FieldName or DataType are
        /// skipped. A missing Nullability becomes 0 before the cast to PropertyNullability.
        /// </summary>
        private void collectInboundProperties(IDataReader dr, IDictionary<string, IList<MappedInboundPropModel>> inboundProps)
        {
            var indxEntityType = dr.GetOrdinal("EntityType");
            var indxFieldName = dr.GetOrdinal("FieldName");
            var indxDataType = dr.GetOrdinal("DataType");
            var indxDefaultValue = dr.GetOrdinal("DefaultValue");
            var indxNullability = dr.GetOrdinal("Nullability");
            var indxFormat = dr.GetOrdinal("Format");
            var indxAttributeOf = dr.GetOrdinal("AttributeOf");

            while (dr.Read())
            {
                if (dr.IsDBNull(indxEntityType) || dr.IsDBNull(indxFieldName) || dr.IsDBNull(indxDataType))
                    continue;

                var entityType = dr.GetString(indxEntityType);
                var isUserDefined = EntityName_UserDefined.IsEqualTo(entityType);

                if (!inboundProps.ContainsKey(entityType))
                {
                    inboundProps[entityType] = new List<MappedInboundPropModel>();
                }

                var nullability = (!dr.IsDBNull(indxNullability)) ? dr.GetInt16(indxNullability) : 0;
                var propModel = new MappedInboundPropModel
                {
                    AttributeName = dr.GetString(indxFieldName),
                    DataType = setDataType(dr.GetString(indxDataType), dr.IsDBNull(indxFormat) ? null : dr.GetString(indxFormat)),
                    DefaultValue = dr.IsDBNull(indxDefaultValue) ? null : dr.GetString(indxDefaultValue),
                    Format = dr.IsDBNull(indxFormat) ? null : dr.GetString(indxFormat),
                    Nullability = (StateManagement.PropertyNullability)nullability
                };

                // When AttributeOf is set, the name becomes "owner@part", with the owner prefix
                // stripped from the field name when present. For example, AttributeOf "Address"
                // with FieldName "AddressCity" gives "Address@City", and FieldName "Zip" gives
                // "Address@Zip".
                if (!dr.IsDBNull(indxAttributeOf))
                {
                    var attributeOfValue = dr.GetString(indxAttributeOf);
                    var attributePartOfNamePart = propModel.AttributeName;
                    if (attributePartOfNamePart.StartsWith(attributeOfValue))
                    {
                        attributePartOfNamePart = attributePartOfNamePart.Substring(attributeOfValue.Length);
                    }
                    propModel.AttributeName = attributeOfValue + '@' + attributePartOfNamePart;
                }

                // PropID is taken after the rename but before user-defined names are cleared, so
                // user-defined properties still keep an ID.
                propModel.PropID = propModel.GetAttributeNonVirtualName();

                if (isUserDefined) propModel.AttributeName = string.Empty;

                inboundProps[entityType].Add(propModel);
            }
        }

        /// <summary>
        /// Converts the DataType column to PropertyDataType, passing Text as the fallback value. A
        /// Number column whose format is "DateOnly" becomes DateTime; for example, "Number" with
        /// "DateOnly" gives DateTime, while "Text" with "DateOnly" stays Text.
        /// </summary>
        private static PropertyDataType setDataType(string dataTypeColumn, string formatColumn)
        {
            var propDataType = dataTypeColumn.ToEnumValue(PropertyDataType.Text, true);
            if (!String.IsNullOrEmpty(formatColumn) && formatColumn.IsEqualTo("DateOnly") && propDataType == PropertyDataType.Number)
            {
                propDataType = PropertyDataType.DateTime;
            }
            return propDataType;
        }

        #endregion

        #region Disposal

        /// <summary>
        /// Set once the first Dispose call has run; later calls do nothing.
        /// </summary>
        private bool disposedValue = false;
        
        /// <summary>
        /// _db is disposed only when disposing is true, but it is cleared in either case.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _db?.Dispose();
                }

                _db = null;

                disposedValue = true;
            }
        }
        
        /// <summary>
        /// There is no finalizer, so this is the only path into Dispose(bool), and it always passes
        /// true.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }
}
