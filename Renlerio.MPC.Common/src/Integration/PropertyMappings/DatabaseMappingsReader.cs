/*
 * Reads integration mapping definitions from the database and turns each result row into a model
 * object for the base reader. The inbound side first loads a list of inbound entity IDs and caches
 * it in a field, then uses it for both inbound property loading and recursive relationship
 * loading. The outbound side loads one entity mapping and its outbound properties, or walks
 * reference entities recursively by parent ID. Every query follows the same steps: build the SQL
 * through MappingsSqlProvider, apply the optional credentials, bind parameters, then read rows
 * through column ordinals looked up once. Each load is wrapped in a DiagTiming scope whose message
 * is built by getDiagMessageInfo.
 */
using Renlerio.Common.DataAccess;
using Renlerio.Common.Diagnostics;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using static Renlerio.Common.Utility.GuidExt;
using Renlerio.Core.Utility.Diagnostics;
using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;
using Renlerio.MPC.Common.StateManagement;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PropertyDataType = Renlerio.MPC.Common.Integration.PropertyMappings.Objects.PropertyDataType;

namespace Renlerio.MPC.Common.Integration.PropertyMappings
{
    /// <summary>
    /// The integration type and the optional credentials are set once in the constructor. The
    /// inbound entity ID cache is the only field that changes after construction, so one instance
    /// serves one integration, publish set and entity type.
    /// </summary>
    internal sealed class DatabaseMappingsReader : MappingsReaderBase
    {
        /// <summary>
        /// Applied to every DataCommand only when not null; otherwise each command keeps whatever
        /// credentials it has by default.
        /// </summary>
        private readonly Renlerio.Core.Mpc.DataAccess.DatabaseCredentials _databaseCredentials;
        private readonly string _integrationType;
        /// <summary>
        /// Stays null until retrieveInboundEntityIds first runs, then holds the non-empty IDs. Both
        /// inbound Retrieve methods check it for null, so the ID query runs at most once per
        /// instance unless the field is reset.
        /// </summary>
        private Guid[] _inboundEntityIds;

        /// <summary>
        /// All arguments except integrationType are optional and default to null; a null
        /// databaseCredentials means no command has its Credentials property set.
        /// </summary>
        internal DatabaseMappingsReader(string integrationType, PublishSetIdentifier publishSetId, MappingKind mappingKind, string entityType = null, string entityUseType = null, DiagLog log = null, Renlerio.Core.Mpc.DataAccess.DatabaseCredentials databaseCredentials = null)
            : base(publishSetId, mappingKind, entityType, entityUseType, log)
        {
            _integrationType = integrationType;
            _databaseCredentials = databaseCredentials;
        }
        /// <summary>
        /// Appends integration, publish set name and entity type to a timing message; the usage
        /// part is added only when EntityUseType is not blank. For example, "Loading entity
        /// mappings." with use type "Billing" ends in " EntityType: X Usage: Billing", and with a
        /// blank use type it ends right after the entity type.
        /// </summary>
        private string getDiagMessageInfo(string message)
        {
            return message +
                " Integration: " + this._integrationType +
                " PublishSet: " + this.PublishSetId.PublishSetName +
                " EntityType: " + EntityType + (!string.IsNullOrWhiteSpace(this.EntityUseType) ? " Usage: " + this.EntityUseType : string.Empty);
        }
        /// <summary>
        /// Gathers the inbound property mappings of all cached inbound entities into one flat list
        /// in ID order. If no inbound entity matches, the list is empty.
        /// </summary>
        protected override IEnumerable<MappedInboundPropModel> RetrieveInboundProps()
        {
            // Lazy load, so that calling this method before or after RetrieveInboundRelationships
            // gives the same set of IDs.
            if (_inboundEntityIds == null)
                retrieveInboundEntityIds();

            List<MappedInboundPropModel> resultList = new List<MappedInboundPropModel>();
            // Runs one property query per entity ID, so the number of round trips grows with the
            // number of inbound entities.
            foreach (Guid id in _inboundEntityIds)
                resultList.AddRange(loadInboundProps_Impl(id));

            return resultList;
        }
        /// <summary>
        /// Fills the inbound entity ID cache from the entity query, run in inbound direction for
        /// this integration and entity type.
        /// </summary>
        private void retrieveInboundEntityIds()
        {
            List<Guid> resultList = new List<Guid>();
            using (new DiagTiming(DiagLog, getDiagMessageInfo("Loading inbound entity.")))
            {
                // The SQL text and the parameter list must agree. The provider is asked for the
                // use type filter exactly when @entityUseType is bound below.
                bool filterByUseType = !string.IsNullOrWhiteSpace(this.EntityUseType);

                using (var cmd = new DataCommand(MappingsSqlProvider.GetLoadEntityByTypeAndIntegrationSql(false, MappingDirection.Inbound, filterByUseType)))
                {
                    // This optional credentials check repeats before every query in this class.
                    if (_databaseCredentials != null)
                        cmd.Credentials = _databaseCredentials;
                    cmd.Parameters.AddWithValue("@integrationType", this._integrationType);
                    cmd.Parameters.AddWithValue("@entityType", base.EntityType);
                    // The mapping kind sent here is always Header, independent of the MappingKind
                    // given to the constructor.
                    cmd.Parameters.AddWithValue("@mappingKind", MappingKind.Header);
                    if (filterByUseType)
                        cmd.Parameters.AddWithValue("@entityUseType", EntityUseType);

                    using (var dataReader = Data.GetDataReader(cmd))
                    {
                        // Looking up the ordinal before the loop avoids a name lookup on each row;
                        // a missing column fails here before any row is read.
                        int ordEntityId = dataReader.GetOrdinal("MappedEntityID");

                        while (dataReader.Read())
                        {
                            resultList.Add(
                                dataReader.GetGuid(ordEntityId));
                        }
                    }
                }
            }
            // Rows whose ID is the empty GUID are dropped. The cache is assigned even when the
            // list is empty, so an empty result is not queried again.
            _inboundEntityIds = resultList.Where(guid => !guid.IsEmpty()).ToArray();
        }

        /// <summary>
        /// Loads the inbound property mappings of one mapped entity, filtered by the current
        /// environment. It serves both the flat property list and each node of the relationship
        /// tree.
        /// </summary>
        private List<MappedInboundPropModel> loadInboundProps_Impl(Guid mappedEntityId)
        {
            var resultList = new List<MappedInboundPropModel>();

            using (new DiagTiming(DiagLog, getDiagMessageInfo($"Loading inbound property mappings.")))
            {
                // Chooses SQL without a publish set condition but with an environment filter,
                // which is why @environment is the only parameter added besides @entityId.
                using (var cmd = new DataCommand(MappingsSqlProvider.GetLoadInboundPropByEntitySql(false, includePubSet: false, includeEnvFilter: true, isOleDb: false)))
                {
                    if (_databaseCredentials != null)
                        cmd.Credentials = _databaseCredentials;
                    cmd.Parameters.AddWithValue("@entityId", mappedEntityId);
                    // When no site setting is present, DBNull is sent so that the parameter is
                    // still bound and the query runs with a null environment.
                    cmd.Parameters.AddWithValue("@environment",
                        Renlerio.Common.Configuration.Settings.ExpSettings.Site?.EnvironmentName ?? (object)DBNull.Value);

                    using (var dataReader = Data.GetDataReader(cmd))
                    {
                        int ordEntityID = dataReader.GetOrdinal("MappedEntityID");
                        int ordInboundPropID = dataReader.GetOrdinal("MappedInboundPropID");
                        int ordPropID = dataReader.GetOrdinal("PropID");
                        int ordDataType = dataReader.GetOrdinal("DataType");
                        int ordAttributeName = dataReader.GetOrdinal("AttributeName");
                        int ordFormat = dataReader.GetOrdinal("Format");
                        int ordDefaultValue = dataReader.GetOrdinal("DefaultValue");
                        int ordEnvironments = dataReader.GetOrdinal("Environments");
                        int ordNullability = dataReader.GetOrdinal("Nullability");
                        int ordIsEnabled = dataReader.GetOrdinal("IsEnabled");

                        while (dataReader.Read())
                        {
                            // Columns read without an IsDBNull check (entity ID, property ID, data
                            // type, attribute name, enabled flag) must be non-null in every row.
                            // The data type text is matched to PropertyDataType case-insensitively
                            // with Text as the fallback, and a null nullability becomes enum value
                            // 0.
                            var model = new MappedInboundPropModel(
                                //databaseID
                                dataReader.GetGuid(ordEntityID),
                                //id
                                dataReader.GetGuid(ordInboundPropID),
                                //propID
                                dataReader.GetString(ordPropID),
                                //mappedDataType
                                dataReader.GetString(ordDataType).ToEnumValue(PropertyDataType.Text, ignoreCase: true),
                                //attributeName
                                dataReader.GetString(ordAttributeName),
                                //format
                                dataReader.IsDBNull(ordFormat) ? null : dataReader.GetString(ordFormat),
                                //defaultValue
                                dataReader.IsDBNull(ordDefaultValue) ? null : dataReader.GetString(ordDefaultValue),
                                //environments
                                dataReader.IsDBNull(ordEnvironments) ? null : dataReader.GetString(ordEnvironments),
                                //propertyNullability
                                (PropertyNullability)(dataReader.IsDBNull(ordNullability) ? 0 : dataReader.GetInt32(ordNullability)),
                                //isEnabled
                                dataReader.GetBoolean(ordIsEnabled)
                            );

                            resultList.Add(model);
                        }
                    }
                }
            }
            return resultList;
        }

        /// <summary>
        /// Builds the inbound relationship tree by using each cached inbound entity ID as a root
        /// parent and concatenating the child lists. It shares the lazily loaded ID cache with
        /// RetrieveInboundProps.
        /// </summary>
        protected override IEnumerable<MappedRelationshipModel> RetrieveInboundRelationships()
        {
            if (_inboundEntityIds == null)
                retrieveInboundEntityIds();

            List<MappedRelationshipModel> resultList = new List<MappedRelationshipModel>();
            foreach (Guid id in _inboundEntityIds)
                resultList.AddRange(recurse_loadInboundRelationships(id));

            return resultList;
        }
        /// <summary>
        /// Returns the direct children of parentEntityID, each carrying its own children,
        /// properties and relationship keys. The recursion ends on a level whose query returns no
        /// rows, so the parent links in the data have to form a tree.
        /// </summary>
        private List<MappedRelationshipModel> recurse_loadInboundRelationships(Guid parentEntityID)
        {
            var resultList = new List<MappedRelationshipModel>();
            using (new DiagTiming(DiagLog, getDiagMessageInfo($"Loading inbound property related entity mappings.")))
            {

                // This call passes true as the first argument but adds no @publishSetId, so only
                // @parentEntityId is bound.
                using (var cmd = new DataCommand(MappingsSqlProvider.GetLoadInboundRelationshipByIdSql(true, includePubSet: false, isAccessDb: false, isOleDb: false)))
                {
                    if (_databaseCredentials != null)
                        cmd.Credentials = _databaseCredentials;

                    cmd.Parameters.AddWithValue("@parentEntityId", parentEntityID);

                    using (var dataReader = Data.GetDataReader(cmd))
                    {

                        int ordEntityID = dataReader.GetOrdinal("MappedEntityID");
                        int ordEntityType = dataReader.GetOrdinal("EntityType");
                        int ordEntityUseType = dataReader.GetOrdinal("EntityUseType");
                        int ordTypeCondition = dataReader.GetOrdinal("TypeCondition");
                        int ordParentEntityID = dataReader.GetOrdinal("ParentEntityID");
                        int ordMappingKind = dataReader.GetOrdinal("MappingKind");

                        while (dataReader.Read())
                        {
                            Guid id = dataReader.GetGuid(ordEntityID);

                            // Depth-first: the whole subtree under this child is loaded before its
                            // properties and keys. All three nested queries run while this reader
                            // is still open on the current row.
                            var relatedEntityIds = recurse_loadInboundRelationships(id);
                            var inboundProps = loadInboundProps_Impl(id);
                            var relatedKeyProps = loadInboundRelationKeys_Impl(id);
                            // The mapping kind comes from the row as an integer cast to the enum,
                            // not from the reader's own MappingKind, so each node keeps its stored
                            // kind.
                            MappingKind mappingKind = (MappingKind)dataReader.GetInt32(ordMappingKind);

                            string typeCondition = dataReader.IsDBNull(ordTypeCondition) ? null : dataReader.GetString(ordTypeCondition);

                            // Null parent and use type columns become null values; the entity type
                            // column is read without a null check and must hold a value.
                            Guid? parentEntityId = dataReader.IsDBNull(ordParentEntityID) ? (Guid?)null : dataReader.GetGuid(ordParentEntityID);
                            string entityUseType = dataReader.IsDBNull(ordEntityUseType) ? null : dataReader.GetString(ordEntityUseType);

                            var model = new MappedRelationshipModel(
                                id,
                                dataReader.GetString(ordEntityType),
                                entityUseType,
                                typeCondition,
                                parentEntityId,
                                mappingKind,
                                inboundProps,
                                relatedEntityIds,
                                relatedKeyProps);
                            resultList.Add(model);
                        }
                    }
                }
            }
            return resultList;
        }

        /// <summary>
        /// Loads the relationship keys stored for one mapped entity. It is shared by the inbound
        /// relationship tree and the reference entity tree, so both get the same key models for a
        /// given entity ID.
        /// </summary>
        private List<MappedRelationshipKeyModel> loadInboundRelationKeys_Impl(Guid mappedEntityID)
        {
            List<MappedRelationshipKeyModel> resultList = new List<MappedRelationshipKeyModel>();
            using (new DiagTiming(DiagLog, getDiagMessageInfo($"Loading relationship keys. MappedEntity: {mappedEntityID}")))
            {
                using (var cmd = new DataCommand(MappingsSqlProvider.GetLoadInboundRelationKeyByEntitySql(false, isOleDb: false)))
                {
                    if (_databaseCredentials != null)
                        cmd.Credentials = _databaseCredentials;

                    cmd.Parameters.AddWithValue("@entityId", mappedEntityID);

                    using (var dataReader = Data.GetDataReader(cmd))
                    {
                        int ordKey = dataReader.GetOrdinal("MappedRelationshipKeyID");
                        int ordKeyName = dataReader.GetOrdinal("KeyName");
                        int ordTargetAttr = dataReader.GetOrdinal("TargetAttribute");
                        int ordSourceAttr = dataReader.GetOrdinal("SourceAttribute");

                        while (dataReader.Read())
                        {
                            // The entity ID passed in is stored on every key rather than read back
                            // from the row. Key name, target attribute and source attribute must
                            // be non-null.
                            var model = new MappedRelationshipKeyModel(
                                mappedEntityID,
                                dataReader.GetGuid(ordKey),
                                dataReader.GetString(ordKeyName),
                                dataReader.GetString(ordTargetAttr),
                                dataReader.GetString(ordSourceAttr));
                            resultList.Add(model);
                        }
                    }
                }
            }
            return resultList;
        }

        /// <summary>
        /// Delegates to the recursive loader, using parentEntityId as the root of the reference
        /// tree.
        /// </summary>
        protected override IEnumerable<MappedReferenceEntityModel> RetrieveMappedReferenceEntities(string seriesId, Guid parentEntityId)
        {
            return recurse_LoadReferenceEntities(seriesId, parentEntityId);
        }
        /// <summary>
        /// Loads the outbound reference entities under one parent for this publish set and
        /// integration. For each entity it also loads its outbound attributes for the series, its
        /// own child reference entities and its relationship keys.
        /// </summary>
        private List<MappedReferenceEntityModel> recurse_LoadReferenceEntities(string seriesId, Guid parentEntityId)
        {
            List<MappedReferenceEntityModel> resultList = new List<MappedReferenceEntityModel>();
            using (new DiagTiming(DiagLog, getDiagMessageInfo($"Loading reference entity mappings." + parentEntityId + $" MappedEntity: {parentEntityId}")))
            {
                // The use type filter comes from this reader's EntityUseType, so every level of
                // the recursion applies the same filter rather than one taken from the parent row.
                bool filterByUseType = !string.IsNullOrWhiteSpace(this.EntityUseType);

                // Outbound direction. No @entityType is bound, so children are not limited to the
                // reader's entity type.
                using (var cmd = new DataCommand(MappingsSqlProvider.GetLoadReferenceEntityByTypeAndIntegrationSql(true, MappingDirection.Outbound, filterByUseType)))
                {
                    if (_databaseCredentials != null)
                        cmd.Credentials = _databaseCredentials;
                    cmd.Parameters.AddWithValue("@publishSetId", PublishSetId.PublishSetId);
                    cmd.Parameters.AddWithValue("@integrationType", this._integrationType);

                    if (filterByUseType)
                        cmd.Parameters.AddWithValue("@entityUseType", EntityUseType);
                    // The parent ID is the link that drives the recursion: each row's ID becomes
                    // the parent for the next level down.
                    cmd.Parameters.AddWithValue("@parentEntityId", parentEntityId);

                    using (var dataReader = Data.GetDataReader(cmd))
                    {
                        int ordEntityId = dataReader.GetOrdinal("MappedEntityID");
                        int ordIntegrationType = dataReader.GetOrdinal("IntegrationType");
                        int ordEntityType = dataReader.GetOrdinal("EntityType");
                        int ordEntityUseType = dataReader.GetOrdinal("EntityUseType");
                        int ordIdAttr = dataReader.GetOrdinal("IdAttr");
                        int ordMappingKind = dataReader.GetOrdinal("MappingKind");

                        while (dataReader.Read())
                        {
                            Guid mappedEntityID = dataReader.GetGuid(ordEntityId);
                            string integrationType = dataReader.GetString(ordIntegrationType);
                            string entityType = dataReader.IsDBNull(ordEntityType) ? null : dataReader.GetString(ordEntityType);
                            string entityUseType = dataReader.IsDBNull(ordEntityUseType) ? null : dataReader.GetString(ordEntityUseType);
                            string idAttr = dataReader.IsDBNull(ordIdAttr) ? null : dataReader.GetString(ordIdAttr);
                            MappingKind mappingKind = (MappingKind)dataReader.GetInt32(ordMappingKind);

                            // seriesId is passed unchanged through every level, so attributes at
                            // every depth are filtered by the same series, or not filtered at all
                            // when it is blank.
                            var mappedAttrs = getAttributes(mappedEntityID, seriesId);
                            // Depth-first recursion as in the inbound tree. It stops when a parent
                            // has no rows, so the reference links in the data must not loop.
                            var childRefEntities = recurse_LoadReferenceEntities(seriesId, mappedEntityID);
                            var entityRelationshipKeys = loadInboundRelationKeys_Impl(mappedEntityID);

                            var model = new MappedReferenceEntityModel(
                                mappedEntityID,
                                integrationType,
                                entityType,
                                entityUseType,
                                idAttr,
                                mappingKind,
                                mappedAttrs,
                                childRefEntities,
                                entityRelationshipKeys);

                            resultList.Add(model);
                        }
                    }
                }
            }
            // The count covers only this level's entities, not their descendants; the closure runs
            // only when diagnostics level 3 is active.
            DiagLog.WriteIf(3, () => $"Loaded {resultList.Count} reference entities.");

            return resultList;
        }

        /// <summary>
        /// Loads the outbound entity mapping that matches this reader's publish set, integration,
        /// entity type, mapping kind and optional use type. It returns null when no row matches.
        /// </summary>
        protected override MappedEntityModel RetrieveMappedEntity(string seriesId)
        {
            int count = 0;
            // Stays null until the first row is read, which is what the null return signals when
            // no rows match.
            MappedEntityModel result = null;
            using (new DiagTiming(this.DiagLog, getDiagMessageInfo("Loading entity mappings.")))
            {
                bool filterByUseType = !string.IsNullOrWhiteSpace(this.EntityUseType);

                // The outbound entity query gets @publishSetId and the reader's MappingKind,
                // unlike the inbound ID query, which sends a fixed Header kind.
                using (var cmd = new DataCommand(MappingsSqlProvider.GetLoadEntityByTypeAndIntegrationSql(true, MappingDirection.Outbound, filterByUseType)))
                {
                    if (this._databaseCredentials != null)
                        cmd.Credentials = this._databaseCredentials;
                    cmd.Parameters.AddWithValue("@publishSetId", this.PublishSetId.PublishSetId);
                    cmd.Parameters.AddWithValue("@integrationType", this._integrationType);
                    cmd.Parameters.AddWithValue("@entityType", this.EntityType);
                    // The model below also takes this.MappingKind rather than a column value,
                    // since mapping kind is a filter of the query.
                    cmd.Parameters.AddWithValue("@mappingKind", this.MappingKind);
                    if (filterByUseType)
                        cmd.Parameters.AddWithValue("@entityUseType", this.EntityUseType);

                    using (var dataReader = Data.GetDataReader(cmd))
                    {
                        int ordMappedEntityId = dataReader.GetOrdinal("MappedEntityID");
                        int ordEntityType = dataReader.GetOrdinal("EntityType");
                        int ordEntityUseType = dataReader.GetOrdinal("EntityUseType");
                        int ordIdAttr = dataReader.GetOrdinal("IdAttr");

                        while (dataReader.Read())
                        {
                            Guid mappedEntityID = dataReader.GetGuid(ordMappedEntityId);
                            string entityType = (dataReader.IsDBNull(ordEntityType) ? null : dataReader.GetString(ordEntityType));
                            string entityUseType = (dataReader.IsDBNull(ordEntityUseType) ? null : dataReader.GetString(ordEntityUseType));
                            string idAttr = dataReader.IsDBNull(ordIdAttr) ? null : dataReader.GetString(ordIdAttr);

                            var mappedAttrs = getAttributes(mappedEntityID, seriesId);
                            // The first row sets the identity of the result: its ID, entity type,
                            // use type and ID attribute. Every later row adds only its attributes,
                            // so the other fields of those rows are dropped. For example, row A
                            // with 3 attributes and row B with 2 give a result with A's ID, 5
                            // mappings and a count of 2.
                            if (result == null)
                            {
                                result = new MappedEntityModel(
                                    mappedEntityID,
                                    this._integrationType,
                                    entityType,
                                    entityUseType,
                                    idAttr,
                                    MappingKind,
                                    mappedAttrs);
                            }
                            else
                            {
                                // Attributes are appended one at a time through the Mappings
                                // collection, in row order and after the first row's attributes.
                                if (mappedAttrs != null && mappedAttrs.Count > 0)
                                {
                                    foreach (var mappedAttr in mappedAttrs)
                                        result.Mappings.Add(mappedAttr);
                                }
                            }
                            count++;
                            // Called after every row, so both the initial construction and any
                            // appended mappings leave the model in a clean state for its later
                            // users.
                            result.ResetDirtyState();
                        }
                        // count is the number of entity rows merged, not the number of mappings.
                        DiagLog.WriteIf(3, () => $"Loaded mapped {count} entities for series {seriesId}: {result.ObjectInfo(o => o.ToDebugString())}");
                    }
                }
            }

            // A caller gets null when nothing matches, or a single model that merges the
            // attributes of every matching entity row.
            return result;
        }

        /// <summary>
        /// Loads the outbound property mappings of one entity for this publish set and the current
        /// environment. A series filter is applied only when seriesIdFilter is not blank. It is
        /// used both for the main entity and for each reference entity.
        /// </summary>
        private List<MappedOutboundPropModel> getAttributes(Guid entityId, string seriesIdFilter)
        {
            var resultList = new List<MappedOutboundPropModel>();

            // A null, empty or whitespace series ID means no series filter at all, and the
            // @seriesId parameter is then left out to match the SQL.
            bool seriesFilter = !string.IsNullOrWhiteSpace(seriesIdFilter);

            using (new DiagTiming(DiagLog, getDiagMessageInfo($"Loading reference entity mappings." + $" MappedEntity: {entityId}")))
            {
                using (var cmd = new DataCommand(MappingsSqlProvider.GetLoadOutboundPropSql(true, seriesFilter, includeEnvFilter: true)))
                {
                    if (_databaseCredentials != null)
                        cmd.Credentials = _databaseCredentials;
                    cmd.Parameters.AddWithValue("@publishSetId", PublishSetId.PublishSetId);
                    cmd.Parameters.AddWithValue("@entityId", entityId);
                    if (seriesFilter)
                        cmd.Parameters.AddWithValue("@seriesId", seriesIdFilter);
                    // As with inbound properties, a missing site setting sends DBNull instead of
                    // leaving @environment unbound.
                    cmd.Parameters.AddWithValue("@environment",
                        Renlerio.Common.Configuration.Settings.ExpSettings.Site?.EnvironmentName ?? (object)DBNull.Value);

                    using (var dataReader = Data.GetDataReader(cmd))
                    {
                        int ordMappedPropID = dataReader.GetOrdinal("MappedOutboundPropID");
                        int ordTargetAttributeName = dataReader.GetOrdinal("TargetAttributeName");
                        int ordSourcePropID = dataReader.GetOrdinal("SourcePropID");
                        int ordDataType = dataReader.GetOrdinal("TargetDataType");
                        int ordSeriesID = dataReader.GetOrdinal("SeriesID");
                        int ordEnvironment = dataReader.GetOrdinal("Environments");
                        int ordMaxLength = dataReader.GetOrdinal("MaxLength");
                        int ordDefaultValue = dataReader.GetOrdinal("DefaultValue");
                        int ordMissingBehavior = dataReader.GetOrdinal("MissingBehavior");
                        int ordConfigAggregate = dataReader.GetOrdinal("ConfigAggregate");
                        int ordLineAggregate = dataReader.GetOrdinal("LineAggregate");
                        int ordRefEntityName = dataReader.GetOrdinal("RefEntityName");
                        int ordRefEntitySetName = dataReader.GetOrdinal("RefEntitySetName");
                        int ordIsEnabled = dataReader.GetOrdinal("IsEnabled");
                        int ordHostHeaderName = dataReader.GetOrdinal("HostHeaderName");
                        // Only the property ID, target attribute name, source property ID and
                        // enabled flag are read without null checks, so those columns must be
                        // non-null.
                        while (dataReader.Read())
                        {
                            Guid mappedPropID = dataReader.GetGuid(ordMappedPropID);
                            string targetAttributeName = dataReader.GetString(ordTargetAttributeName);
                            string sourcePropID = dataReader.GetString((ordSourcePropID));
                            // A null data type is passed on as null into ToEnumValue, with
                            // MappedDataType.String as the fallback value.
                            var targetDataType = (dataReader.IsDBNull(ordDataType) ? null : dataReader.GetString(ordDataType)).ToEnumValue(MappedDataType.String, ignoreCase: true);
                            string seriesID = dataReader.IsDBNull(ordSeriesID) ? null : dataReader.GetString(ordSeriesID);
                            string environment = dataReader.IsDBNull(ordEnvironment) ? null : dataReader.GetString(ordEnvironment);
                            // A null MaxLength becomes 0.
                            int maxLength = dataReader.IsDBNull(ordMaxLength) ? default(int) : dataReader.GetInt32(ordMaxLength);
                            string defaultValue = dataReader.IsDBNull(ordDefaultValue) ? null : dataReader.GetString(ordDefaultValue);
                            // A null in any of the three enum columns is cast from 0, so the value
                            // of those enums that equals 0 stands for "not set".
                            var missingBehavior = (MissingBehavior)(dataReader.IsDBNull(ordMissingBehavior) ? 0 : dataReader.GetInt32(ordMissingBehavior));
                            var configAggregate = (AggregateFunction)(dataReader.IsDBNull(ordConfigAggregate) ? 0 : dataReader.GetInt32(ordConfigAggregate));
                            var lineAggregate = (AggregateFunction)(dataReader.IsDBNull(ordLineAggregate) ? 0 : dataReader.GetInt32(ordLineAggregate));
                            string refEntityName = dataReader.IsDBNull(ordRefEntityName) ? null : dataReader.GetString(ordRefEntityName);
                            string refEntitySetName = dataReader.IsDBNull(ordRefEntitySetName) ? null : dataReader.GetString(ordRefEntitySetName);
                            bool isEnabled = dataReader.GetBoolean(ordIsEnabled);
                            string hostHeaderName = dataReader.IsDBNull(ordHostHeaderName) ? null : dataReader.GetString(ordHostHeaderName);

                            var mappedOutboundProp = new MappedOutboundPropModel(
                                entityId,
                                mappedPropID,
                                targetAttributeName,
                                sourcePropID,
                                targetDataType,
                                seriesID,
                                environment,
                                maxLength,
                                defaultValue,
                                missingBehavior,
                                configAggregate,
                                lineAggregate,
                                refEntityName,
                                refEntitySetName,
                                isEnabled,
                                hostHeaderName);

                            resultList.Add(mappedOutboundProp);
                        }
                    }
                }
            }

            DiagLog.WriteIf(3, () => $"Loaded {resultList.Count} mappings.");
            return resultList;
        }
        /// <summary>
        /// Static query that needs no reader instance. It lists the integration type, entity type,
        /// use type and mapping kind of each mapping stored for an integration in the series'
        /// publish set, so a caller can find which readers to build.
        /// </summary>
        public static List<EntityMappingsInfo> GetEntityMappingsInfoForIntegration(string integrationId, SeriesIdentifier seriesIdent, DiagLog diagLog, Renlerio.Core.Mpc.DataAccess.DatabaseCredentials databaseCredentials = null)
        {
            var resultList = new List<EntityMappingsInfo>();
            using (new DiagTiming(diagLog, $"Getting EntityMappingsInfos for IntegrationType: {integrationId} and Series: {seriesIdent}"))
            {
                using (var cmd = new DataCommand(MappingsSqlProvider.GetEntityMappingsInfosSql(isAccessDb: false, isOleDb: false)))
                {
                    if (databaseCredentials != null)
                        cmd.Credentials = databaseCredentials;
                    // Only the publish set of the series identifier is bound; the series itself
                    // does not filter this query.
                    cmd.Parameters.AddWithValue("@publishSetId", seriesIdent.PublishSetId);
                    cmd.Parameters.AddWithValue("@integrationType", integrationId);

                    using (var dataReader = Data.GetDataReader(cmd))
                    {
                        int ordIntegrationType = dataReader.GetOrdinal("IntegrationType");
                        int ordEntityType = dataReader.GetOrdinal("EntityType");
                        int ordEntityUseType = dataReader.GetOrdinal("EntityUseType");
                        int ordMappingKind = dataReader.GetOrdinal("MappingKind");
                        while (dataReader.Read())
                        {
                            string entityType = dataReader.IsDBNull(ordEntityType) ? null : dataReader.GetString(ordEntityType);
                            string entityUseType = dataReader.IsDBNull(ordEntityUseType) ? null : dataReader.GetString(ordEntityUseType);
                            // A null mapping kind becomes enum value 0, while IntegrationType is
                            // read without a null check and must be non-null.
                            MappingKind mappingKind = (MappingKind)(dataReader.IsDBNull(ordMappingKind) ? default(int) : dataReader.GetInt32(ordMappingKind));
                            var info = new EntityMappingsInfo
                            {
                                IntegrationType = dataReader.GetString(ordIntegrationType),
                                EntityType = entityType,
                                EntityUseType = entityUseType,
                                MappingKind = mappingKind
                            };
                            resultList.Add(info);
                        }
                    }
                }
            }
            return resultList;
        }

        /// <summary>
        /// Formats an outbound property as aligned "Name: value" lines, with linePrefix placed at
        /// the start of each line for indenting nested output.
        /// </summary>
        private static string getDebugString(MappedOutboundPropModel outboundProp, string linePrefix = "")
        {
            // Each field starts with CRLF and then the prefix, so the text begins with a line
            // break; with prefix "  " the first line is "\r\n  MappedOutboundPropID: …".
            // Placeholder {0} is reused for every line, while {1} to {14} follow the argument
            // order below.
            return string.Format(
                "\r\n{0}MappedOutboundPropID: {1}" +
                "\r\n{0}TargetAttributeName:  {2}" +
                "\r\n{0}SourcePropID:         {3}" +
                "\r\n{0}IsEnabled:            {4}" +
                "\r\n{0}TargetDataType:       {5}" +
                "\r\n{0}SeriesID:             {6}" +
                "\r\n{0}Env:                  {7}" +
                "\r\n{0}MaxLength:            {8}" +
                "\r\n{0}DefaultValue:         {9}" +
                "\r\n{0}MissingBehavior:      {10}" +
                "\r\n{0}ConfigAggregate:      {11}" +
                "\r\n{0}LineAggregate:        {12}" +
                "\r\n{0}RefEntityName:        {13}" +
                "\r\n{0}HostHeaderName:       {14}" +
                "", linePrefix,
                outboundProp.MappedOutboundPropID.ObjectInfo(),
                outboundProp.TargetAttributeName.StringInfo(),
                outboundProp.SourcePropID.StringInfo(),
                outboundProp.IsEnabled.ObjectInfo(),
                outboundProp.TargetDataType.EnumInfo(),
                outboundProp.SeriesID.StringInfo(),
                outboundProp.Env.StringInfo(),
                outboundProp.MaxLength.NumberInfo(),
                outboundProp.DefaultValue.StringInfo(),
                outboundProp.MissingBehavior.EnumInfo(),
                outboundProp.ConfigAggregate.EnumInfo(),
                outboundProp.LineAggregate.EnumInfo(),
                outboundProp.RefEntityName.StringInfo(),
                outboundProp.HostHeaderName.StringInfo());
        }
    }
}
