/*
 * Reads integration mappings from the design center database into nested model objects and writes
 * edited models back, using OleDb commands whose SQL comes from MappingsSqlProvider. Public
 * methods get an MpcQuery from initDcDb and hand that same object down through private static
 * loaders, which call one another recursively: inbound relationships reload their nested sets
 * through loadInboundProps_Impl, and reference entities reload their own children. Saving walks a
 * MappingSetBase from the set down to its leaves. An item without an ID gets a new Guid before its
 * row is written, so its children can be stored under it, and an item flagged IsDeleted is deleted
 * children-first and then removed from the collection that owns it. On SQL Server each write is a
 * single upsert command, while on Access a lookup of the existing row decides between insert and
 * update, and writes other than environment registration raise MappingSaveException when no row is
 * affected.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Renlerio.Common.Utility;
using Renlerio.Core.DataSource.Generic;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.OleDb;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;
using Renlerio.MPC.Common.StateManagement;
using PropertyDataType = Renlerio.MPC.Common.Integration.PropertyMappings.Objects.PropertyDataType;

namespace Renlerio.MPC.Common.Integration.PropertyMappings
{
    /// <summary>
    /// Instances keep no state besides the saved connection, so one adapter can serve successive
    /// load and save calls, each on its own MpcQuery.
    /// </summary>
    public class EntityMappingToolsDataAdapter
    {
        /// <summary>
        /// Passed unchanged to MpcQuery.InitDcDb whenever a query context is needed; only
        /// SaveDesignCenterMappings checks it for null.
        /// </summary>
        private readonly SavedConnection _savedConnection;

        /// <summary>
        /// The connection is stored as given. The null check happens in SaveDesignCenterMappings,
        /// and read methods pass the value on to InitDcDb as it is.
        /// </summary>
        public EntityMappingToolsDataAdapter(SavedConnection savedConnection)
        {
            _savedConnection = savedConnection;
        }

        /// <summary>
        /// Looks up an inbound property mapping by PropID through getInboundPropByPropId_Impl,
        /// which returns null when no row matches; the reader has been fully consumed before the
        /// using block disposes db.
        /// </summary>
        public MappedInboundProp GetInboundPropByPropId(string propId)
        {
            using (MpcQuery db = initDcDb())
            {
                return getInboundPropByPropId_Impl(db, propId);
            }
        }

        /// <summary>
        /// Static, so it depends only on the db passed in; the rows are read inside the GetData
        /// callback, which assigns the captured result local.
        /// </summary>
        private static MappedInboundProp getInboundPropByPropId_Impl(MpcQuery db, string propId)
        {
            MappedInboundProp result = null;

            // The SQL variant follows db.IsAccessDb, and the two values are added as pubSetId then
            // propId because the command binds them by position, not by name.
            using (OleDbCommand cmd = db.CreateCommand(MappingsSqlProvider.GetSelectInboundPropSql(db.IsAccessDb)))
            {
                // The publish-set parameter is always 0 throughout this class.
                cmd.Parameters.ExpAddWithValue("pubSetId", 0);
                cmd.Parameters.ExpAddWithValue("propId", propId);

                db.GetData(cmd, (IDataReader dr) =>
                {
                    // Column ordinals are resolved once per result set, before the first Read, so
                    // a renamed or missing column fails here rather than midway through the rows.
                    int idxMappedInboundPropId = dr.GetOrdinal("MappedInboundPropID");
                    int idxPropId = dr.GetOrdinal("PropID");
                    int idxDataType = dr.GetOrdinal("DataType");
                    int idxAttributeName = dr.GetOrdinal("AttributeName");
                    int idxFormat = dr.GetOrdinal("Format");
                    int idxDefaultValue = dr.GetOrdinal("DefaultValue");
                    int idxEnvironments = dr.GetOrdinal("Environments");
                    int idxNullability = dr.GetOrdinal("Nullability");
                    int idxIsEnabled = dr.GetOrdinal("IsEnabled");

                    // Every row overwrites result, so if several rows match, the last one wins.
                    // With no rows the method returns null.
                    while (dr.Read())
                    {
                        // Nullable text columns become null, a null Nullability becomes 0 before
                        // the cast to PropertyNullability, and the DataType text is converted by
                        // ToEnumValue with PropertyDataType.Text as its first argument. The ID,
                        // PropID, AttributeName and IsEnabled are read without null checks.
                        result = new MappedInboundProp(
                            dr.GetGuid(idxMappedInboundPropId),
                            dr.GetString(idxPropId),
                            dr.GetString(idxDataType).ToEnumValue(PropertyDataType.Text, true),
                            dr.GetString(idxAttributeName),
                            dr.IsDBNull(idxFormat) ? null : dr.GetString(idxFormat),
                            dr.IsDBNull(idxDefaultValue) ? null : dr.GetString(idxDefaultValue),
                            dr.IsDBNull(idxEnvironments) ? null : dr.GetString(idxEnvironments),
                            (PropertyNullability) (dr.IsDBNull(idxNullability) ? 0 : dr.GetInt32(idxNullability)),
                            dr.GetBoolean(idxIsEnabled)
                        );
                    }
                });
            }

            return result;
        }

        /// <summary>
        /// The count is copied into retvalue so the using block can dispose db before the method
        /// returns.
        /// </summary>
        public int GetTotalMappedEntityCount()
        {
            int retvalue;
            using (MpcQuery db = initDcDb())
            {
                retvalue = getTotalMappedEntityCount_Impl(db);
            }

            return retvalue;
        }

        /// <summary>
        /// The inner select has no WHERE clause and the command binds no parameters, so the count
        /// is taken over CT_MappedEntity without a publish-set filter.
        /// </summary>
        private int getTotalMappedEntityCount_Impl(MpcQuery db)
        {
            string sql = MappingsSqlProvider.GetCountSql("SELECT MappedEntityID FROM CT_MappedEntity");

            using (OleDbCommand cmd = db.CreateCommand(sql))
            {
                // The scalar is cast straight to int, so the count SQL must return an Int32.
                int count = (int) cmd.ExecuteScalarWithRetry();
                return count;
            }
        }

        /// <summary>
        /// Returns the inbound header set for the integration and entity type, with its properties
        /// and nested relationships, or null when no header row matches. No use type is passed, so
        /// the loader picks the SQL without a use-type filter.
        /// </summary>
        public MappingInboundSet LoadDesignCenterInboundMappings(string integrationType, string entityType)
        {
            // A blank entity type is rejected before any connection is opened.
            if (string.IsNullOrWhiteSpace(entityType)) throw new ArgumentException("Unable to load mappings without entity type.", "entityType");
            MappingInboundSet retvalue;
            using (MpcQuery db = initDcDb())
            {
                retvalue = loadDesignCenterInboundMappings_Impl(db, integrationType, entityType);
            }
            return retvalue;
        }

        /// <summary>
        /// Outbound counterpart of LoadDesignCenterInboundMappings; mappingKind selects which kind
        /// of entity row is loaded, and null comes back when none matches.
        /// </summary>
        public MappingOutboundSet LoadDesignCenterOutboundMappings(string integrationType, string entityType, MappingKind mappingKind)
        {
            // Whitespace-only entity types fail this guard too, before a connection is opened.
            if (string.IsNullOrWhiteSpace(entityType)) throw new ArgumentException("Unable to load mappings without entity type.", "entityType");
            MappingOutboundSet retvalue;
            using (MpcQuery db = initDcDb())
            {
                retvalue = loadDesignCenterOutboundMappings_Impl(db, integrationType, entityType, mappingKind);
            }
            return retvalue;
        }

        /// <summary>
        /// Returns the outbound entities found by ID, each with its outbound property mappings; the
        /// list is filled before db is disposed.
        /// </summary>
        public IEnumerable<MappedEntityModel> LoadEntities(Guid entityId)
        {
            using (MpcQuery db = initDcDb())
            {
                return loadMappedEntities_Impl(db, entityId);
            }
        }

        /// <summary>
        /// Returns the reference entities whose parent is entityId, each with its nested reference
        /// entities, outbound mappings and relationship keys, all read before db is disposed.
        /// </summary>
        public IEnumerable<MappedReferenceEntityModel> LoadReferenceEntities(Guid entityId)
        {
            using (MpcQuery db = initDcDb())
            {
                return loadReferenceEntities_Impl(db, entityId);
            }
        }

        /// <summary>
        /// Returns the outbound property mappings stored under entityId; each model gets entityId
        /// as its owner because the loader does not read that value from the row.
        /// </summary>
        public IEnumerable<MappedOutboundPropModel> LoadEntityMappings(Guid entityId)
        {
            using (MpcQuery db = initDcDb())
            {
                return loadMappedAttributes_Impl(db, entityId);
            }
        }

        /// <summary>
        /// Reads every inbound header row, then loads the full set for each one with the same db
        /// while the header reader is still open. Each set is keyed by the header's integration
        /// type, entity type and use type.
        /// </summary>
        public IEnumerable<MappingInboundSet> LoadAllDesignCenterInboundMappings()
        {
            var resultList = new List<MappingInboundSet>();

            using (MpcQuery db = initDcDb())
            {
                using (OleDbCommand cmd = db.CreateCommand(
                    MappingsSqlProvider.GetLoadAllMappingHeaderTypeSql(MappingDirection.Inbound, db.IsAccessDb, true)))
                {
                    // Only the publish-set value is bound, so this header query takes a single
                    // placeholder.
                    cmd.Parameters.ExpAddWithValue("pubSetId", 0);

                    db.GetData(cmd, (IDataReader dr) =>
                    {
                        int idxIntegrationType = dr.GetOrdinal("IntegrationType");
                        int idxEntityType = dr.GetOrdinal("EntityType");
                        int idxEntityUseType = dr.GetOrdinal("EntityUseType");
                        while (dr.Read())
                        {
                            // The use type is read through the indexer so that DBNull can be
                            // tested before the cast to string.
                            object euType = dr[idxEntityUseType];
                            // A null use type makes the loader use the SQL variant without a
                            // use-type filter.
                            string eut = euType == DBNull.Value ? null : (string) euType;

                            // Inbound sets are requested as headers only:
                            // loadDesignCenterInboundMappings_Impl fixes the mapping kind to
                            // MappingKind.Header.
                            MappingInboundSet insetModel = loadDesignCenterInboundMappings_Impl(db,
                                dr.GetString(idxIntegrationType), dr.GetString(idxEntityType), eut);
                            // Headers that yield no set are skipped.
                            if (insetModel != null) resultList.Add(insetModel);
                        }
                    });
                }
            }

            // Sets come back in header-row order, and headers whose load returned null are absent
            // from the list; no headers gives an empty list.
            return resultList;
        }

        /// <summary>
        /// Same walk as LoadAllDesignCenterInboundMappings over the outbound headers, except that
        /// each header row also supplies the MappingKind used to load its set.
        /// </summary>
        public IEnumerable<MappingOutboundSet> LoadAllDesignCenterOutboundMappings()
        {
            var resultList = new List<MappingOutboundSet>();

            using (MpcQuery db = initDcDb())
            {
                using (OleDbCommand cmd = db.CreateCommand(
                    MappingsSqlProvider.GetLoadAllMappingHeaderTypeSql(MappingDirection.Outbound, db.IsAccessDb, true)))
                {
                    cmd.Parameters.ExpAddWithValue("pubSetId", 0);

                    db.GetData(cmd, (IDataReader dr) =>
                    {
                        int idxIntegrationType = dr.GetOrdinal("IntegrationType");
                        int idxEntityType = dr.GetOrdinal("EntityType");
                        int idxEntityUseType = dr.GetOrdinal("EntityUseType");
                        int idxMappingKind = dr.GetOrdinal("MappingKind");
                        while (dr.Read())
                        {
                            object euType = dr[idxEntityUseType];
                            string eut = euType == DBNull.Value ? null : (string) euType;

                            // The raw value is unboxed directly into MappingKind, so the column's
                            // stored type has to match the enum's underlying type or the cast
                            // throws InvalidCastException.
                            object mapKind = dr[idxMappingKind];
                            // A null MappingKind defaults to Header.
                            MappingKind mkind = mapKind == DBNull.Value ? MappingKind.Header : (MappingKind) mapKind;
                            // Each header yields one outbound set built from its integration type,
                            // entity type, kind and use type.
                            MappingOutboundSet outsetModel = loadDesignCenterOutboundMappings_Impl(db,
                                dr.GetString(idxIntegrationType), dr.GetString(idxEntityType), mkind, eut);
                            if (outsetModel != null) resultList.Add(outsetModel);
                        }
                    });
                }
            }

            return resultList;
        }

        /// <summary>
        /// Combines the integration types known to IntegrationType with every type referenced by
        /// outbound or inbound header rows, returning each distinct value once.
        /// </summary>
        public IEnumerable<string> LoadIntegrationTypes()
        {
            // The HashSet drops integration types that come from both the known list and the
            // database.
            var resultList = new HashSet<string>();

            // Get the integration types from the IntegrationType class first
            foreach (var integration in IntegrationType.EnumAllIntegrations().OrderBy(itm => itm.DisplayOrder))
            {
                // Ids are added in DisplayOrder order; a later Add with an Id already present
                // returns false and leaves the set unchanged.
                resultList.Add(integration.Id);
            }

            string sql;

            // loads the integrationtype from ct_mappedentity
            using (MpcQuery db = initDcDb())
            {
                // The header query is wrapped as a derived table so that only the distinct
                // integration types are selected from it.
                sql = "SELECT DISTINCT [IntegrationType] FROM ( " + MappingsSqlProvider.GetLoadAllMappingHeaderTypeSql(MappingDirection.Outbound, db.IsAccessDb, true) + " ) AS [t1] ORDER BY [IntegrationType]";
                // The outbound variant runs first; the inbound variant below runs on the same db.
                using (OleDbCommand cmd = db.CreateCommand(sql))
                {
                    // The derived table still contains the header query's publish-set placeholder,
                    // so it must be bound here.
                    cmd.Parameters.ExpAddWithValue("pubSetId", 0);

                    db.GetData(cmd, (IDataReader dr) =>
                    {
                        int idxIntegrationType = dr.GetOrdinal("IntegrationType");
                        while (dr.Read())
                        {
                            resultList.Add(dr.GetString(idxIntegrationType));
                        }
                    });
                }

                // Same query over the inbound headers; sql is reassigned after the first command
                // has been disposed.
                sql = "SELECT DISTINCT [IntegrationType] FROM ( " + MappingsSqlProvider.GetLoadAllMappingHeaderTypeSql(MappingDirection.Inbound, db.IsAccessDb, true) + " ) AS [t1] ORDER BY [IntegrationType]";
                using (OleDbCommand cmd = db.CreateCommand(sql))
                {
                    cmd.Parameters.ExpAddWithValue("pubSetId", 0);

                    db.GetData(cmd, (IDataReader dr) =>
                    {
                        int idxIntegrationType = dr.GetOrdinal("IntegrationType");
                        while (dr.Read())
                        {
                            resultList.Add(dr.GetString(idxIntegrationType));
                        }
                    });
                }
            }

            return resultList;
        }

        /// <summary>
        /// Returns distinct entity types from CT_MappedEntity, optionally restricted to one
        /// integration type; duplicates are removed by DISTINCT and again by the HashSet.
        /// </summary>
        public IEnumerable<string> LoadDistinctEntityTypes(string integrationType = null)
        {
            var resultList = new HashSet<string>();

            using (MpcQuery db = initDcDb())
            {
                // An empty or whitespace integration type means no filter is applied, and all
                // entity types are returned.
                bool hasIntegration = !string.IsNullOrWhiteSpace(integrationType);
                string sql = "SELECT DISTINCT [EntityType] FROM CT_MappedEntity";
                if (hasIntegration)
                {
                    // The filter uses a positional ? placeholder rather than a named parameter.
                    sql += " WHERE [IntegrationType] = ?";
                }

                using (OleDbCommand cmd = db.CreateCommand(sql))
                {
                    // The parameter is added only together with the WHERE clause, keeping the
                    // placeholder count and the parameter count equal.
                    if (hasIntegration) cmd.Parameters.ExpAddWithValue("integrationType", integrationType);
                    db.GetData(cmd, (IDataReader dr) =>
                    {
                        int idxEntityType = dr.GetOrdinal("EntityType");
                        while (dr.Read())
                        {
                            resultList.Add(dr.GetString(idxEntityType));
                        }
                    });
                }
            }

            return resultList;
        }

        /// <summary>
        /// Returns every SeriesID in CT_Series, sorted by SeqNo or by SeriesID depending on
        /// orderBySeqNo.
        /// </summary>
        public IEnumerable<string> LoadSeriesIDs(bool orderBySeqNo = false)
        {
            var resultList = new HashSet<string>();

            using (MpcQuery db = initDcDb())
            {
                // The caller chooses the sort column. The result is a HashSet, so duplicate IDs
                // are collapsed.
                string sql =
                    "SELECT [SeriesID] FROM [CT_Series] ORDER BY " + (orderBySeqNo ? "[SeqNo]" : "[SeriesID]");
                using (OleDbCommand cmd = db.CreateCommand(sql))
                {
                    db.GetData(cmd, (IDataReader dr) =>
                    {
                        while (dr.Read())
                        {
                            // Column 0 is SeriesID, the only column selected.
                            resultList.Add(dr.GetString(0));
                        }
                    });
                }
            }

            return resultList;
        }

        /// <summary>
        /// Returns the SeriesID and SeqNo columns of CT_Series as a DataSet whose table is named
        /// CT_Series. No ORDER BY is applied, and the DataSet is filled inside the using block,
        /// then returned after db has been disposed.
        /// </summary>
        public DataSet LoadSeriesFilter()
        {
            DataSet ds;
            using (MpcQuery db = initDcDb())
            {
                string sql = "SELECT [SeriesID], [SeqNo] FROM [CT_Series]";
                using (OleDbCommand cmd = db.CreateCommand(sql))
                {
                    ds = db.GetDataSet(cmd, "CT_Series");
                }
            }

            return ds;
        }

        /// <summary>
        /// Returns the TypeData value stored in CT_Property for propId, or null when no property
        /// row exists.
        /// </summary>
        public string GetOutboundPropertyDataType(string propId)
        {
            string result = null;

            using (MpcQuery db = initDcDb())
            {
                string sql = "SELECT TypeData FROM CT_Property WHERE PropID = ?";
                using (OleDbCommand cmd = db.CreateCommand(sql))
                {
                    // A null propId is sent as DBNull.
                    cmd.Parameters.ExpAddWithValue("propId", (object) propId ?? DBNull.Value);
                    db.GetData(cmd, (IDataReader dr) =>
                    {
                        // Only the first row is read. The method returns null when no row exists.
                        if (dr.Read())
                        {
                            result = dr.GetString(0);
                        }
                    });
                }
            }

            return result;
        }

        #region Private methods

        /// <summary>
        /// Finds the first inbound header matching the integration type, entity type and optional
        /// use type, then builds its whole set through loadInboundProps_Impl; returns null when
        /// nothing matches.
        /// </summary>
        private static MappingInboundSet loadDesignCenterInboundMappings_Impl(MpcQuery db, string integrationType, string entityType, string entityUseType = null)
        {
            MappingInboundSet result = null;
            bool isAccessDb = db.IsAccessDb;
            // A local constant, so the design-center variant of the SQL is requested on every
            // call.
            bool isDesignCenter = true;
            
            // The use-type flag passed to the SQL builder must match whether the entityUseType
            // parameter is added below. Otherwise the positional parameters will not line up with
            // the placeholders.
            string sql = MappingsSqlProvider.GetLoadEntityByTypeAndIntegrationSql(true, MappingDirection.Inbound, entityUseType != null, isDesignCenter, isAccessDb);

            using (OleDbCommand cmd = db.CreateCommand(sql))
            {
                cmd.Parameters.ExpAddWithValue("pubSetId", 0);
                cmd.Parameters.ExpAddWithValue("integrationType", integrationType);
                cmd.Parameters.ExpAddWithValue("entityType", entityType);
                // For inbound headers the enum value MappingKind.Header itself goes to
                // ExpAddWithValue, while the outbound loader converts the kind to int first.
                cmd.Parameters.ExpAddWithValue("mappingKind", MappingKind.Header);
                if (entityUseType != null) cmd.Parameters.ExpAddWithValue("entityUseType", entityUseType);

                db.GetData(cmd, (IDataReader dr) =>
                {
                    // Only the first matching header is used, and its properties and relationships
                    // are loaded from its ID.
                    if (dr.Read())
                    {
                        // The ordinal is resolved only after a row has been read, so an empty
                        // result never touches the column.
                        int idxMappedEntityId = dr.GetOrdinal("MappedEntityID");
                        Guid mappedEntityId = dr.GetGuid(idxMappedEntityId);

                        // The nested loads run on the same db while this reader is still open.
                        result = loadInboundProps_Impl(db, mappedEntityId, integrationType, entityType, entityUseType);
                    }
                });
            }

            return result;
        }

        /// <summary>
        /// Outbound counterpart of loadDesignCenterInboundMappings_Impl: the first matching
        /// header's ID drives loadOutbound_Impl, and null comes back when no header matches.
        /// </summary>
        private static MappingOutboundSet loadDesignCenterOutboundMappings_Impl(MpcQuery db, string integrationType, string entityType, MappingKind mappingKind, string entityUseType = null)
        {
            MappingOutboundSet result = null;
            // Design-center SQL is always requested here; the use-type filter is included only
            // when entityUseType is non-null.
            string sql = MappingsSqlProvider.GetLoadEntityByTypeAndIntegrationSql(true, MappingDirection.Outbound, entityUseType != null, true, db.IsAccessDb);

            using (OleDbCommand cmd = db.CreateCommand(sql))
            {
                cmd.Parameters.ExpAddWithValue("pubSetId", 0);
                cmd.Parameters.ExpAddWithValue("integrationType", integrationType);
                cmd.Parameters.ExpAddWithValue("entityType", entityType);
                // For outbound mappings the kind is sent as an int.
                cmd.Parameters.ExpAddWithValue("mappingKind", (int)mappingKind);
                if (entityUseType != null) cmd.Parameters.ExpAddWithValue("entityUseType", entityUseType);

                db.GetData(cmd, (IDataReader dr) =>
                {
                    if (dr.Read())
                    {
                        int idxMappedEntityId = dr.GetOrdinal("MappedEntityID");
                        Guid mappedEntityId = dr.GetGuid(idxMappedEntityId);

                        // The caller's integration type, entity type, use type and kind are passed
                        // on, not values read from this row.
                        result = loadOutbound_Impl(db, mappedEntityId, integrationType, entityType, entityUseType, mappingKind);
                    }
                });
            }

            return result;
        }

        /// <summary>
        /// Builds an outbound set from two independent queries: the entity rows found by
        /// mappedEntityId and the reference entities whose parent is mappedEntityId.
        /// </summary>
        private static MappingOutboundSet loadOutbound_Impl(MpcQuery db, Guid mappedEntityId, string integrationType, string entityType, string entityUseType, MappingKind mappingKind)
        {
            var outboundEntities = loadMappedEntities_Impl(db, mappedEntityId);
            var referenceEntities = loadReferenceEntities_Impl(db, mappedEntityId);

            return new MappingOutboundSet(mappedEntityId, integrationType, entityType, entityUseType, mappingKind, outboundEntities, referenceEntities);
        }

        /// <summary>
        /// Returns the outbound property mappings of one entity in the order the query yields them;
        /// an entity without mappings gives an empty list, not null.
        /// </summary>
        private static List<MappedOutboundPropModel> loadMappedAttributes_Impl(MpcQuery db, Guid entityId)
        {
            var resultList = new List<MappedOutboundPropModel>();

            using (OleDbCommand cmd = db.CreateCommand(
                MappingsSqlProvider.GetLoadOutboundPropSql(false, false, false, true, db.IsAccessDb)))
            {
                cmd.Parameters.ExpAddWithValue("pubSetId", 0);
                cmd.Parameters.ExpAddWithValue("entityId", entityId);

                db.GetData(cmd, (IDataReader dr) =>
                {
                    int idxMappedOutboundPropId = dr.GetOrdinal("MappedOutboundPropID");
                    int idxTargetAttributeName = dr.GetOrdinal("TargetAttributeName");
                    int idxSourcePropId = dr.GetOrdinal("SourcePropID");
                    int idxTargetDataType = dr.GetOrdinal("TargetDataType");
                    int idxSeriesID = dr.GetOrdinal("SeriesID");
                    int idxEnv = dr.GetOrdinal("Environments");
                    int idxMaxLength = dr.GetOrdinal("MaxLength");
                    int idxDefaultValue = dr.GetOrdinal("DefaultValue");
                    int idxMissingBehavior = dr.GetOrdinal("MissingBehavior");
                    int idxConfigAggregate = dr.GetOrdinal("ConfigAggregate");
                    int idxLineAggregate = dr.GetOrdinal("LineAggregate");
                    int idxRefEntityName = dr.GetOrdinal("RefEntityName");
                    int idxRefEntitySetName = dr.GetOrdinal("RefEntitySetName");
                    int idxIsEnabled = dr.GetOrdinal("IsEnabled");
                    int idxHostHeaderName = dr.GetOrdinal("HostHeaderName");

                    while (dr.Read())
                    {
                        // A null MaxLength becomes 0, and null MissingBehavior, ConfigAggregate
                        // and LineAggregate become the enum members with value 0. TargetDataType
                        // text is converted by ToEnumValue with MappedDataType.String as its first
                        // argument.
                        var prop = new MappedOutboundPropModel(
                            entityId,
                            dr.GetGuid(idxMappedOutboundPropId),
                            dr.GetString(idxTargetAttributeName),
                            dr.GetString(idxSourcePropId),
                            dr.GetString(idxTargetDataType).ToEnumValue(MappedDataType.String, true),
                            dr.IsDBNull(idxSeriesID) ? null : dr.GetString(idxSeriesID),
                            dr.IsDBNull(idxEnv) ? null : dr.GetString(idxEnv),
                            dr.IsDBNull(idxMaxLength) ? 0 : dr.GetInt32(idxMaxLength),
                            dr.IsDBNull(idxDefaultValue) ? null : dr.GetString(idxDefaultValue),
                            (MissingBehavior)(dr.IsDBNull(idxMissingBehavior) ? 0 : dr.GetInt32(idxMissingBehavior)),
                            (AggregateFunction)(dr.IsDBNull(idxConfigAggregate) ? 0 : dr.GetInt32(idxConfigAggregate)),
                            (AggregateFunction)(dr.IsDBNull(idxLineAggregate) ? 0 : dr.GetInt32(idxLineAggregate)),
                            dr.IsDBNull(idxRefEntityName) ? null : dr.GetString(idxRefEntityName),
                            dr.IsDBNull(idxRefEntitySetName) ? null : dr.GetString(idxRefEntitySetName),
                            dr.GetBoolean(idxIsEnabled),
                            dr.IsDBNull(idxHostHeaderName) ? null : dr.GetString(idxHostHeaderName)
                            );
                        resultList.Add(prop);
                    }
                });
            }

            return resultList;
        }

        /// <summary>
        /// Loads the reference entities whose parent is parentEntityId; each one carries its own
        /// outbound mappings, relationship keys and child reference entities, loaded on the same
        /// db.
        /// </summary>
        private static List<MappedReferenceEntityModel> loadReferenceEntities_Impl(MpcQuery db, Guid parentEntityId)
        {
            var resultList = new List<MappedReferenceEntityModel>();

            using (OleDbCommand cmd = db.CreateCommand(MappingsSqlProvider.GetLoadReferenceEntitiesByParentIdSql(true, MappingDirection.Outbound, true, db.IsAccessDb)))
            {
                cmd.Parameters.ExpAddWithValue("pubSetId", 0);
                cmd.Parameters.ExpAddWithValue("parentEntityId", parentEntityId);
                

                db.GetData(cmd, (IDataReader dr) =>
                {
                    int idxMappedEntityId = dr.GetOrdinal("MappedEntityID");
                    // idxEntityType holds the IntegrationType column and idxEntityType2 the
                    // EntityType column; they are passed to the constructor in that order.
                    int idxEntityType = dr.GetOrdinal("IntegrationType");
                    int idxEntityType2 = dr.GetOrdinal("EntityType");
                    int idxEntityUseType = dr.GetOrdinal("EntityUseType");
                    int idxIdAttr = dr.GetOrdinal("IdAttr");
                    int idxMappingKind = dr.GetOrdinal("MappingKind");
                    while (dr.Read())
                    {
                        var mappedEntityId = dr.GetGuid(idxMappedEntityId);
                        // MappingKind is read with GetInt32 and no DBNull check, unlike the header
                        // loaders that default a null kind to Header, so this column must hold a
                        // value for every reference entity row.
                        var mappingKind = (MappingKind) dr.GetInt32(idxMappingKind);

                        // Reference entities are loaded recursively, so the depth of the result
                        // follows the depth of the stored parent chain.
                        List<MappedReferenceEntityModel> childReferenceEntities = loadReferenceEntities_Impl(db, mappedEntityId);
                        List<MappedOutboundPropModel> childMappings = loadMappedAttributes_Impl(db, mappedEntityId);
                        // Relationship keys for reference entities come from the same key loader
                        // used by inbound relationships.
                        List<MappedRelationshipKeyModel> childRelKeys = loadInboundRelKeys_Impl(db, mappedEntityId);

                        var entityModel = new MappedReferenceEntityModel(
                            mappedEntityId,
                            dr.GetString(idxEntityType),
                            dr.GetString(idxEntityType2),
                            dr.IsDBNull(idxEntityUseType) ? null : dr.GetString(idxEntityUseType),
                            dr.IsDBNull(idxIdAttr) ? null : dr.GetString(idxIdAttr), 
                            mappingKind, 
                            childMappings,
                            childReferenceEntities,
                            childRelKeys);
                        resultList.Add(entityModel);
                    }
                });
            }

            return resultList;
        }

        /// <summary>
        /// Loads the outbound entity rows matching mappedEntityId together with each entity's
        /// outbound property mappings.
        /// </summary>
        private static List<MappedEntityModel> loadMappedEntities_Impl(MpcQuery db, Guid mappedEntityId)
        {
            var resultList = new List<MappedEntityModel>();
            bool isDesignCenter = true;

            using (OleDbCommand cmd = db.CreateCommand(MappingsSqlProvider.GetLoadEntityByIdSql(true, MappingDirection.Outbound, isDesignCenter, db.IsAccessDb)))
            {
                // These names carry an @ prefix while other commands use bare names; binding is
                // positional, so only the order of the two values matters.
                cmd.Parameters.ExpAddWithValue("@publishSetId", 0);
                cmd.Parameters.ExpAddWithValue("@entityId", mappedEntityId);
                

                db.GetData(cmd, (IDataReader dr) =>
                {
                    int idxIntegrationType = dr.GetOrdinal("IntegrationType");
                    int idxMappedEntityId = dr.GetOrdinal("MappedEntityID");
                    int idxEntityType = dr.GetOrdinal("EntityType");
                    int idxEntityUseType = dr.GetOrdinal("EntityUseType");
                    int idxIdAttr = dr.GetOrdinal("IdAttr");
                    int idxMappingKind = dr.GetOrdinal("MappingKind");
                    while (dr.Read())
                    {
                        var entityId = dr.GetGuid(idxMappedEntityId);
                        // Mappings are loaded before the remaining columns of the row are read;
                        // the reader stays on the current row while the nested command runs.
                        List<MappedOutboundPropModel> childMappings = loadMappedAttributes_Impl(db, entityId);
                        int mappingKind = dr.GetInt32(idxMappingKind);

                        var entityModel = new MappedEntityModel(
                            entityId,
                            dr.GetString(idxIntegrationType),
                            dr.GetString(idxEntityType),
                            dr.IsDBNull(idxEntityUseType) ? null : dr.GetString(idxEntityUseType),
                            dr.IsDBNull(idxIdAttr) ? null : dr.GetString(idxIdAttr),
                            (MappingKind)mappingKind,
                            childMappings);
                        resultList.Add(entityModel);
                    }
                });
            }

            return resultList;
        }

        /// <summary>
        /// Loads the properties stored under mappedEntityId and its child relationships, and wraps
        /// them in a MappingInboundSet marked as Header. A set object is returned even when both
        /// lists come back empty.
        /// </summary>
        private static MappingInboundSet loadInboundProps_Impl(MpcQuery db, Guid mappedEntityId, string integrationType, string entityType, string entityUseType)
        {
            var props = new List<MappedInboundPropModel>();
            
            // The flag arguments are fixed, so for a given db the same SQL variant is used at
            // every nesting level.
            using (OleDbCommand cmd = db.CreateCommand(MappingsSqlProvider.GetLoadInboundPropByEntitySql(db.IsAccessDb, true, false, true)))
            {
                cmd.Parameters.ExpAddWithValue("@publishSetId", 0);
                cmd.Parameters.ExpAddWithValue("@entityId", mappedEntityId);
                
                db.GetData(cmd, (IDataReader dr) =>
                {
                    int idxMappedInboundPropId = dr.GetOrdinal("MappedInboundPropID");
                    int idxMappedEntityId = dr.GetOrdinal("MappedEntityID");
                    int idxPropId = dr.GetOrdinal("PropID");
                    int idxDataType = dr.GetOrdinal("DataType");
                    int idxAttributeName = dr.GetOrdinal("AttributeName");
                    int idxFormat = dr.GetOrdinal("Format");
                    int idxDefaultValue = dr.GetOrdinal("DefaultValue");
                    int idxEnvironments = dr.GetOrdinal("Environments");
                    int idxNullability = dr.GetOrdinal("Nullability");
                    int idxIsEnabled = dr.GetOrdinal("IsEnabled");

                    while (dr.Read())
                    {
                        // Each property's owner ID is read from the row rather than taken from the
                        // mappedEntityId argument.
                        var paraentMappedEntityId = dr.GetGuid(idxMappedEntityId);
                        var prop = new MappedInboundPropModel(
                            paraentMappedEntityId,
                            dr.GetGuid(idxMappedInboundPropId),
                            dr.GetString(idxPropId),
                            dr.GetString(idxDataType).ToEnumValue(PropertyDataType.Text, true),
                            dr.GetString(idxAttributeName),
                            dr.IsDBNull(idxFormat) ? null : dr.GetString(idxFormat),
                            dr.IsDBNull(idxDefaultValue) ? null : dr.GetString(idxDefaultValue),
                            dr.IsDBNull(idxEnvironments) ? null : dr.GetString(idxEnvironments),
                            (PropertyNullability) (dr.IsDBNull(idxNullability) ? 0 : dr.GetInt32(idxNullability)),
                            dr.GetBoolean(idxIsEnabled)
                            );
                        props.Add(prop);
                    }
                });
            }

            // Relationships are loaded after the properties. loadInboundRels_Impl calls back into
            // this method for each child, which makes the nesting recursive.
            List<MappedRelationshipModel> relationships = loadInboundRels_Impl(db, mappedEntityId, integrationType, entityType);

            var insetModel = new MappingInboundSet(mappedEntityId, integrationType, entityType, entityUseType,
                MappingKind.Header, props, relationships);

            return insetModel;
        }

        /// <summary>
        /// Loads the child relationships of parentEntityId. Each child brings its relationship keys
        /// and its own properties and grandchildren, loaded through loadInboundProps_Impl, which
        /// calls back here.
        /// </summary>
        private static List<MappedRelationshipModel> loadInboundRels_Impl(MpcQuery db, Guid parentEntityId, string integrationType, string entityType)
        {
            var resultList = new List<MappedRelationshipModel>();
            bool isDesignCenter = true;

            using (OleDbCommand cmd = db.CreateCommand(MappingsSqlProvider.GetLoadInboundRelationshipByIdSql(true, isDesignCenter, db.IsAccessDb, true)))
            {
                cmd.Parameters.ExpAddWithValue("@publishSetId", 0);
                cmd.Parameters.ExpAddWithValue("@parentEntityId", parentEntityId);
                

                db.GetData(cmd, (IDataReader dr) =>
                {
                    int idxMappedEntityId = dr.GetOrdinal("MappedEntityID");
                    int idxEntityType = dr.GetOrdinal("EntityType");
                    int idxEntityUseType = dr.GetOrdinal("EntityUseType");
                    int idxTypeCondition = dr.GetOrdinal("TypeCondition");
                    int idxParentEntityId = dr.GetOrdinal("ParentEntityID");
                    int idxMappingKind = dr.GetOrdinal("MappingKind");
                    while (dr.Read())
                    {
                        var entityId = dr.GetGuid(idxMappedEntityId);
                        var mappingKind = (MappingKind) dr.GetInt32(idxMappingKind);
                        // Keys are loaded for the child's own ID before its nested set.
                        IList<MappedRelationshipKeyModel> keys = loadInboundRelKeys_Impl(db, entityId);

                        IList<MappedInboundPropModel> props = null;
                        IList<MappedRelationshipModel> relationships = null;
                        string entityUseType = dr.IsDBNull(idxEntityUseType) ? null : dr.GetString(idxEntityUseType);
                        // The child's nested set is loaded, and empty property or relationship
                        // lists are passed on as null rather than as empty collections.
                        MappingInboundSet inboundSet = loadInboundProps_Impl(db, entityId, integrationType, entityType, entityUseType);
                        if (inboundSet != null)
                        {
                            if ((inboundSet.Relationships?.Count ?? 0) > 0)
                                relationships = inboundSet.Relationships;
                            if ((inboundSet.Properties?.Count ?? 0) > 0)
                                props = inboundSet.Properties;
                        }

                        string typeCondition = dr.IsDBNull(idxTypeCondition) ? null : dr.GetString(idxTypeCondition);
                        // A null ParentEntityID becomes a null Guid? rather than Guid.Empty.
                        Guid? parentEntityId = dr.IsDBNull(idxParentEntityId) ? new Guid?() : dr.GetGuid(idxParentEntityId);
                        // The model takes the child's EntityType from this row, while the nested
                        // set above was built with the integrationType and entityType passed in
                        // from the top of the walk.
                        var relModel = new MappedRelationshipModel(
                            entityId,
                            dr.GetString(idxEntityType),
                            entityUseType,
                            typeCondition,
                            parentEntityId, // having issues with the direct Guid? mapping
                            mappingKind,
                            props,
                            relationships,
                            keys);
                        resultList.Add(relModel);
                    }
                });
            }

            return resultList;
        }

        /// <summary>
        /// Finds the inbound relationship header for an integration type, entity type and optional
        /// use type. The returned model is built with the six-argument constructor, so no
        /// properties, relationships or keys are loaded here.
        /// </summary>
        private static MappedRelationshipModel loadInboundRelationshipByIntegrationEntity(MpcQuery db,
            string integrationType, string entityType, string entityUseType)
        {
            MappedRelationshipModel result = null;

            using (OleDbCommand cmd = db.CreateCommand(
                MappingsSqlProvider.GetLoadInboundRelationshipByIntegrationEntityTypeSql(true, db.IsAccessDb, true,
                    entityUseType != null)))
            {
                // The use-type value is appended last, and only when the SQL was requested with
                // the use-type flag.
                cmd.Parameters.ExpAddWithValue("@publishSetId", 0);
                cmd.Parameters.ExpAddWithValue("@integrationType", integrationType);
                cmd.Parameters.ExpAddWithValue("@entityType", entityType);
                if (entityUseType != null) cmd.Parameters.ExpAddWithValue("@entityUseType", entityUseType);

                db.GetData(cmd, (IDataReader dr) =>
                {
                    int idxMappedEntityId = dr.GetOrdinal("MappedEntityID");
                    int idxEntityType = dr.GetOrdinal("EntityType");
                    int idxEntityUseType = dr.GetOrdinal("EntityUseType");
                    int idxTypeCondition = dr.GetOrdinal("TypeCondition");
                    int idxParentEntityId = dr.GetOrdinal("ParentEntityID");
                    int idxMappingKind = dr.GetOrdinal("MappingKind");
                    while (dr.Read())
                    {
                        var entityId = dr.GetGuid(idxMappedEntityId);
                        string euType = dr.IsDBNull(idxEntityUseType) ? null : dr.GetString(idxEntityUseType);
                        string condition = dr.IsDBNull(idxTypeCondition) ? null : dr.GetString(idxTypeCondition);
                        Guid? parentEntityId = dr.IsDBNull(idxParentEntityId) ? new Guid?() : dr.GetGuid(idxParentEntityId);
                        var mappingKind = (MappingKind) dr.GetInt32(idxMappingKind);
                        var model = new MappedRelationshipModel(
                            entityId,
                            dr.GetString(idxEntityType),
                            euType,
                            condition,
                            parentEntityId, // having issues with the direct Guid? mapping
                            mappingKind);
                        // If several rows match, the last one read is returned. With no rows the
                        // result is null.
                        result = model;
                    }
                });
            }

            return result;
        }

        /// <summary>
        /// Returns the relationship keys stored under entityId; unlike the other loaders, this
        /// command binds no publish-set value.
        /// </summary>
        private static List<MappedRelationshipKeyModel> loadInboundRelKeys_Impl(MpcQuery db, Guid entityId)
        {
            var resultList = new List<MappedRelationshipKeyModel>();
            
            using (OleDbCommand cmd = db.CreateCommand(MappingsSqlProvider.GetLoadInboundRelationKeyByEntitySql(db.IsAccessDb, true)))
            {
                cmd.Parameters.ExpAddWithValue("@entityId", entityId);

                db.GetData(cmd, (IDataReader dr) =>
                {
                    int idxMappedRelationshipKeyId = dr.GetOrdinal("MappedRelationshipKeyID");
                    int idxName = dr.GetOrdinal("KeyName");
                    int idxTargetAttr = dr.GetOrdinal("TargetAttribute");
                    int idxSourceAttr = dr.GetOrdinal("SourceAttribute");
                    while (dr.Read())
                    {
                        // Key name and both attribute columns are read without null checks, and
                        // entityId becomes each key's owner.
                        var model = new MappedRelationshipKeyModel(
                            entityId,
                            dr.GetGuid(idxMappedRelationshipKeyId),
                            dr.GetString(idxName),
                            dr.GetString(idxTargetAttr),
                            dr.GetString(idxSourceAttr)
                            );
                        resultList.Add(model);
                    }
                });
            }

            return resultList;
        }
    
        #endregion

        #region save/delete design center mappings

        /// <summary>
        /// Saves or deletes a whole mapping set in one query context. Changes made to the models
        /// during the save, such as new IDs and the removal of deleted children, are visible to the
        /// caller afterwards.
        /// </summary>
        public void SaveDesignCenterMappings(MappingSetBase mappings)
        {
            // Saving requires the connection that was given to the constructor.
            if (_savedConnection == null) throw new ArgumentNullException("_savedConnection");
            using (MpcQuery db = initDcDb())
            {
                SaveDesignCenterMappings(db, mappings);
            }
        }

        /// <summary>
        /// Dispatches on IsDeleted: a deleted set is removed together with its stored children,
        /// otherwise inbound and outbound sets are saved by their own branches.
        /// </summary>
        private void SaveDesignCenterMappings(MpcQuery db, MappingSetBase mappingSet)
        {
            if (db == null) throw new ArgumentNullException("db");
            if (mappingSet == null) throw new ArgumentNullException("mappingSet");
            // A set without an entity type is rejected before anything is written.
            if (string.IsNullOrWhiteSpace(mappingSet.EntityType)) throw new ArgumentException("Unable to save mappings without entity (type).", "mappingSet");

            if (mappingSet.IsDeleted)
            {
                deleteMappings(db, mappingSet);
            }
            else
            {
                try
                {
                    if (mappingSet is MappingInboundSet)
                    {
                        var inboundEntity = (MappingInboundSet) mappingSet;
                        // The existing header is looked up by integration type, entity type and
                        // use type rather than by the set's MappedEntityID.
                        MappedRelationshipModel relHeader = loadInboundRelationshipByIntegrationEntity(db,
                            mappingSet.IntegrationType, mappingSet.EntityType, mappingSet.EntityUseType);
                        try
                        {
                            if (relHeader == null)
                            {
                                // No header row exists yet. Guid.Empty marks the header as new, so
                                // saveEntityRelationship gives it a fresh ID and inserts it along
                                // with the set's properties and relationships.
                                relHeader = new MappedRelationshipModel(Guid.Empty,
                                    mappingSet.EntityType, mappingSet.EntityUseType, null, null,
                                    mappingSet.MappingKind,
                                    inboundEntity.Properties, inboundEntity.Relationships, null);
                            }
                            else
                            {
                                // The header already exists, so the set's properties are added to
                                // it and take the mapping set as their parent. Iterating over an
                                // array copy keeps the loop independent of the collections it adds
                                // to.
                                if ((inboundEntity.Properties?.Count ?? 0) > 0)
                                {
                                    foreach (var prop in inboundEntity.Properties.ToArray())
                                    {
                                        // Properties are appended to the header without being
                                        // removed from the set, so both collections refer to the
                                        // same objects during the save.
                                        relHeader.Properties.Add(prop);
                                        prop.Parent = mappingSet;
                                    }
                                }

                                if ((inboundEntity.Relationships?.Count ?? 0) > 0)
                                {
                                    foreach (var ent in inboundEntity.Relationships.ToArray())
                                    {
                                        relHeader.Relationships.Add(ent);
                                        ent.Parent = mappingSet;
                                    }
                                }
                            }

                            // Saving the header assigns a new MappedEntityID when it had none, so
                            // the header must be saved before that ID is copied back onto the
                            // mapping set below.
                            saveEntityRelationship(db, relHeader, mappingSet.IntegrationType);
                            // this is important to make sure the mappingset IDs match the internal entity ID's so they are treated as edits
                            if (inboundEntity.MappedEntityID.IsEmpty())
                            {
                                // Only an empty ID is overwritten; a set that already carries an
                                // ID keeps it, even when the header found in the database has a
                                // different one.
                                inboundEntity.MappedEntityID = relHeader.MappedEntityID;
                            }

                            // Clean up deleted props and relationships
                            if (inboundEntity.HasRelationships &&
                                inboundEntity.Relationships.Any(rel => rel.IsDeleted))
                            {
                                // Deleted relationships were handled by saveEntityRelationship
                                // through the header; here they are dropped from the set's own
                                // list, enumerating an array copy so removal does not disturb the
                                // loop.
                                foreach (var rel in inboundEntity.Relationships.ToArray()
                                    .Where(r => r.IsDeleted))
                                {
                                    inboundEntity.Relationships.Remove(rel);
                                }
                            }

                            if (inboundEntity.HasProperties && inboundEntity.Properties.Any(prop => prop.IsDeleted))
                            {
                                // Same treatment for deleted properties of the set.
                                foreach (var prop in inboundEntity.Properties.ToArray().Where(p => p.IsDeleted))
                                {
                                    inboundEntity.Properties.Remove(prop);
                                }
                            }

                            // Parent links may have changed while items were moved into the
                            // header, so children are pointed back at the mapping set before
                            // returning.
                            inboundEntity.ReparentChildren();
                        }
                        finally
                        {
                            // The header is disposed whether or not the save succeeds.
                            relHeader.Dispose();
                        }
                    }

                    // Checked independently of the inbound branch; outbound sets save their
                    // entities first and then their reference entities.
                    if (mappingSet is MappingOutboundSet)
                    {
                        var outboundEntity = (MappingOutboundSet) mappingSet;

                        // Reference entities are saved under the ID of the last non-deleted entity
                        // in the set. If the set has no entities, or all of them are deleted,
                        // Guid.Empty is passed as the parent rather than null.
                        Guid parentEntityId = Guid.Empty;
                        if ((outboundEntity.Entities?.Count ?? 0) > 0)
                        {
                            foreach (var mapEntity in outboundEntity.Entities.ToArray())
                            {
                                // The set-level kind, integration type and use type are copied
                                // onto each entity before it is saved, so the stored rows always
                                // match the set.
                                mapEntity.MappingKind = mappingSet.MappingKind;
                                mapEntity.IntegrationType = mappingSet.IntegrationType;
                                mapEntity.UseType = mappingSet.EntityUseType;

                                // saveMappedEntity may assign or replace MappedEntityID, so the ID
                                // is read only after this call. Example: with entities A kept, B
                                // deleted and C kept, parentEntityId ends as C's ID; with only B,
                                // it stays Guid.Empty.
                                saveMappedEntity(db, mapEntity);
                                // The entity is removed only after saveMappedEntity has deleted
                                // its row. The array copy lets the live collection shrink while
                                // the loop runs.
                                if (mapEntity.IsDeleted)
                                    outboundEntity.Entities.Remove(mapEntity);
                                else parentEntityId = mapEntity.MappedEntityID;
                            }
                        }

                        if ((outboundEntity.ReferenceEntities?.Count ?? 0) > 0)
                        {
                            // Reference entities are saved after the entities, because they need
                            // the parentEntityId that the loop above produces.
                            foreach (var refEntity in outboundEntity.ReferenceEntities.ToArray())
                            {
                                // Reference entities inherit integration and use type, but their
                                // MappingKind is left as it is, unlike the entities above.
                                refEntity.IntegrationType = mappingSet.IntegrationType;
                                refEntity.UseType = mappingSet.EntityUseType;
                                saveMappedEntity(db, refEntity, parentEntityId);
                                if (refEntity.IsDeleted)
                                    outboundEntity.ReferenceEntities.Remove(refEntity);
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // The exception is logged and rethrown with throw, so the caller sees the
                    // original exception and stack trace; model changes made before the failure,
                    // such as new IDs, remain on the objects.
                    Log.WriteException(ex, "Unable to save design center mappings.");
                    throw;
                }
            }
        }

        /// <summary>
        /// Deletes a stored set and its descendants; a set with an empty ID returns at once.
        /// </summary>
        private void deleteMappings(MpcQuery db, MappingSetBase mappings)
        {
            // A set with no ID was never stored, so there is nothing to delete.
            if (mappings.MappedEntityID.IsEmpty()) return; // nothing to do
            // Children are deleted first and the set's own row last. A failure partway through
            // therefore leaves the parent row in place.
            deleteMappingDescendants(db, mappings);

            // The set's own row is deleted through the same entity delete command used for
            // outbound and reference entities.
            using (OleDbCommand cmd = MappingsSqlProvider.GetMappedEntityDeleteCommand(db, 0, mappings.MappedEntityID))
            {
                debugOutputCommandWithParameters("Delete Mapping Set - " + mappings.DisplayName, cmd);

                int rows = cmd.ExecuteNonQueryWithRetry();
                // Zero affected rows means the set row was not found. This is reported as an error
                // rather than ignored.
                if (rows == 0)
                {
                    throw new MappingSaveException("Unable to delete mapping set - " + mappings.DisplayName);
                }
            }
        }

        /// <summary>
        /// The live collections are enumerated directly because nothing is removed from them here.
        /// </summary>
        private void deleteMappingDescendants(MpcQuery db, MappingSetBase mappings)
        {
            // Inbound sets delete their properties and relationships, while outbound sets delete
            // their reference entities. The set's own row is removed by the caller afterwards.
            if (mappings is MappingInboundSet)
            {
                var inboundSet = (MappingInboundSet) mappings;

                if (inboundSet.HasProperties)
                {
                    foreach (var prop in inboundSet.Properties)
                    {
                        // Each property delete checks for an empty ID itself, so never-saved
                        // properties are skipped one by one.
                        deleteInboundProp(db, prop);
                    }
                }

                if (inboundSet.HasRelationships)
                {
                    foreach (var mapping in inboundSet.Relationships)
                    {
                        // Relationship deletes recurse into their own properties and children
                        // before removing their row.
                        deleteEntityRelationship(db, mapping);
                    }
                }
            }

            if (mappings is MappingOutboundSet)
            {
                var outboundSet = (MappingOutboundSet) mappings;

                if (outboundSet.HasReferenceEntities)
                {
                    foreach (var mapping in outboundSet.ReferenceEntities)
                    {
                        // Reference entity deletes recurse into nested reference entities first.
                        deleteMappedEntity(db, mapping);
                    }
                }
            }
        }

        /// <summary>
        /// Saves one inbound relationship and everything beneath it: its row first, then its keys,
        /// properties and child relationships, each under this relationship's ID. A deleted
        /// relationship is deleted instead, together with its stored descendants.
        /// </summary>
        private void saveEntityRelationship(MpcQuery db, MappedRelationshipModel relationship, string integrationType)
        {
            if (relationship.IsDeleted)
            {
                deleteEntityRelationship(db, relationship);
            }
            else
            {
                bool isNew = relationship.MappedEntityID.IsEmpty();
                // A new relationship gets its ID before the write, so the keys, properties and
                // child relationships saved below can reference it.
                if (isNew) relationship.MappedEntityID = Guid.NewGuid();
                // SQL Server uses a single upsert command. Access has no equivalent, so it goes
                // through a separate check-then-write path.
                if (!db.IsAccessDb)
                {
                    // Publish set 0, the ID, the integration type handed down from the set and the
                    // relationship's own fields go into one upsert.
                    using (OleDbCommand cmd = MappingsSqlProvider.GetMappedRelationshipUpsertCommand(db, 0,
                        relationship.MappedEntityID, integrationType, relationship.EntityType,
                        relationship.EntityUseType, relationship.TypeCondition, relationship.Direction, relationship.ParentEntityID, relationship.MappingKind))
                    {
                        debugOutputCommandWithParameters("Save entity relationship - " + relationship.DisplayName, cmd);

                        int rows = cmd.ExecuteNonQueryWithRetry();
                        // Zero affected rows aborts the whole save with MappingSaveException,
                        // leaving later children unsaved.
                        if (rows == 0)
                        {
                            throw new MappingSaveException("Unable to save entity relationship - " +
                                                           relationship.DisplayName);
                        }
                    }
                }
                else saveEntityRelationship_Access(db, relationship, integrationType);
                
                // The lifted comparison Keys?.Count > 0 is false when Keys is null, so a null
                // collection is skipped.
                if (relationship.Keys?.Count > 0)
                {
                    // Each loop saves a child and then drops it from the collection if it was
                    // deleted. The array copy allows removal during iteration.
                    foreach (var key in relationship.Keys.ToArray())
                    {
                        // Keys are written under the relationship's ID, which no longer changes by
                        // this point on either database path.
                        saveRelationshipKey(db, key, relationship.MappedEntityID);
                        if (key.IsDeleted)
                            relationship.Keys.Remove(key);
                    }
                }

                if (relationship.Properties?.Count > 0)
                {
                    foreach (var prop in relationship.Properties.ToArray())
                    {
                        // Properties take the relationship's ID as their owner.
                        saveInboundProp(db, prop, relationship.MappedEntityID);
                        if (prop.IsDeleted)
                            relationship.Properties.Remove(prop);
                    }
                }

                if (relationship.Relationships?.Count > 0)
                {
                    foreach (var rel in relationship.Relationships.ToArray())
                    {
                        // Each child relationship points at this relationship before it is saved.
                        // That keeps ParentEntityID correct even for children that were moved here
                        // from elsewhere.
                        rel.ParentEntityID = relationship.MappedEntityID;
                        // The child saves its own keys, properties and grandchildren before the
                        // loop moves on to the next sibling.
                        saveEntityRelationship(db, rel, integrationType);
                        if (rel.IsDeleted)
                            relationship.Relationships.Remove(rel);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes a stored relationship with its properties and nested relationships; an empty ID
        /// means no row exists, so nothing is done.
        /// </summary>
        private void deleteEntityRelationship(MpcQuery db, MappedRelationshipModel relationship)
        {
            if (relationship.MappedEntityID.IsEmpty()) return; // this object was not saved to the database

            // Properties and child relationships are deleted before this relationship's row,
            // working depth-first from the leaves.
            if (relationship.HasProperties)
            {
                foreach (var prop in relationship.Properties)
                {
                    deleteInboundProp(db, prop);
                }
            }

            if (relationship.HasRelationships)
            {
                foreach (var child in relationship.Relationships)
                {
                    deleteEntityRelationship(db, child);
                }
            }

            // The relationship's row goes last, after all rows beneath it are gone.
            using (OleDbCommand cmd = MappingsSqlProvider.GetMappedRelationshipDeleteCommand(db, 0,
                relationship.MappedEntityID))
            {
                debugOutputCommandWithParameters("Delete entity relationship - " + relationship.DisplayName, cmd);

                int rows = cmd.ExecuteNonQueryWithRetry();
                if (rows == 0)
                {
                    throw new MappingSaveException("Unable to delete entity relationship - " +
                                                   relationship.DisplayName);
                }
            }
        }
        
        /// <summary>
        /// Access path for saving a relationship: a count on the relationship's ID decides whether
        /// an insert is needed before the update.
        /// </summary>
        private void saveEntityRelationship_Access(MpcQuery db, MappedRelationshipModel relationship, string integrationType)
        {
            // Unlike the SQL Server path, this ID assignment runs even when the caller has already
            // assigned one.
            if (relationship.MappedEntityID.IsEmpty()) relationship.MappedEntityID = Guid.NewGuid();
            int count;
            // The count reuses the inbound entity-by-ID query wrapped by GetCountSql, bound with
            // publish set 0, the ID and, when present, the use type.
            string sql = MappingsSqlProvider.GetLoadEntityByIdSql(true, MappingDirection.Inbound, true, db.IsAccessDb);
            using (OleDbCommand cmd = db.CreateCommand(MappingsSqlProvider.GetCountSql(sql)))
            {
                cmd.Parameters.ExpAddWithValue("@publishSetId", 0);
                cmd.Parameters.ExpAddWithValue("@entityId", relationship.MappedEntityID);
                
                // The use-type parameter is added only when the relationship has a use type. The
                // parameter list must stay in the same order as the statement's placeholders,
                // because OleDb binds by position.
                if (relationship.EntityUseType != null) cmd.Parameters.ExpAddWithValue("@entityUseType", relationship.EntityUseType);
                
                // The scalar is unboxed straight to int.
                count = (int)cmd.ExecuteScalarWithRetry();
            }

            // The relationship is inserted only when no row matches its ID. The update below then
            // runs in every case, including right after an insert.
            if (count == 0)
            {
                // The insert carries the integration type from the set plus the relationship's own
                // fields, including ParentEntityID.
                using (OleDbCommand cmd = MappingsSqlProvider.GetRelationshipInsertCommand(db, relationship.MappedEntityID, integrationType,
                    relationship.EntityType, relationship.EntityUseType, relationship.TypeCondition, relationship.Direction, relationship.ParentEntityID, relationship.MappingKind))
                {
                    debugOutputCommandWithParameters("Insert entity relationship - " + relationship.DisplayName, cmd);

                    int rows = cmd.ExecuteNonQueryWithRetry();
                    if (rows == 0)
                    {
                        throw new MappingSaveException("Unable to insert entity relationship - " +
                                                       relationship.DisplayName);
                    }
                }
            }
            // The update receives the same values as the insert, so right after an insert it
            // rewrites the row with identical data and still has to report at least one affected
            // row.
            using (OleDbCommand cmd = MappingsSqlProvider.GetRelationshipUpdateCommand(db, relationship.MappedEntityID, integrationType,
                relationship.EntityType, relationship.EntityUseType, relationship.TypeCondition, relationship.Direction, relationship.ParentEntityID, relationship.MappingKind))
            {
                debugOutputCommandWithParameters("Update entity relationship - " + relationship.DisplayName, cmd);

                int rows = cmd.ExecuteNonQueryWithRetry();
                if (rows == 0)
                {
                    throw new MappingSaveException("Unable to update entity relationship - " +
                                                   relationship.DisplayName);
                }
            }
        }
        
        /// <summary>
        /// Saves or deletes one relationship key under entityId; a key without an ID gets a new
        /// Guid before the write.
        /// </summary>
        private void saveRelationshipKey(MpcQuery db, MappedRelationshipKeyModel key, Guid entityId)
        {
            if (key.IsDeleted)
            {
                deleteRelationshipKey(db, key);
            }
            else
            {
                bool isNew = key.MappedRelationshipKeyID.IsEmpty();
                if (isNew) key.MappedRelationshipKeyID = Guid.NewGuid();
                if (!db.IsAccessDb)
                {
                    // The key's owner is the entityId argument, not a value stored on the key.
                    using (OleDbCommand cmd = MappingsSqlProvider.GetRelationshipKeyUpsertCommand(db, 0, entityId,
                        key.MappedRelationshipKeyID, key.Name, key.TargetAttr, key.SourceAttr))
                    {
                        debugOutputCommandWithParameters("Save entity relationship key - " + key.DisplayName, cmd);

                        int rows = cmd.ExecuteNonQueryWithRetry();
                        if (rows == 0)
                        {
                            throw new MappingSaveException("Unable to save relationship key - " + key.DisplayName);
                        }
                    }
                }
                else saveRelationshipKey_Access(db, key, entityId);
            }

        }
        
        /// <summary>
        /// Deletes one stored key by its ID; zero affected rows raises MappingSaveException.
        /// </summary>
        private void deleteRelationshipKey(MpcQuery db, MappedRelationshipKeyModel key)
        {
            if (key.MappedRelationshipKeyID.IsEmpty()) return; // this object was not saved to the database
            
            using (OleDbCommand cmd =
                MappingsSqlProvider.GetMappedRelationshipKeyDeleteCommand(db, 0, key.MappedRelationshipKeyID))
            {
                debugOutputCommandWithParameters("Delete entity relationship key - " + key.DisplayName, cmd);

                int rows = cmd.ExecuteNonQueryWithRetry();
                if (rows == 0)
                {
                    throw new MappingSaveException("Unable to delete relationship key - " + key.DisplayName);
                }
            }
        }
        
        /// <summary>
        /// Access path for keys: a count by key ID picks insert or update, and only the key ID is
        /// bound, with no publish-set value.
        /// </summary>
        private void saveRelationshipKey_Access(MpcQuery db, MappedRelationshipKeyModel key, Guid entityId)
        {
            if (key.MappedRelationshipKeyID.IsEmpty()) key.MappedRelationshipKeyID = Guid.NewGuid();
            int count;
            string sql =
                MappingsSqlProvider.GetLoadInboundRelationKeyByIdSql(db.IsAccessDb, true);
                
            using (OleDbCommand cmd = db.CreateCommand(MappingsSqlProvider.GetCountSql(sql)))
            {
                cmd.Parameters.ExpAddWithValue("@mappedRelationshipKeyId", key.MappedRelationshipKeyID);

                count = (int)cmd.ExecuteScalarWithRetry();
            }
            // An existing key is updated and a missing key is inserted. In both cases zero
            // affected rows raises MappingSaveException.
            if (count == 0)
            {
                using (OleDbCommand cmd = MappingsSqlProvider.GetRelationshipKeyInsertCommand(db, entityId,
                    key.MappedRelationshipKeyID, key.Name, key.TargetAttr, key.SourceAttr))
                {
                    debugOutputCommandWithParameters("Insert entity relationship key - " + key.DisplayName, cmd);

                    int rows = cmd.ExecuteNonQueryWithRetry();
                    if (rows == 0)
                    {
                        throw new MappingSaveException("Unable to save relationship key - " + key.DisplayName);
                    }
                }
            }
            else
            {
                using (OleDbCommand cmd = MappingsSqlProvider.GetRelationshipKeyUpdateCommand(db, entityId,
                    key.MappedRelationshipKeyID, key.Name, key.TargetAttr, key.SourceAttr))
                {
                    debugOutputCommandWithParameters("Update entity relationship key - " + key.DisplayName, cmd);

                    int rows = cmd.ExecuteNonQueryWithRetry();
                    if (rows == 0)
                    {
                        throw new MappingSaveException("Unable to save relationship key - " + key.DisplayName);
                    }
                }
            }
        }
        
        /// <summary>
        /// Saves or deletes one inbound property mapping under entityId. Environment names are
        /// registered before the mapping row is written on either database path.
        /// </summary>
        private void saveInboundProp(MpcQuery db, MappedInboundPropModel prop, Guid entityId)
        {
            if (prop.IsDeleted)
            {
                deleteInboundProp(db, prop);
            }
            else
            {
                bool isNew = prop.MappedInboundPropID.IsEmpty();
                if (isNew) prop.MappedInboundPropID = Guid.NewGuid();

                // Every pipe-separated environment name is registered before the mapping itself is
                // written. Each registration opens its own connection through initDcDb, separate
                // from db.
                if (!string.IsNullOrWhiteSpace(prop.Env))
                {
                    // Each entry is upper-cased by InsertNewEnvironmentName, so an entry "dev" is
                    // stored as DEV.
                    var envs = DelimitedString.Parse(prop.Env, "|");
                    foreach (var env in envs)
                    {
                        InsertNewEnvironmentName(env);
                    }
                }

                if (!db.IsAccessDb)
                {
                    // The upsert receives Nullability as a short, while the Access insert and
                    // update receive it as an int; the data type text comes from getDataType.
                    using (OleDbCommand cmd = MappingsSqlProvider.GetMappedInboundPropUpsertCommand(db, 0, entityId,
                        prop.MappedInboundPropID, prop.PropID, getDataType(prop), prop.AttributeName,
                        prop.Format,
                        prop.DefaultValue,
                        prop.Env,
                        (short) prop.Nullability, prop.IsEnabled))
                    {
                        debugOutputCommandWithParameters("Save inbound mapping - " + prop.DisplayName, cmd);

                        int rows = cmd.ExecuteNonQueryWithRetry();
                        if (rows == 0)
                        {
                            throw new MappingSaveException("Unable to save inbound mapping - " + prop.DisplayName);
                        }
                    }
                }
                else saveInboundProp_Access(db, prop, entityId);
            }
        }

        /// <summary>
        /// DateTime is written as the Number type name. Every other type is written under its own
        /// enum name.
        /// </summary>
        private static string getDataType(MappedInboundPropModel prop)
        {
            // DateTime values are stored with the Number data type
            return prop.DataType == PropertyDataType.DateTime ? PropertyDataType.Number.ToString() : prop.DataType.ToString();
        }
        
        /// <summary>
        /// Deletes one inbound property row by its ID and raises MappingSaveException when no row
        /// was affected.
        /// </summary>
        private void deleteInboundProp(MpcQuery db, MappedInboundPropModel prop)
        {
            // An empty ID means the property was never stored, so there is no row to delete.
            if (prop.MappedInboundPropID.IsEmpty()) return; // this object was not saved to the database

            using (OleDbCommand cmd =
                MappingsSqlProvider.GetMappedInboundPropDeleteCommand(db, 0, prop.MappedInboundPropID))
            {
                debugOutputCommandWithParameters("Delete inbound mapping - " + prop.DisplayName, cmd);

                int rows = cmd.ExecuteNonQueryWithRetry();
                if (rows == 0)
                {
                    throw new MappingSaveException("Unable to delete inbound mapping - " + prop.DisplayName);
                }
            }
        }
        
        /// <summary>
        /// Access path for inbound properties: a count of rows with the property's ID, bound after
        /// publish set 0, picks insert or update.
        /// </summary>
        private void saveInboundProp_Access(MpcQuery db, MappedInboundPropModel prop, Guid entityId)
        {
            int count;
            string sql = MappingsSqlProvider.GetLoadInboundPropByIdSql(db.IsAccessDb, true, true);
            using (OleDbCommand cmd = db.CreateCommand(MappingsSqlProvider.GetCountSql(sql)))
            {
                cmd.Parameters.ExpAddWithValue("@publishSetId", 0);
                cmd.Parameters.ExpAddWithValue("@mappedInboundPropId", prop.MappedInboundPropID);
                
                count = (int)cmd.ExecuteScalarWithRetry();
            }

            // Inserts and updates are chosen by counting rows that have the property's ID. The ID
            // is assigned in saveInboundProp before this method is called.
            if (count == 0)
            {
                // The insert binds the entity ID, the property fields and Nullability as an int.
                using (OleDbCommand cmd = MappingsSqlProvider.GetMappedInboundPropInsertCommand(db, entityId,
                    prop.MappedInboundPropID, prop.PropID, getDataType(prop), prop.AttributeName, prop.Format, prop.DefaultValue,
                    prop.Env, (int) prop.Nullability, prop.IsEnabled))
                {
                    debugOutputCommandWithParameters("Insert inbound mapping - " + prop.DisplayName, cmd);

                    int rows = cmd.ExecuteNonQueryWithRetry();
                    if (rows == 0)
                    {
                        throw new MappingSaveException("Unable to insert inbound mapping - " + prop.DisplayName);
                    }
                }
            }
            else
            {
                // The update's argument order differs from the insert's: PropID and IsEnabled come
                // last, after a literal 0 and entityId.
                using (OleDbCommand cmd = MappingsSqlProvider.GetMappedInboundPropUpdateCommand(db,
                    prop.MappedInboundPropID, getDataType(prop), prop.AttributeName,
                    prop.Format,
                    prop.DefaultValue,
                    prop.Env,
                    (int) prop.Nullability, 0, entityId, prop.PropID, prop.IsEnabled))
                {
                    debugOutputCommandWithParameters("Update inbound mapping - " + prop.DisplayName, cmd);

                    int rows = cmd.ExecuteNonQueryWithRetry();
                    if (rows == 0)
                    {
                        throw new MappingSaveException("Unable to update inbound mapping - " + prop.DisplayName);
                    }
                }
            }
        }

        /// <summary>
        /// Saves or deletes a reference entity under the optional parentEntityId, then its
        /// mappings, child reference entities and keys under its own ID. On SQL Server a missing ID
        /// is generated here; on Access, saveMappedEntity_Access settles the ID.
        /// </summary>
        private void saveMappedEntity(MpcQuery db, MappedReferenceEntityModel entity, Guid? parentEntityId = null)
        {
            if (entity.IsDeleted)
            {
                deleteMappedEntity(db, entity);
            }
            else
            {
                if (!db.IsAccessDb)
                {
                    bool isNew = entity.MappedEntityID.IsEmpty();
                    // The ID is assigned before the upsert, so mappings, child entities and keys
                    // can be saved under it afterwards.
                    if (isNew) entity.MappedEntityID = Guid.NewGuid();

                    // parentEntityId is handed to the upsert unchanged, null included.
                    using (OleDbCommand cmd = MappingsSqlProvider.GetReferenceEntityUpsertCommand(db, 0, 
                        entity.MappedEntityID, entity.Type, entity.IntegrationType, entity.MappingKind, entity.Direction, parentEntityId, entity.UseType, entity.IdAttr))
                    {
                        debugOutputCommandWithParameters("Save reference entity - " + entity.DisplayName, cmd);

                        int rows = cmd.ExecuteNonQueryWithRetry();
                        if (rows == 0)
                        {
                            throw new MappingSaveException("Unable to save reference entity - " + entity.DisplayName);
                        }

                        if (entity.ReferenceEntities != null)
                        {
                            foreach (var refEntity in entity.ReferenceEntities.ToArray())
                            {
                                // Children inherit this entity's integration type and are stored
                                // with its ID as parent.
                                refEntity.IntegrationType = entity.IntegrationType;
                                saveMappedEntity(db, refEntity, entity.MappedEntityID);
                                if (refEntity.IsDeleted)
                                    entity.ReferenceEntities.Remove(refEntity);
                            }
                        }
                    }
                }
                else
                {
                    // On Access the ID can change inside saveMappedEntity_Access, which is why the
                    // steps below read entity.MappedEntityID only after this call.
                    saveMappedEntity_Access(db, entity, parentEntityId);
                }

                // Mappings, child entities and keys are saved after the entity row, because each
                // of them uses entity.MappedEntityID.
                if (entity.HasMappings)
                {
                    // Outbound mappings are written under the entity's ID and dropped from
                    // Mappings once deleted.
                    foreach (var mapping in entity.Mappings.ToArray())
                    {
                        saveMappedOutboundProp(db, mapping, entity.MappedEntityID);
                        if (mapping.IsDeleted)
                            entity.Mappings.Remove(mapping);
                    }
                }

                if (entity.HasReferenceEntities)
                {
                    foreach (var child in entity.ReferenceEntities.ToArray())
                    {
                        // Each child inherits the integration type and is saved with this entity's
                        // ID as its parent.
                        child.IntegrationType = entity.IntegrationType;
                        saveMappedEntity(db, child, entity.MappedEntityID);
                        if (child.IsDeleted)
                            entity.ReferenceEntities.Remove(child);
                    }
                }

                if (entity.HasKeys)
                {
                    foreach (var key in entity.Keys.ToArray())
                    {
                        // Keys go through the same saveRelationshipKey used for inbound
                        // relationships.
                        saveRelationshipKey(db, key, entity.MappedEntityID);
                        if (key.IsDeleted)
                            entity.Keys.Remove(key);
                    }
                }
            }
        }

        /// <summary>
        /// Removes a stored reference entity row by ID with the same delete command used for mapped
        /// entities, after its nested reference entities.
        /// </summary>
        private void deleteMappedEntity(MpcQuery db, MappedReferenceEntityModel entity)
        {
            if (entity.MappedEntityID.IsEmpty()) return; // this object was not saved to the database

            // Child reference entities are deleted recursively before this entity's own row.
            if (entity.HasReferenceEntities)
            {
                foreach (var child in entity.ReferenceEntities)
                {
                    deleteMappedEntity(db, child);
                }
            }

            using (OleDbCommand cmd = MappingsSqlProvider.GetMappedEntityDeleteCommand(db, 0, entity.MappedEntityID))
            {
                debugOutputCommandWithParameters("Delete reference entity - " + entity.DisplayName, cmd);

                int rows = cmd.ExecuteNonQueryWithRetry();
                if (rows == 0)
                {
                    throw new MappingSaveException("Unable to delete reference entity - " + entity.DisplayName);
                }
            }
        }

        /// <summary>
        /// Access path for reference entities: a count by ID selects an insert with a fresh Guid,
        /// or an update under the existing ID.
        /// </summary>
        private void saveMappedEntity_Access(MpcQuery db, MappedReferenceEntityModel entity, Guid? parentEntityId)
        {
            // The -1 start value is replaced by the scalar result before it is used.
            int count = -1;
            string sql = MappingsSqlProvider.GetLoadReferenceEntityByIdSql(true, MappingDirection.Outbound, true, db.IsAccessDb);
            using (OleDbCommand cmd = db.CreateCommand(MappingsSqlProvider.GetCountSql(sql)))
            {
                cmd.Parameters.ExpAddWithValue("@publishSetId", 0);
                // A reference entity not yet saved reaches this point with an empty ID, because
                // this path assigns no ID before the count, so it is counted under Guid.Empty.
                cmd.Parameters.ExpAddWithValue("@entityId", entity.MappedEntityID);
                
                count = (int)cmd.ExecuteScalarWithRetry();
            }

            // In the Access path, when no row is found the entity always gets a new Guid before
            // the insert. Any ID it already carried is replaced.
            if (count == 0)
            {
                entity.MappedEntityID = Guid.NewGuid();
                using (OleDbCommand cmd = MappingsSqlProvider.GetReferenceEntityInsertCommand(db,
                    entity.MappedEntityID, entity.IntegrationType, entity.Type, entity.UseType, entity.MappingKind, entity.Direction, entity.IdAttr, parentEntityId))
                {
                    debugOutputCommandWithParameters("Insert reference entity - " + entity.DisplayName, cmd);

                    int rows = cmd.ExecuteNonQueryWithRetry();
                    if (rows == 0)
                    {
                        throw new MappingSaveException("Unable to insert reference entity - " + entity.DisplayName);
                    }
                }
            }
            else
            {
                // A literal 0 is passed as the final argument of the update.
                using (OleDbCommand cmd = MappingsSqlProvider.GetReferenceEntityUpdateCommand(db,
                    entity.MappedEntityID, entity.IntegrationType, entity.Type, entity.UseType, entity.MappingKind, entity.Direction, entity.IdAttr, parentEntityId, 0))
                {
                    debugOutputCommandWithParameters("Update reference entity - " + entity.DisplayName, cmd);

                    int rows = cmd.ExecuteNonQueryWithRetry();
                    if (rows == 0)
                    {
                        throw new MappingSaveException("Unable to update reference entity - " + entity.DisplayName);
                    }
                }
            }
        }

        // this is the mapped entity collection
        private void saveMappedEntity(MpcQuery db, MappedEntityModel entity)
        {
            // Saves or deletes one outbound entity of a set, then its outbound mappings under the
            // entity's final ID; unlike the reference entity overload, it takes no parent ID.
            if (entity.IsDeleted)
            {
                deleteMappedEntity(db, entity);
            }
            else
            {
                bool isNew = entity.MappedEntityID.IsEmpty();
                // A new ID is assigned before the write. In the Access path it can still be
                // replaced after the existence lookup.
                if (isNew) entity.MappedEntityID = Guid.NewGuid();
                if (!db.IsAccessDb)
                {
                    // The upsert binds publish set 0, the ID and the entity's integration type,
                    // type, kind, direction, use type and ID attribute.
                    using (OleDbCommand cmd = MappingsSqlProvider.GetMappedEntityUpsertCommand(db, 0, entity.MappedEntityID,
                        entity.IntegrationType, entity.Type, entity.MappingKind, entity.Direction, entity.UseType, entity.IdAttr))
                    {
                        debugOutputCommandWithParameters("Save mapped entity - " + entity.DisplayName, cmd);

                        int rows = cmd.ExecuteNonQueryWithRetry();
                        if (rows == 0)
                        {
                            throw new MappingSaveException("Unable to save entity - " + entity.DisplayName);
                        }
                    }
                }
                else
                {
                    saveMappedEntity_Access(db, entity);
                }

                // Outbound mappings are saved under the entity's final ID, which is known only
                // once the entity has been written.
                if (entity.Mappings != null)
                {
                    foreach (var mapping in entity.Mappings.ToArray())
                    {
                        saveMappedOutboundProp(db, mapping, entity.MappedEntityID);
                        if (mapping.IsDeleted)
                            entity.Mappings.Remove(mapping);
                    }
                }
            }
        }

        /// <summary>
        /// Issues one delete command for the entity row by ID; an empty ID returns without touching
        /// the database.
        /// </summary>
        private void deleteMappedEntity(MpcQuery db, MappedEntityModel entity)
        {
            if (entity.MappedEntityID.IsEmpty()) return; // this object was not saved to the database

            using (OleDbCommand cmd = MappingsSqlProvider.GetMappedEntityDeleteCommand(db, 0, entity.MappedEntityID))
            {
                debugOutputCommandWithParameters("Delete entity - " + entity.DisplayName, cmd);

                int rows = cmd.ExecuteNonQueryWithRetry();
                if (rows == 0)
                {
                    throw new MappingSaveException("Unable to entity - " + entity.DisplayName);
                }
            }
        }

        /// <summary>
        /// Access path for outbound entities: looks up the entity's row by ID with a reader rather
        /// than a count, then inserts with a new Guid or updates under the ID that was read.
        /// </summary>
        private void saveMappedEntity_Access(MpcQuery db, MappedEntityModel entity)
        {
            Guid id = Guid.Empty;

            bool isAccessDb = db.IsAccessDb;
            // This path uses db.IsDesignCenterDb() rather than a fixed true when choosing the SQL.
            bool isDesignCenter = db.IsDesignCenterDb();

            string sql = MappingsSqlProvider.GetLoadEntityByIdSql(true, MappingDirection.Outbound, isDesignCenter, isAccessDb);

            using (OleDbCommand cmd = db.CreateCommand(sql))
            {
                cmd.Parameters.ExpAddWithValue("@publishSetId", 0);
                cmd.Parameters.ExpAddWithValue("@entityId", entity.MappedEntityID);
                
                // The reader is disposed once the first row has been examined; only MappedEntityID
                // is read from it.
                using (var reader = cmd.ExecuteReaderWithRetry())
                {
                    if (reader.Read())
                    {
                        int idxMappedEntityId = reader.GetOrdinal("MappedEntityID");
                        id = reader.GetGuid(idxMappedEntityId);
                    }
                }
            }
            // No matching row was found, so a new ID is generated and the entity is inserted.
            // Otherwise the ID read from the database is kept and the entity is updated.
            if (id == Guid.Empty)
            {
                // Example: a new entity first given Guid X by saveMappedEntity finds no row for X,
                // so X is replaced by a second Guid Y and the entity is inserted under Y; its
                // mappings are then saved under Y.
                entity.MappedEntityID = Guid.NewGuid();
                using (OleDbCommand cmd = MappingsSqlProvider.GetMappedEntityInsertCommand(db,
                    entity.MappedEntityID,
                    entity.IntegrationType, entity.Type, entity.UseType, entity.MappingKind, entity.Direction, entity.IdAttr))
                {
                    debugOutputCommandWithParameters("Insert entity - " + entity.DisplayName, cmd);

                    int rows = cmd.ExecuteNonQueryWithRetry();
                    if (rows == 0)
                    {
                        throw new MappingSaveException("Unable to insert entity - " + entity.DisplayName);
                    }
                }
            }
            else
            {
                // The ID read back is the one the lookup matched, so the entity keeps its ID on
                // this path.
                entity.MappedEntityID = id;
                using (OleDbCommand cmd = MappingsSqlProvider.GetMappedEntityUpdateCommand(db,
                    entity.MappedEntityID, entity.IntegrationType, entity.Type, entity.UseType, entity.MappingKind, entity.Direction,
                    entity.IdAttr, 0))
                {
                    debugOutputCommandWithParameters("Update entity - " + entity.DisplayName, cmd);

                    int rows = cmd.ExecuteNonQueryWithRetry();
                    if (rows == 0)
                    {
                        throw new MappingSaveException("Unable to update entity - " + entity.DisplayName);
                    }
                }
            }
        }

        /// <summary>
        /// Saves or deletes one outbound property mapping under mappedEntityId, registering its
        /// environment names before the row is written.
        /// </summary>
        private void saveMappedOutboundProp(MpcQuery db, MappedOutboundPropModel mapping, Guid mappedEntityId)
        {
            if (mapping.IsDeleted)
            {
                deleteMappedOutboundProp(db, mapping);
            }
            else
            {
                // A missing ID is generated here, so both the upsert and the Access existence
                // check work with a real ID.
                if (mapping.MappedOutboundPropID.IsEmpty()) {
                    mapping.MappedOutboundPropID = Guid.NewGuid();
                }

                if (!string.IsNullOrWhiteSpace(mapping.Env))
                {
                    var envs = DelimitedString.Parse(mapping.Env, "|");
                    foreach (var env in envs)
                    {
                        // The same environment registration as for inbound properties applies
                        // here. Blank entries are skipped inside InsertNewEnvironmentName.
                        InsertNewEnvironmentName(env);
                    }
                }

                if (!db.IsAccessDb)
                {
                    // TargetDataType is stored as its enum name, and the three enum settings as
                    // their integer values.
                    using (OleDbCommand cmd = MappingsSqlProvider.GetMappedOutboundPropUpsertCommand(db, 0,
                        mappedEntityId, mapping.MappedOutboundPropID, mapping.TargetAttributeName, mapping.SourcePropID,
                        mapping.TargetDataType.ToString(), mapping.SeriesID, mapping.Env, mapping.MaxLength,
                        mapping.DefaultValue, (int) mapping.MissingBehavior, (int) mapping.ConfigAggregate,
                        (int) mapping.LineAggregate, mapping.RefEntityName, mapping.RefEntitySetName,
                        mapping.IsEnabled, mapping.HostHeaderName))
                    {
                        debugOutputCommandWithParameters("Save outbound mapping - " + mapping.DisplayName, cmd);

                        int rows = cmd.ExecuteNonQueryWithRetry();
                        if (rows == 0)
                        {
                            throw new MappingSaveException("Unable to save outbound mapping - " + mapping.DisplayName);
                        }
                    }
                }
                else saveMappedOutboundProp_Access(db, mapping, mappedEntityId);
            }
        }
        
        /// <summary>
        /// Deletes one outbound mapping row by ID; zero affected rows raises MappingSaveException.
        /// </summary>
        private void deleteMappedOutboundProp(MpcQuery db, MappedOutboundPropModel mapping)
        {
            if (mapping.MappedOutboundPropID.IsEmpty()) return; // this object was not saved to the database

            using (OleDbCommand cmd =
                MappingsSqlProvider.GetMappedOutboundPropDeleteCommand(db, 0, mapping.MappedOutboundPropID))
            {
                debugOutputCommandWithParameters("Delete outbound mapping - " + mapping.DisplayName, cmd);

                int rows = cmd.ExecuteNonQueryWithRetry();
                if (rows == 0)
                {
                    throw new MappingSaveException("Unable to delete outbound mapping - " + mapping.DisplayName);
                }
            }
        }
        
        /// <summary>
        /// Access path for outbound mappings: a count restricted to this entity and mapping ID
        /// picks insert or update.
        /// </summary>
        private void saveMappedOutboundProp_Access(MpcQuery db, MappedOutboundPropModel mapping, Guid mappedEntityId)
        {
            int count;
            bool isAccessDb = db.IsAccessDb;
            // As in the entity save, the SQL flag comes from db.IsDesignCenterDb() here.
            bool isDesignCenter = db.IsDesignCenterDb();

            string sql = MappingsSqlProvider.GetLoadOutboundPropSql(false, false, false, isDesignCenter, isAccessDb);
            // The ID filter is appended to the property query, and its value is supplied as the
            // third positional parameter below.
            sql = sql + " AND [ma].[MappedOutboundPropID] = ?";
            using (OleDbCommand cmd = db.CreateCommand(MappingsSqlProvider.GetCountSql(sql)))
            {
                cmd.Parameters.ExpAddWithValue("@publishSetId", 0);
                cmd.Parameters.ExpAddWithValue("@entityId", mappedEntityId);
                cmd.Parameters.ExpAddWithValue("@mappedOutboundPropId", mapping.MappedOutboundPropID);
                
                count = (int)cmd.ExecuteScalarWithRetry();
            }

            if (count == 0)
            {
                using (OleDbCommand cmd = MappingsSqlProvider.GetMappedOutboundPropInsertCommand(db, mappedEntityId,
                    mapping.MappedOutboundPropID, mapping.TargetAttributeName, mapping.SourcePropID,
                    mapping.TargetDataType.ToString(), mapping.SeriesID, mapping.Env, mapping.MaxLength,
                    mapping.DefaultValue, (int) mapping.MissingBehavior, (int) mapping.ConfigAggregate,
                    (int) mapping.LineAggregate, mapping.RefEntityName, mapping.RefEntitySetName,
                    mapping.IsEnabled, mapping.HostHeaderName))
                {
                    debugOutputCommandWithParameters("Insert OutboundProp - " + mapping.DisplayName, cmd);

                    int rows = cmd.ExecuteNonQueryWithRetry();
                    if (rows == 0)
                    {
                        throw new MappingSaveException("Unable to insert outbound mapping - " + mapping.DisplayName);
                    }
                }
            }
            else
            {
                // Argument order differs from the insert: TargetAttributeName moves after a
                // literal 0 and mappedEntityId, and IsEnabled and HostHeaderName come last.
                using (OleDbCommand cmd = MappingsSqlProvider.GetMappedOutboundPropUpdateCommand(db,
                    mapping.MappedOutboundPropID, mapping.SourcePropID,
                    mapping.TargetDataType.ToString(), mapping.SeriesID, mapping.Env, mapping.MaxLength,
                    mapping.DefaultValue, (int) mapping.MissingBehavior, (int) mapping.ConfigAggregate,
                    (int) mapping.LineAggregate, mapping.RefEntityName, mapping.RefEntitySetName,
                    0, mappedEntityId, mapping.TargetAttributeName, mapping.IsEnabled, mapping.HostHeaderName))
                {
                    debugOutputCommandWithParameters("Insert OutboundProp - " + mapping.DisplayName, cmd);

                    int rows = cmd.ExecuteNonQueryWithRetry();
                    if (rows == 0)
                    {
                        throw new MappingSaveException("Unable to delete outbound mapping - " + mapping.DisplayName);
                    }
                }
            }
        }

        /// <summary>
        /// Debug.WriteLine only has an effect in builds that define DEBUG, but the message string
        /// is assembled on every call.
        /// </summary>
        private void debugOutputCommandWithParameters(string outputMessage, OleDbCommand cmd)
        {
            // The SQL text and the name, type and value of every parameter are written to the
            // debug output.
            string paramString = cmd.Parameters.Count > 0 ? getCmdParamsOutputString(cmd.Parameters) : string.Empty;
            // Layout: two line breaks, the message, the SQL text, a blank line, "Parameters:", one
            // line per parameter, then four line breaks.
            string sqlToDebug = "\r\n\r\n" + outputMessage + "\r\n" + cmd.CommandText + "\r\n\r\nParameters:\r\n" +
                                paramString + "\r\n\r\n\r\n\r\n";
            Debug.WriteLine(sqlToDebug);
        }

        /// <summary>
        /// Each parameter becomes one line in the form name:DbType - value, for example
        /// "pubSetId:Int32 - 0" when Int32 was inferred for the integer 0.
        /// </summary>
        private string getCmdParamsOutputString(OleDbParameterCollection parameters)
        {
            var sb = new StringBuilder();

            foreach (OleDbParameter prm in parameters)
            {
                sb.AppendLine(string.Format("{0}:{1} - {2}", prm.ParameterName, prm.DbType, prm.Value));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Registers one environment name in its own query context; being internal, it can be
        /// called from other classes in the assembly as well as from the save methods here.
        /// </summary>
        internal void InsertNewEnvironmentName(string environment)
        {
            // Blank names are ignored, and names are always stored in upper case.
            if (string.IsNullOrWhiteSpace(environment)) return;
            using (MpcQuery db = initDcDb())
            {
                using (OleDbCommand cmd = db.CreateCommand(MappingsSqlProvider.GetInsertEnvironmentSql(true)))
                {
                    // OleDb ignores parameter names and binds by position, so the same upper-cased
                    // value is supplied once for each placeholder the statement expects.
                    cmd.Parameters.ExpAddWithValue("@environment", environment.ToUpper());
                    // string.ToUpper() without arguments applies the current culture's casing
                    // rules.
                    cmd.Parameters.ExpAddWithValue("@environment", environment.ToUpper());

                    // The affected-row count is not checked.
                    int rows = cmd.ExecuteNonQueryWithRetry();
                }
            }
        }

        #endregion
        /// <summary>
        /// Returns a new MpcQuery that the caller owns and must dispose, which every caller here
        /// does with a using block.
        /// </summary>
        private MpcQuery initDcDb()
        {
            // Every public call opens its own query context on the saved connection and disposes
            // it when the call ends.
            return MpcQuery.InitDcDb(_savedConnection);
        }
    }
}
