/*
 * Builds the SQL text and OLE DB commands that read, insert, update, upsert and delete rows of the
 * mapping tables CT_MappedEntity, CT_MappedInboundProp, CT_MappedOutboundProp and
 * CT_MappedRelationshipKey, along with a few lookup queries on other tables. An isAccessDb flag
 * picks the dialect: no [dbo]. prefix, and IIF instead of CASE. An isOleDb or isUpsertCmd flag
 * picks between positional ? markers and @named placeholders. Command builders take text from the
 * private string builders and add values in the exact order of the ? markers, because OLE DB binds
 * parameters by position. Upsert scripts reuse the same UPDATE and INSERT builders inside a T-SQL
 * transaction with declared variables.
 */
using System;
using System.Data.Common;
using System.Data.OleDb;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.OleDb;
using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;
using Renlerio.Core.Utility;
using static Renlerio.Common.Utility.GuidExt;

namespace Renlerio.MPC.Common.Integration.PropertyMappings
{
    /// <summary>
    /// Builds the SQL text and OLE DB commands used to load and store property mappings.
    /// </summary>
    [System.Runtime.InteropServices.Guid("1068DB43-9A4B-49D5-9D5F-A67C0447E90E")]
    internal static class MappingsSqlProvider
    {

        #region Column Names

        /// <summary>
        /// The db column name for the publish set guid.
        /// </summary>
        internal const string Column_PubSetGuid     = "PublishSetGUID";

        /// <summary>
        /// The db column name for the source prop.
        /// </summary>
        internal const string Column_SourceProp = "SourceProp";

        /// <summary>
        /// The db column name for the host data type.
        /// </summary>
        internal const string Column_HostDataType = "HostDataType";

        /// <summary>
        /// The db column name for the field length.
        /// </summary>
        internal const string Column_FieldLength = "FieldLength";

        /// <summary>
        /// The db column name for the ref entity type.
        /// </summary>
        internal const string Column_RefEntityType = "RefEntityType";

        /// <summary>
        /// The db column name for the summarize flag.
        /// </summary>
        internal const string Column_Summarize = "Summarize";

        /// <summary>
        /// The db column name for the entity type.
        /// </summary>
        internal const string Column_EntityType = "EntityType";

        /// <summary>
        /// The db column name for the field name.
        /// </summary>
        internal const string Column_FieldName = "FieldName";

        /// <summary>
        /// The db column name for the data type.
        /// </summary>
        internal const string Column_DataType = "DataType";

        /// <summary>
        /// The db column name for the format.
        /// </summary>
        internal const string Column_Format = "Format";

        /// <summary>
        /// The db column name for the attribute of.
        /// </summary>
        internal const string Column_AttributeOf = "AttributeOf";

        /// <summary>
        /// The db column name for the default value.
        /// </summary>
        internal const string Column_DefaultValue = "DefaultValue";

        /// <summary>
        /// The db column name for the nullability.
        /// </summary>
        internal const string Column_Nullability = "Nullability";

        /// <summary>
        /// The db column name for the prop id.
        /// </summary>
        internal const string Column_PropID                 = "PropID";

        /// <summary>
        /// The db column name for the mapped inbound prop id.
        /// </summary>
        internal const string Column_MappedInboundPropID    = "MappedInboundPropID";

        /// <summary>
        /// The db column name for the attr name.
        /// </summary>
        internal const string Column_AttrName               = "AttributeName";

        /// <summary>
        /// The db column name for the is enabled flag.
        /// </summary>
        internal const string Column_IsEnabled              = "IsEnabled";

        /// <summary>
        /// The db column name for the entity use type.
        /// </summary>
        internal const string Column_EntityUseType          = "EntityUseType";

        /// <summary>
        /// The db column name for the environments.
        /// </summary>
        internal const string Column_Env                    = "Environments";

        /// <summary>
        /// The db column name for the mapped entity id.
        /// </summary>
        internal const string Column_MappedEntityID         = "MappedEntityID";

        /// <summary>
        /// The db column name for the parent entity id.
        /// </summary>
        internal const string Column_ParentEntityID         = "ParentEntityID";

        /// <summary>
        /// The db column name for the series id.
        /// </summary>
        internal const string Column_SeriesID               = "SeriesID";
        

        /// <summary>
        /// The db column name for the id attr.
        /// </summary>
        internal const string Column_IdAttr                 = "IdAttr";

        /// <summary>
        /// The db column name for the mapping kind.
        /// </summary>
        internal const string Column_MappingKind            = "MappingKind";

        /// <summary>
        /// The db column name for the direction.
        /// </summary>
        internal const string Column_Direction              = "Direction";

        /// <summary>
        /// The db column name for the publish set id.
        /// </summary>
        internal const string Column_PublishSetID           = "PublishSetID";

        /// <summary>
        /// The db column name for the integration type.
        /// </summary>
        internal const string Column_IntegrationType        = "IntegrationType";

        /// <summary>
        /// The db column name for the key name.
        /// </summary>
        internal const string Column_KeyName                = "KeyName";

        /// <summary>
        /// The db column name for the target attribute name.
        /// </summary>
        internal const string Column_TargetAttributeName    = "TargetAttributeName";


        /// <summary>
        /// The db column name for the mapped outbound prop id.
        /// </summary>
        internal const string Column_MappedOutboundPropID   = "MappedOutboundPropID";

        /// <summary>
        /// The db column name for the source prop id.
        /// </summary>
        internal const string Column_SourcePropID           = "SourcePropID";

        /// <summary>
        /// The db column name for the target data type.
        /// </summary>
        internal const string Column_TargetDataType         = "TargetDataType";

        /// <summary>
        /// The db column name for the max length.
        /// </summary>
        internal const string Column_MaxLength              = "MaxLength";

        /// <summary>
        /// The db column name for the missing behavior.
        /// </summary>
        internal const string Column_MissingBehavior        = "MissingBehavior";

        /// <summary>
        /// The db column name for the config aggregate.
        /// </summary>
        internal const string Column_ConfigAggregate        = "ConfigAggregate";

        /// <summary>
        /// The db column name for the line aggregate.
        /// </summary>
        internal const string Column_LineAggregate          = "LineAggregate";

        /// <summary>
        /// The db column name for the ref entity name.
        /// </summary>
        internal const string Column_RefEntityName          = "RefEntityName";

        /// <summary>
        /// The db column name for the ref entity set name.
        /// </summary>
        internal const string Column_RefEntitySetName       = "RefEntitySetName";

        /// <summary>
        /// The db column name for the host header name.
        /// </summary>
        internal const string Column_HostHeaderName          = "HostHeaderName";

        /// <summary>
        /// The db column name for the type condition.
        /// </summary>
        internal const string Column_TypeCondition          = "TypeCondition";

        /// <summary>
        /// The db column name for the mapped relationship key id.
        /// </summary>
        internal const string Column_MappedRelationshipKeyID = "MappedRelationshipKeyID";

        /// <summary>
        /// The db column name for the target attribute.
        /// </summary>
        internal const string Column_TargetAttr = "TargetAttribute";

        /// <summary>
        /// The db column name for the source attribute.
        /// </summary>
        internal const string Column_SourceAttr = "SourceAttribute";

        #endregion

        #region Parameter Names
        /// <summary>
        /// The param name for the publish set id.
        /// </summary>
        internal const string Param_PublishSetId             = "@publishSetId";

        /// <summary>
        /// The param name for the integration type.
        /// </summary>
        internal const string Param_IntegrationType          = "@integrationType";

        /// <summary>
        /// The param name for the entity type.
        /// </summary>
        internal const string Param_EntityType               = "@entityType";

        /// <summary>
        /// The param name for the entity use type.
        /// </summary>
        internal const string Param_EntityUseType            = "@entityUseType";

        /// <summary>
        /// The param name for the mapping kind.
        /// </summary>
        internal const string Param_MappingKind              = "@mappingKind";

        /// <summary>
        /// The param name for the series id.
        /// </summary>
        internal const string Param_SeriesId                 = "@seriesId";

        /// <summary>
        /// The param name for the environment.
        /// </summary>
        internal const string Param_Environment              = "@environment";

        /// <summary>
        /// The param name for the mapped entity id.
        /// </summary>
        internal const string Param_MappedEntityId           = "@entityId";

        /// <summary>
        /// The param name for the parent entity id.
        /// </summary>
        internal const string Param_ParentEntityId           = "@parentEntityId";

        /// <summary>
        /// The param name for the mapped relationship key id.
        /// </summary>
        internal const string Param_MappedRelationshipKeyID  = "@mappedRelationshipKeyId";

        /// <summary>
        /// The param name for the mapped inbound prop id.
        /// </summary>
        internal const string Param_MappedInboundPropID      = "@mappedInboundPropId";


        /// <summary>
        /// The param name for the mapped outbound prop id.
        /// </summary>
        internal const string Param_MappedOutboundPropID     = "@mappedOutboundPropId";


        /// <summary>
        /// The param name for the prop id.
        /// </summary>
        internal const string Param_PropID     = "@propId";

        #endregion
        /// <summary>
        /// Returns the prefix placed directly before a bracketed table name. Access has no schemas,
        /// so its names stay bare, as in [CT_Series]. On SQL Server the same name becomes
        /// [dbo].[CT_Series]. The trailing dot is part of the returned text, so callers must not
        /// add their own separator.
        /// </summary>
        private static string getSchemaQualifier(bool isAccessDb)
        {
            return isAccessDb ? string.Empty : "[dbo].";
        }

        #region Object SQL Methods
        /// <summary>
        /// Resolves the dialect prefix and hands off to getHeaderPropSql. The header name becomes
        /// the start of a column name, so a header name of "X" selects [hp].[XFieldName].
        /// </summary>
        internal static string GetHeaderMappingsSql(bool isAccessDb, string headerName)
        {
            var schemaQualifier = getSchemaQualifier(isAccessDb);
            var sql             = getHeaderPropSql(headerName, schemaQualifier, isAccessDb);

            return sql;
        }

        /// <summary>
        /// Resolves the dialect prefix and hands off to getReferenceSql. The reference name becomes
        /// the start of a column name, so a reference name of "X" selects [mp].[XFieldName].
        /// </summary>
        internal static string GetReferenceMappingsSql(bool isAccessDb, string referenceName)
        {
            var schemaQualifier = getSchemaQualifier(isAccessDb);
            var sql             = getReferenceSql(referenceName, schemaQualifier, isAccessDb);

            return sql;
        }

        /// <summary>
        /// Lists every SeriesID in CT_Series. There is no WHERE clause, so the query needs no
        /// parameters.
        /// </summary>
        internal static string GetSeriesQuerySql(bool isAccessDb)
        {
            return $"SELECT [SeriesID] {Environment.NewLine}FROM { getSchemaQualifier(isAccessDb) }[CT_Series]";
        }

        /// <summary>
        /// Aliases the PublishSetGUID column as [PublishSetGuid] so readers can rely on one fixed
        /// spelling. There is no filter, so every publish set row is returned.
        /// </summary>
        internal static string GetPublishSetSql(bool isAccessDb)
        {
            return $"SELECT [{ Column_PubSetGuid }] AS [PublishSetGuid] FROM { getSchemaQualifier(isAccessDb) }[CT_PublishSet]";
        }

        /// <summary>
        /// Selects inbound property rows for one publish set and one prop id. Its two placeholders
        /// are filled in that order: publish set id first, then prop id.
        /// </summary>
        internal static string GetSelectInboundPropSql(bool isAccessDb)
        {
            string sql = $"SELECT [{ Column_MappedInboundPropID }], [{ Column_PropID }], [{ Column_DataType }], [{ Column_AttrName }], [{ Column_IsEnabled }], [{ Column_Format }], [{ Column_DefaultValue }], [{ Column_Env }], [{ Column_Nullability }] FROM { getSchemaQualifier(isAccessDb) }[CT_MappedInboundProp] WHERE [{ Column_PublishSetID }] = { (isAccessDb ? Param_PublishSetId : "?") } AND [{ Column_PropID }] = { (isAccessDb ? Param_PropID : "?") }";

            return sql;
        }

        /// <summary>
        /// Wraps any query as a derived table and counts its rows. SQL Server requires an alias on
        /// a derived table, so [T1] must stay. Any placeholders in the inner query stay in place,
        /// so the count needs the same parameter values, in the same order, as the inner query. For
        /// example, "SELECT 1" becomes "SELECT COUNT(*) AS [Count] FROM ( SELECT 1 ) AS [T1]",
        /// which returns 1.
        /// </summary>
        internal static string GetCountSql(string sqlInner)
        {
            string sql = $"SELECT COUNT(*) AS [Count] FROM ( { sqlInner } ) AS [T1]";

            return sql;
        }

        #endregion

        #region private SQL Query Methods
        /// <summary>
        /// Lists CRM property mappings for one reference. Only CT_CRMProp rows whose
        /// reference-specific field name is set are returned. The inner join to CT_Property drops
        /// any mapping whose PropID has no matching property row. Each row supplies the field name,
        /// the source prop, the host data type, and the length and entity type, normalised to NULL
        /// when empty.
        /// </summary>
        private static string getReferenceSql(string referenceName, string schemaQualifier, bool isAccessDb)
        {
            // Doubling ] keeps a name that contains ] inside its bracketed identifier, so "a]b"
            // yields [mp].[a]]bFieldName]. A null name interpolates as empty text and gives
            // [mp].[FieldName].
            referenceName = referenceName?.Replace("]", "]]");

            // A FieldLength of zero or less is turned into NULL, while a positive length passes
            // through, so 0 gives NULL and 40 gives 40. An empty HostEntityType also becomes NULL.
            // Access tests this with > '', while SQL Server uses LEN, which ignores trailing
            // blanks, so an all-blank value is NULL there too. The two dialects differ only in IIF
            // versus CASE.
            string sql = $@" SELECT [mp].[{ referenceName }FieldName] AS [{ Column_FieldName }],
 [mp].[PropID] AS [{ Column_SourceProp }],
 [mp].[HostType] AS [{ Column_HostDataType }],
{ (isAccessDb ? " IIF([mp].[FieldLength] > 0, [mp].[FieldLength], NULL) AS [FieldLength]," : " CASE WHEN [mp].[FieldLength] > 0 THEN [mp].[FieldLength] ELSE NULL END AS [FieldLength]," + Environment.NewLine) }
{ (isAccessDb ? " IIF([mp].[HostEntityType] > '', [mp].[HostEntityType], NULL) AS [RefEntityType]" : " CASE WHEN LEN([mp].[HostEntityType]) > 0 THEN [mp].[HostEntityType] ELSE NULL END AS [RefEntityType]" + Environment.NewLine) }
 FROM { schemaQualifier }[CT_CRMProp] AS [mp]
 INNER JOIN { schemaQualifier }[CT_Property] AS [p] ON [mp].[PropID] = [p].[PropID]
 WHERE [mp].[{ referenceName }FieldName] IS NOT NULL";

            return sql;
        }
        
        /// <summary>
        /// Lists header field mappings per series. CT_HeaderProp is joined to CT_SeriesHeaderProp
        /// on FieldName, so a header field yields one row for each series row that names it. The
        /// source prop comes from the series table's SourcePropID. Header fields that have no
        /// series row, or whose series row has no SourcePropID, are left out.
        /// </summary>
        private static string getHeaderPropSql(string headerName, string schemaQualifier, bool isAccessDb)
        {
            // On SQL Server the joined FieldName values are compared case- and
            // accent-insensitively, so "Total" matches "TOTAL". Access gets no collation clause.
            var collation   = isAccessDb ? string.Empty : "COLLATE Latin1_General_CI_AI";

            // Doubling ] keeps a header name that contains ] inside the bracketed column
            // identifier. A null name interpolates as empty text.
            headerName = headerName?.Replace("]", "]]");

            // Summarize and SeriesID are passed through unchanged. FieldLength and RefEntityType
            // get the same empty-to-NULL handling as in getReferenceSql. Every select item except
            // the last ends with a comma, which includes the two dialect branches, so new columns
            // must keep that pattern.
            string sql = $@" SELECT [hp].[{ headerName }FieldName] AS [{ Column_FieldName }], {Environment.NewLine} [shp].[SourcePropID] AS [{ Column_SourceProp }], {Environment.NewLine}
 [hp].[HostType] AS [{ Column_HostDataType }], {Environment.NewLine}
{ (isAccessDb ? " IIF([hp].[FieldLength] > 0, [hp].[FieldLength], NULL) AS [FieldLength], " : " CASE WHEN [hp].[FieldLength] > 0 THEN [hp].[FieldLength] ELSE NULL END AS [FieldLength], " + Environment.NewLine) }
{ (isAccessDb ? " IIF([hp].[HostEntityType] > '', [hp].[HostEntityType], NULL) AS [RefEntityType], " : " CASE WHEN LEN([hp].[HostEntityType]) > 0 THEN [hp].[HostEntityType] ELSE NULL END AS [RefEntityType], " + Environment.NewLine) }
 [hp].[Summarize] AS [{ Column_Summarize }], {Environment.NewLine}
 [shp].[SeriesID] AS [{ Column_SeriesID }] {Environment.NewLine}
 FROM { schemaQualifier }[CT_HeaderProp] [hp] {Environment.NewLine}
 INNER JOIN { schemaQualifier }[CT_SeriesHeaderProp] [shp] ON [shp].[{ Column_FieldName }] = [hp].[{ Column_FieldName }] { collation } {Environment.NewLine} 
 WHERE [{ headerName }FieldName] IS NOT NULL AND [shp].[{ Column_SourcePropID }] IS NOT NULL ";

            return sql;
        }

        /// <summary>
        /// Reads every context property row. TypeData is renamed to DataType and TestData to
        /// DefaultValue, so callers can read these rows with the same column constants used for
        /// inbound property rows. Nullability is aliased to its own name, which fixes the spelling
        /// of the result column.
        /// </summary>
        internal static string GetContextPropertySql(bool isAccessDb)
        {
            string sql = $@"
SELECT [{ Column_EntityType }]
      ,[{ Column_FieldName }]
      ,[TypeData] AS [{ Column_DataType }]
      ,[{ Column_Format }]
      ,[{ Column_AttributeOf }]
      ,[TestData] AS [{ Column_DefaultValue }]
      ,[{ Column_Nullability }] AS [{ Column_Nullability }]
  FROM {  getSchemaQualifier(isAccessDb) }[CT_ContextProp]";

            return sql;
        }
        #endregion

        /// <summary>
        /// ADO.NET sends SQL NULL only when a parameter's value is DBNull.Value, not when it is
        /// null. This overload swaps a null reference for DBNull.Value and returns any other value
        /// unchanged, so null gives DBNull.Value and "abc" stays "abc".
        /// </summary>
        internal static object CheckDbNull(object value)
        {
            return value ?? DBNull.Value;
        }

        /// <summary>
        /// Arguments typed int? or Guid? bind to this overload rather than the object one. If a
        /// value is present, it is boxed through the object overload; if not, DBNull.Value is
        /// returned. So a maxLength of 255 becomes a boxed 255, and a missing maxLength becomes
        /// DBNull.Value.
        /// </summary>
        internal static object CheckDbNull<T>(Nullable<T> value) where T : struct
        {
            return value.HasValue ? CheckDbNull(value.Value) : DBNull.Value;
        }

        #region UPSERT SQL Methods

        /// <summary>
        /// Builds a single SQL Server script that updates the inbound property row if it exists and
        /// inserts it otherwise. The eleven values are added in the same order as the SET ... = ?
        /// lines of getMappedInboundPropUpsertSql. OLE DB binds by position, so the names passed
        /// here do not control which variable gets which value. Any change to the DECLARE/SET list
        /// must be repeated here in the same order.
        /// </summary>
        internal static OleDbCommand GetMappedInboundPropUpsertCommand(MpcQuery db,
                                                                       int pubSetId,
                                                                       Guid entityId,
                                                                       Guid mappedInboundPropId,
                                                                       string propId,
                                                                       string dataType,
                                                                       string attributeName,
                                                                       string format,
                                                                       string defaultValue,
                                                                       string environment,
                                                                       int nullability,
                                                                       bool isEnabled)
        {
            OleDbCommand cmd;

            // The script text uses T-SQL variables, table hints and a hard-coded [dbo]. prefix,
            // whatever db.IsAccessDb reports.
            cmd = db.CreateCommand(getMappedInboundPropUpsertSql());
            cmd.Parameters.ExpAddWithValue("pubSetId",            pubSetId);
            cmd.Parameters.ExpAddWithValue("mappedEntityId",      entityId);
            cmd.Parameters.ExpAddWithValue("mappedInboundPropId", mappedInboundPropId);
            cmd.Parameters.ExpAddWithValue("propId",              propId);
            cmd.Parameters.ExpAddWithValue("dataType",            dataType);
            cmd.Parameters.ExpAddWithValue("attrName",            attributeName);
            // Format, default value and environment are optional, so a null string is sent as SQL
            // NULL. Data type and attribute name are sent as given.
            cmd.Parameters.ExpAddWithValue("format",              CheckDbNull(format));
            cmd.Parameters.ExpAddWithValue("defaultValue",        CheckDbNull(defaultValue));
            cmd.Parameters.ExpAddWithValue("env",                 CheckDbNull(environment));
            cmd.Parameters.ExpAddWithValue("nullability",         CheckDbNull(nullability));
            cmd.Parameters.ExpAddWithValue("isEnabled",           isEnabled);

            return cmd;
        }

        /// <summary>
        /// Relationships are stored as rows of CT_MappedEntity, keyed by publish set and
        /// MappedEntityID. The nine values follow the SET order of getRelationshipUpsertSql. A
        /// parentEntityId with no value becomes NULL, so when the row already exists, the UPDATE
        /// branch clears its ParentEntityID.
        /// </summary>
        internal static OleDbCommand GetMappedRelationshipUpsertCommand(MpcQuery db,
                                                                        int pubSetId,
                                                                        Guid entityId,
                                                                        string integrationType,
                                                                        string entityType,
                                                                        string entityUseType,
                                                                        string typeCondition,
                                                                        int direction,
                                                                        Guid? parentEntityId,
                                                                        MappingKind mappingKind)
        {
            OleDbCommand cmd;

            cmd = db.CreateCommand(getRelationshipUpsertSql());
            cmd.Parameters.ExpAddWithValue("pubSetId",       pubSetId);
            cmd.Parameters.ExpAddWithValue("mappedEntityId", entityId);
            cmd.Parameters.ExpAddWithValue("integrationType", integrationType);
            cmd.Parameters.ExpAddWithValue("entityType",      entityType);
            cmd.Parameters.ExpAddWithValue("entityUseType",   CheckDbNull(entityUseType));
            cmd.Parameters.ExpAddWithValue("typeCondition",   CheckDbNull(typeCondition));
            cmd.Parameters.ExpAddWithValue("parentEntityId",  CheckDbNull(parentEntityId));
            cmd.Parameters.ExpAddWithValue("direction",       direction);
            cmd.Parameters.ExpAddWithValue("mappingKind",      mappingKind);

            return cmd;
        }

        /// <summary>
        /// Upserts one relationship key, keyed by publish set, entity and key id. keyAttr is stored
        /// in TargetAttribute and valueAttr in SourceAttribute. The six values follow the SET order
        /// of getRelationshipKeyUpsertSql: publish set, entity, key id, name, target attribute,
        /// source attribute.
        /// </summary>
        internal static OleDbCommand GetRelationshipKeyUpsertCommand(MpcQuery db,
                                                                     int pubSetId,
                                                                     Guid entityId,
                                                                     Guid relationshipKeyId,
                                                                     string name,
                                                                     string keyAttr,
                                                                     string valueAttr)
        {
            OleDbCommand cmd;

            cmd = db.CreateCommand(getRelationshipKeyUpsertSql());
            cmd.Parameters.ExpAddWithValue("pubSetId",            pubSetId);
            cmd.Parameters.ExpAddWithValue("mappedEntityId",      entityId);
            cmd.Parameters.ExpAddWithValue("mappedRelKeyId",      relationshipKeyId);
            cmd.Parameters.ExpAddWithValue("keyName",             name);
            cmd.Parameters.ExpAddWithValue("targetAttr",           keyAttr);
            cmd.Parameters.ExpAddWithValue("sourceAttr",          valueAttr);

            return cmd;
        }

        internal static OleDbCommand GetMappedEntityUpsertCommand(MpcQuery db,
                                                                  int pubSetId,
                                                                  Guid entityId,
                                                                  string integrationType,
                                                                  string entityType,
                                                                  MappingKind mappingKind,
                                                                  int direction,
                                                                  string entityUseType,
                                                                  string idAttr)
        {
            OleDbCommand cmd;

            cmd = db.CreateCommand(getMappedEntityUpsertSql(false));
            cmd.Parameters.ExpAddWithValue("pubSetId",       pubSetId);
            cmd.Parameters.ExpAddWithValue("mappedEntityId", entityId);
            cmd.Parameters.ExpAddWithValue("integrationType", integrationType);
            cmd.Parameters.ExpAddWithValue("entityType",      entityType);
            cmd.Parameters.ExpAddWithValue("mappingKind",      (int)mappingKind);
            cmd.Parameters.ExpAddWithValue("direction",       direction);
            cmd.Parameters.ExpAddWithValue("entityUseType",   CheckDbNull(entityUseType));
            cmd.Parameters.ExpAddWithValue("idAttr",          CheckDbNull(idAttr));

            return cmd;
        }

        /// <summary>
        /// Upserts an entity that may have a parent. The parent id is written only when one is
        /// given.
        /// </summary>
        internal static OleDbCommand GetReferenceEntityUpsertCommand(MpcQuery db, 
                                                                     int pubSetId,
                                                                     Guid entityId,
                                                                     string entityType,
                                                                     string integrationType,
                                                                     MappingKind mappingKind,
                                                                     int direction,
                                                                     Guid? parentEntityId,
                                                                     string entityUseType,
                                                                     string idAttr) 
        {
            // HasValue alone does not decide this. A value for which IsEmpty() is true is treated
            // the same as no value, so the parent column is left out.
            var hasParentEntityId = parentEntityId.HasValue && !parentEntityId.Value.IsEmpty();

            // One flag drives both the script and the parameter list. When the flag is true, the
            // script gains a SET @parentEntityId = ? line right after the direction line, and the
            // parent value below is added right after direction. If the two disagree, every later
            // value shifts by one position.
            var cmd = db.CreateCommand(getMappedEntityUpsertSql(hasParentEntityId));
            cmd.Parameters.ExpAddWithValue("pubSetId", pubSetId);
            cmd.Parameters.ExpAddWithValue("mappedEntityId",  entityId);
            cmd.Parameters.ExpAddWithValue("integrationType", integrationType);
            cmd.Parameters.ExpAddWithValue("entityType",      entityType);
            cmd.Parameters.ExpAddWithValue("mappingKind",     (int)mappingKind);
            cmd.Parameters.ExpAddWithValue("direction",       direction);

            // Added only when the script contains the extra parent marker, which keeps the count
            // of values equal to the count of ? markers.
            if (hasParentEntityId)
                cmd.Parameters.ExpAddWithValue("parentEntityId",   CheckDbNull(parentEntityId));
            
            cmd.Parameters.ExpAddWithValue("entityUseType",    CheckDbNull(entityUseType));
            cmd.Parameters.ExpAddWithValue("idAttr",           CheckDbNull(idAttr));

            return cmd;
        }

        /// <summary>
        /// Upserts one outbound property mapping. Its seventeen values follow the SET order of
        /// getMappedOutboundPropUpsertSql, and name is stored in TargetAttributeName. The series id
        /// and the environments are matched elsewhere as '|'-separated lists by
        /// GetLoadOutboundPropSql. A null optional value is stored as NULL, both on insert and when
        /// an existing row is updated.
        /// </summary>
        internal static OleDbCommand GetMappedOutboundPropUpsertCommand(MpcQuery db,
                                                                        int pubSetId,
                                                                        Guid entityId,
                                                                        Guid mappedAttrId,
                                                                        string name,
                                                                        string sourcePropId,
                                                                        string targetDataType,
                                                                        string seriesId,
                                                                        string env,
                                                                        int? maxLength,
                                                                        string defaultValue,
                                                                        int? missingBehavior,
                                                                        int? configAggregate,
                                                                        int? lineAggregate,
                                                                        string refEntityName,
                                                                        string refEntitySetName,
                                                                        bool isEnabled,
                                                                        string hostHeaderName)
        {
            OleDbCommand cmd;

            cmd = db.CreateCommand(getMappedOutboundPropUpsertSql());
            cmd.Parameters.ExpAddWithValue("pubSetId",            pubSetId);
            cmd.Parameters.ExpAddWithValue("entityId",            entityId);
            cmd.Parameters.ExpAddWithValue("mappedAttrId",        mappedAttrId);
            cmd.Parameters.ExpAddWithValue("name",                name);
            cmd.Parameters.ExpAddWithValue("sourcePropId",        sourcePropId);
            cmd.Parameters.ExpAddWithValue("targetDataType",      targetDataType);
            cmd.Parameters.ExpAddWithValue("seriesId",            CheckDbNull(seriesId));
            cmd.Parameters.ExpAddWithValue("env",                 CheckDbNull(env));
            cmd.Parameters.ExpAddWithValue("maxLength",           CheckDbNull(maxLength));
            cmd.Parameters.ExpAddWithValue("defaultValue",        CheckDbNull(defaultValue));
            cmd.Parameters.ExpAddWithValue("missingBehavior",     CheckDbNull(missingBehavior));
            cmd.Parameters.ExpAddWithValue("configAggregate",     CheckDbNull(configAggregate));
            cmd.Parameters.ExpAddWithValue("lineAggregate",       CheckDbNull(lineAggregate));
            cmd.Parameters.ExpAddWithValue("refEntityName",       CheckDbNull(refEntityName));
            cmd.Parameters.ExpAddWithValue("refEntitySetName",    CheckDbNull(refEntitySetName));
            cmd.Parameters.ExpAddWithValue("isEnabled",           isEnabled);
            cmd.Parameters.ExpAddWithValue("hostHeaderName",      CheckDbNull(hostHeaderName));

            return cmd;
        }

        private static string getMappedInboundPropUpsertSql()
        {
            // UPDLOCK with SERIALIZABLE makes the existence check hold a key-range update lock
            // until COMMIT. Two concurrent upserts of the same key therefore run one after the
            // other instead of both seeing no row and both inserting.
            return $@"
BEGIN TRANSACTION

DECLARE @pubSetId             int;
DECLARE @mappedEntityId       uniqueidentifier;
DECLARE @mappedInboundPropId  uniqueidentifier;
DECLARE @propId               nvarchar(255);
DECLARE @dataType             nvarchar(10);
DECLARE @attrName             nvarchar(MAX);
DECLARE @format               nvarchar(255);
DECLARE @defValue             nvarchar(255);
DECLARE @env                  nvarchar(255);
DECLARE @nullability          int;
DECLARE @isEnabled            bit;
 
SET @pubSetId            = ?;
SET @mappedEntityId      = ?;
SET @mappedInboundPropId = ?;
SET @propId              = ?;
SET @dataType            = ?;
SET @attrName            = ?;
SET @format              = ?;
SET @defValue            = ?;
SET @env                 = ?;
SET @nullability         = ?;
SET @isEnabled           = ?;

IF EXISTS (SELECT [{ Column_PropID }] FROM [dbo].[CT_MappedInboundProp] WITH (UPDLOCK,SERIALIZABLE) WHERE [{ Column_PublishSetID }] = @pubSetId AND [{ Column_MappedEntityID }] = @mappedEntityId AND [{ Column_MappedInboundPropID }] = @mappedInboundPropID)
BEGIN
{ getMappedInboundPropUpdateSql(false, true) }
END
ELSE
BEGIN
{ getMappedInboundPropInsertSql(false, true) }
END
COMMIT TRANSACTION";
        }

        /// <summary>
        /// Builds the relationship upsert script. The existence check matches only publish set and
        /// MappedEntityID in CT_MappedEntity, so an entity row with that id is overwritten with
        /// relationship values. The UPDATE and INSERT bodies come from the relationship builders in
        /// variable mode.
        /// </summary>
        private static string getRelationshipUpsertSql()
        {
            // The nine SET @var = ? lines fix the order in which
            // GetMappedRelationshipUpsertCommand must add its values. The lock hints on the check
            // serialise concurrent upserts of the same key until COMMIT.
            return $@"
BEGIN TRANSACTION

DECLARE @pubSetId               int              ;
DECLARE @mappedEntityId         uniqueidentifier ;
DECLARE @integrationType        nvarchar(255)    ;
DECLARE @entityType             nvarchar(255)    ;
DECLARE @entityUseType          nvarchar(255)    ;
DECLARE @typeCondition          nvarchar(max)    ;
DECLARE @parentEntityId         uniqueidentifier ;
DECLARE @direction              int              ;
DECLARE @mappingKind            int              ;

SET @pubSetId               = ?;
SET @mappedEntityId         = ?;
SET @integrationType        = ?;
SET @entityType             = ?;
SET @entityUseType          = ?;
SET @typeCondition          = ?;
SET @parentEntityId         = ?;
SET @direction              = ?;
SET @mappingKind            = ?;

IF EXISTS (SELECT [{ Column_MappedEntityID }] FROM [dbo].[CT_MappedEntity] WITH ( UPDLOCK,SERIALIZABLE ) WHERE [{ Column_PublishSetID }] = @pubSetId AND [{ Column_MappedEntityID }] = @mappedEntityId)
BEGIN
{ getRelationshipUpdateSql(false, true) }
END
ELSE
BEGIN
{ getRelationshipInsertSql(false, true) }
END
COMMIT TRANSACTION";
        }

        /// <summary>
        /// Builds the relationship key upsert script. A row matches on publish set, entity and key
        /// id, so the same key id under another entity is treated as a different row.
        /// </summary>
        private static string getRelationshipKeyUpsertSql()
        {
            // The six SET lines fix the value order: publish set, entity, key id, key name, target
            // attribute, source attribute. The lock hints hold the checked key range until COMMIT,
            // so concurrent upserts of one key cannot both insert.
            return $@"
BEGIN TRANSACTION

DECLARE @pubSetId             int              ;
DECLARE @mappedEntityId       uniqueidentifier ;
DECLARE @mappedRelKeyId       uniqueidentifier ;
DECLARE @keyName              nvarchar(255)    ;
DECLARE @targetAttr            nvarchar(255)    ;
DECLARE @sourceAttr           nvarchar(255)    ;

SET @pubSetId         = ?;
SET @mappedEntityId   = ?;
SET @mappedRelKeyId   = ?;
SET @keyName          = ?;
SET @targetAttr        = ?;
SET @sourceAttr       = ?;

IF EXISTS (SELECT [{ Column_MappedRelationshipKeyID }] FROM [dbo].[CT_MappedRelationshipKey] WITH ( UPDLOCK,SERIALIZABLE ) WHERE [{ Column_PublishSetID }] = @pubSetId AND [{ Column_MappedEntityID }] = @mappedEntityId AND [{ Column_MappedRelationshipKeyID }] = @mappedRelKeyId)
BEGIN
{ getRelationshipKeyUpdateSql(false, true) }
END
ELSE
BEGIN
{ getRelationshipKeyInsertSql(false, true) }
END
COMMIT TRANSACTION";
        }

        private static string getMappedEntityUpsertSql(bool hasParentEntityId)
        {
            // The row matches on publish set and MappedEntityID. The SET order here is publish
            // set, entity, integration type, entity type, mapping kind, direction, optional
            // parent, use type, id attribute, and both entity upsert command builders follow it.
            return $@"
BEGIN TRANSACTION

DECLARE @pubSetId        int;
DECLARE @mappedEntityId  uniqueidentifier;
DECLARE @integrationType nvarchar(255);
DECLARE @entityType      nvarchar(255);
DECLARE @mappingKind      int;
DECLARE @direction       int;
{ (hasParentEntityId ? $"DECLARE @parentEntityId  uniqueidentifier;" : string.Empty) }
DECLARE @entityUseType   nvarchar(255);
DECLARE @idAttr          nvarchar(255);
 
SET @pubSetId        = ?;
SET @mappedEntityId  = ?;
SET @integrationType = ?;
SET @entityType      = ?;
SET @mappingKind      = ?;
SET @direction       = ?;
{ (hasParentEntityId ? $"SET @parentEntityId  = ?;" : string.Empty) }
SET @entityUseType   = ?;
SET @idAttr          = ?; 

IF EXISTS ( SELECT [{ Column_MappedEntityID }] 
            FROM [dbo].[CT_MappedEntity] WITH (UPDLOCK,SERIALIZABLE) 
            WHERE [{ Column_PublishSetID }] = @pubSetId AND [{ Column_MappedEntityID }] = @mappedEntityId )
BEGIN
{ getMappedEntityUpdateSql(false, hasParentEntityId, true) }
END
ELSE
BEGIN
{ getMappedEntityInsertSql(false, hasParentEntityId, true) }
END
COMMIT TRANSACTION


OUTPUT SELECT [{ Column_MappedEntityID }] 
       FROM [dbo].[CT_MappedEntity] 
       WHERE [{ Column_PublishSetID }] = @pubSetId AND [{ Column_MappedEntityID }] = @mappedEntityId
";
        }

        private static string getMappedOutboundPropUpsertSql()
        {
            // The seventeen SET lines fix the value order used by
            // GetMappedOutboundPropUpsertCommand. The row matches on publish set, entity and
            // outbound property id, under the same lock hints as the other upserts.
            return $@"
BEGIN TRANSACTION

DECLARE @pubSetId             int;
DECLARE @entityId             uniqueidentifier;
DECLARE @mappedAttrId         uniqueidentifier;
DECLARE @targetAttributeName  nvarchar(255);
DECLARE @sourcePropId         nvarchar(255);
DECLARE @targetDataType       nvarchar(50);
DECLARE @seriesId             nvarchar(2048);
DECLARE @env                  nvarchar(255);
DECLARE @maxLength            int;
DECLARE @defValue             nvarchar(255);
DECLARE @missingBehavior      int;
DECLARE @configAggregate      int;
DECLARE @lineAggregate        int;
DECLARE @refEntityName        nvarchar(255);
DECLARE @refEntitySetName     nvarchar(255);
DECLARE @isEnabled            bit;
DECLARE @hostHeaderName       nvarchar(255);
 
SET @pubSetId             = ?;
SET @entityId             = ?;
SET @mappedAttrId         = ?;
SET @targetAttributeName  = ?;
SET @sourcePropId         = ?;
SET @targetDataType       = ?;
SET @seriesId             = ?;
SET @env                  = ?;
SET @maxLength            = ?;
SET @defValue             = ?;
SET @missingBehavior      = ?;
SET @configAggregate      = ?;
SET @lineAggregate        = ?;
SET @refEntityName        = ?;
SET @refEntitySetName     = ?;
SET @isEnabled            = ?;
SET @hostHeaderName       = ?;

IF EXISTS (SELECT [{ Column_MappedOutboundPropID }] FROM [dbo].[CT_MappedOutboundProp] WITH (UPDLOCK,SERIALIZABLE) WHERE [{ Column_PublishSetID }] = @pubSetId AND [{ Column_MappedEntityID }] = @entityId AND [{ Column_MappedOutboundPropID }] = @mappedAttrId)
BEGIN
{ getMappedOutboundPropUpdateSql(false, true) }
END
ELSE
BEGIN
{ getMappedOutboundPropInsertSql(false, true) }
END
COMMIT TRANSACTION";
        }

        #endregion

        #region UPDATE SQL Methods

        /// <summary>
        /// Updates one inbound property row, found by publish set, entity and inbound property id.
        /// The text has twelve ? markers, and entityId fills two of them: the MappedEntityID
        /// assignment and the MappedEntityID condition. For that reason it is added twice, under
        /// the names mappedEntityId1 and mappedEntityId2. Passing true to
        /// getMappedInboundPropUpdateSql yields the bare table name [CT_MappedInboundProp].
        /// </summary>
        internal static OleDbCommand GetMappedInboundPropUpdateCommand(MpcQuery db,
                                                                       Guid mappedInboundPropId,
                                                                       string dataType,
                                                                       string attributeName,
                                                                       string format,
                                                                       string defaultValue,
                                                                       string env,
                                                                       int? nullability,
                                                                       int publishSetId,
                                                                       Guid entityId,
                                                                       string propId,
                                                                       bool isEnabled)
        {
            OleDbCommand cmd;

            cmd = db.CreateCommand(getMappedInboundPropUpdateSql(true));
            // Values follow the marker order: the nine SET columns from PropID to IsEnabled, then
            // publish set, entity and inbound property id for the WHERE clause.
            cmd.Parameters.ExpAddWithValue("propId",                CheckDbNull(propId));
            cmd.Parameters.ExpAddWithValue("dataType",              dataType);
            cmd.Parameters.ExpAddWithValue("attributeName",         attributeName);
            cmd.Parameters.ExpAddWithValue("format",                CheckDbNull(format));
            cmd.Parameters.ExpAddWithValue("defaultValue",          CheckDbNull(defaultValue));
            cmd.Parameters.ExpAddWithValue("env",                   CheckDbNull(env));
            cmd.Parameters.ExpAddWithValue("nullability",           CheckDbNull(nullability));
            cmd.Parameters.ExpAddWithValue("mappedEntityId1",       entityId);
            cmd.Parameters.ExpAddWithValue("isEnabled",             isEnabled);
            cmd.Parameters.ExpAddWithValue("publishSetId",          publishSetId);
            cmd.Parameters.ExpAddWithValue("mappedEntityId2",       entityId);
            cmd.Parameters.ExpAddWithValue("mappedInboundPropId",   mappedInboundPropId);



            return cmd;
        }

        /// <summary>
        /// Updates a relationship row in CT_MappedEntity. The nine values follow the seven SET
        /// markers and then the two WHERE markers. The publish set is matched as the literal 0, not
        /// as a caller value, so only rows stored with PublishSetID 0 are changed.
        /// </summary>
        internal static OleDbCommand GetRelationshipUpdateCommand(MpcQuery db,
                                                                  Guid entityId,
                                                                  string integrationType,
                                                                  string entityType,
                                                                  string entityUseType,
                                                                  string typeCondition,
                                                                  int direction,
                                                                  Guid? parentEntityId,
                                                                  MappingKind mappingKind)
        {
            OleDbCommand cmd;

            cmd = db.CreateCommand(getRelationshipUpdateSql(db.IsAccessDb));
            cmd.Parameters.ExpAddWithValue("integrationType", integrationType);
            cmd.Parameters.ExpAddWithValue("entityType",      entityType);
            cmd.Parameters.ExpAddWithValue("entityUseType",   CheckDbNull(entityUseType));
            cmd.Parameters.ExpAddWithValue("typeCondition",   CheckDbNull(typeCondition));
            // A parent with no value becomes NULL, so this update clears ParentEntityID.
            cmd.Parameters.ExpAddWithValue("parentEntityId",  CheckDbNull(parentEntityId));
            cmd.Parameters.ExpAddWithValue("direction",       direction);
            cmd.Parameters.ExpAddWithValue("mappingKind",      mappingKind);
            cmd.Parameters.ExpAddWithValue("pubSetId",        0);
            cmd.Parameters.ExpAddWithValue("mappedEntityId",  entityId);

            return cmd;
        }

        /// <summary>
        /// Updates one relationship key. The WHERE markers come in the order publish set, key id,
        /// entity, so the values after the three SET values must follow that order. The publish set
        /// is matched as 0.
        /// </summary>
        internal static OleDbCommand GetRelationshipKeyUpdateCommand(MpcQuery db,
                                                                     Guid entityId,
                                                                     Guid relationshipKeyId,
                                                                     string name,
                                                                     string targetAttr,
                                                                     string sourceAttr)
        {
            OleDbCommand cmd;

            cmd = db.CreateCommand(getRelationshipKeyUpdateSql(db.IsAccessDb));
            cmd.Parameters.ExpAddWithValue("keyName",              CheckDbNull(name));
            cmd.Parameters.ExpAddWithValue("targetAttr",            CheckDbNull(targetAttr));
            cmd.Parameters.ExpAddWithValue("sourceAttr",           CheckDbNull(sourceAttr));
            cmd.Parameters.ExpAddWithValue("pubSetId",             0);
            cmd.Parameters.ExpAddWithValue("mappedRelKeyId",       relationshipKeyId);
            cmd.Parameters.ExpAddWithValue("mappedEntityId",       entityId);

            return cmd;
        }

        /// <summary>
        /// Updates a top-level entity row without touching ParentEntityID. Passing true as
        /// isAccessDb gives the bare table name [CT_MappedEntity]. The values follow the SET order
        /// of entity type, use type, mapping kind, direction, id attribute and integration type,
        /// then publish set and entity for the WHERE clause.
        /// </summary>
        internal static OleDbCommand GetMappedEntityUpdateCommand(MpcQuery db,
                                                                  Guid entityId,
                                                                  string integrationType,
                                                                  string entityType,
                                                                  string entityUseType,
                                                                  MappingKind mappingKind,
                                                                  int direction,
                                                                  string idAttr,
                                                                  int publishSetId)
        {
            OleDbCommand cmd;

            cmd = db.CreateCommand(getMappedEntityUpdateSql(true));
            cmd.Parameters.ExpAddWithValue("entityType",          entityType);
            cmd.Parameters.ExpAddWithValue("entityUseType",       CheckDbNull(entityUseType));
            cmd.Parameters.ExpAddWithValue("mappingKind",          (int)mappingKind);
            cmd.Parameters.ExpAddWithValue("direction",           direction);
            cmd.Parameters.ExpAddWithValue("idAttr",              CheckDbNull(idAttr));
            cmd.Parameters.ExpAddWithValue("integrationType",     integrationType);
            cmd.Parameters.ExpAddWithValue("publishSetId",        publishSetId);
            cmd.Parameters.ExpAddWithValue("mappedEntityId",      entityId);

            return cmd;
        }

        /// <summary>
        /// Like GetMappedEntityUpdateCommand, but when parentEntityId has a value, ParentEntityID
        /// is also set. The parent marker is the last SET item, after integration type, so the
        /// parent value is added between integrationType and publishSetId. Without a value, the
        /// stored parent is kept.
        /// </summary>
        internal static OleDbCommand GetReferenceEntityUpdateCommand(MpcQuery db,
                                                                     Guid entityId,
                                                                     string integrationType,
                                                                     string entityType,
                                                                     string entityUseType,
                                                                     MappingKind mappingKind,
                                                                     int direction,
                                                                     string idAttr,
                                                                     Guid? parentEntityId,
                                                                     int publishSetId)
        {
            var cmd = db.CreateCommand(getMappedEntityUpdateSql(true, parentEntityId.HasValue));
            cmd.Parameters.ExpAddWithValue("entityType",      entityType);
            cmd.Parameters.ExpAddWithValue("entityUseType",   CheckDbNull(entityUseType));
            cmd.Parameters.ExpAddWithValue("mappingKind",     (int)mappingKind);
            cmd.Parameters.ExpAddWithValue("direction",       direction);
            cmd.Parameters.ExpAddWithValue("idAttr",          CheckDbNull(idAttr));
            cmd.Parameters.ExpAddWithValue("integrationType", integrationType);

            if (parentEntityId.HasValue)
                cmd.Parameters.ExpAddWithValue("parentEntityId",   parentEntityId);

            cmd.Parameters.ExpAddWithValue("publishSetId",        publishSetId);
            cmd.Parameters.ExpAddWithValue("mappedEntityId",      entityId);


            return cmd;
        }

        /// <summary>
        /// Updates one outbound property mapping. The text holds fourteen SET markers, starting
        /// with TargetAttributeName, which is why name is added first, and then three WHERE
        /// markers: publish set, entity and outbound property id. The three aggregate and behaviour
        /// values are plain ints here, so they always send a number and never NULL.
        /// </summary>
        internal static OleDbCommand GetMappedOutboundPropUpdateCommand(MpcQuery db,
                                                                        Guid mappedAttrId,
                                                                        string sourcePropId,
                                                                        string targetDataType,
                                                                        string seriesId,
                                                                        string env,
                                                                        int? maxLength,
                                                                        string defaultValue,
                                                                        int missingBehavior,
                                                                        int configAggregate,
                                                                        int lineAggregate,
                                                                        string refEntityName,
                                                                        string refEntitySetName,
                                                                        int publishSetId,
                                                                        Guid mappedEntityId,
                                                                        string name,
                                                                        bool isEnabled,
                                                                        string hostHeaderName)
        {
            OleDbCommand cmd;

            cmd = db.CreateCommand(getMappedOutboundPropUpdateSql(db.IsAccessDb));
            cmd.Parameters.ExpAddWithValue("name",                  name);
            cmd.Parameters.ExpAddWithValue("sourcePropId",         sourcePropId);
            cmd.Parameters.ExpAddWithValue("targetDataType",       targetDataType);
            cmd.Parameters.ExpAddWithValue("seriesId",             CheckDbNull(seriesId));
            cmd.Parameters.ExpAddWithValue("env",                   CheckDbNull(env));
            cmd.Parameters.ExpAddWithValue("maxLength",            CheckDbNull(maxLength));
            cmd.Parameters.ExpAddWithValue("defaultValue",         CheckDbNull(defaultValue));
            cmd.Parameters.ExpAddWithValue("missingBehavior",      CheckDbNull(missingBehavior));
            cmd.Parameters.ExpAddWithValue("configAggregate",      CheckDbNull(configAggregate));
            cmd.Parameters.ExpAddWithValue("lineAggregate",        CheckDbNull(lineAggregate));
            cmd.Parameters.ExpAddWithValue("refEntityName",        CheckDbNull(refEntityName));
            cmd.Parameters.ExpAddWithValue("refEntitySetName",     CheckDbNull(refEntitySetName));
            cmd.Parameters.ExpAddWithValue("isEnabled",            isEnabled);
            cmd.Parameters.ExpAddWithValue("hostHeaderName",       CheckDbNull(hostHeaderName));
            cmd.Parameters.ExpAddWithValue("publishSetId",         publishSetId);
            cmd.Parameters.ExpAddWithValue("mappedEntityId",       mappedEntityId);
            cmd.Parameters.ExpAddWithValue("mappedAttrId",         mappedAttrId);

            return cmd;
        }
        #endregion

        #region Delete SQL Methods
        /// <summary>
        /// Deletes one relationship by publish set and MappedEntityID. Relationship rows live in
        /// CT_MappedEntity, so the entity DELETE text is reused.
        /// </summary>
        internal static OleDbCommand GetMappedRelationshipDeleteCommand(MpcQuery db, int publishSetId, Guid mappedEntityId)
        {
            var cmd = db.CreateCommand(getMappedRelationshipDeleteSql(db.IsAccessDb));
            cmd.Parameters.ExpAddWithValue("pubSetId", publishSetId);
            cmd.Parameters.ExpAddWithValue("mappedEntityId", mappedEntityId);

            return cmd;
        }

        /// <summary>
        /// Relationships and entities share CT_MappedEntity, so the entity DELETE text serves both.
        /// </summary>
        private static string getMappedRelationshipDeleteSql(bool isAccessDb)
        {
            return getMappedEntityDeleteSql(isAccessDb);
        }

        /// <summary>
        /// Deletes one relationship key by publish set and key id. There is no entity condition, so
        /// a matching key id is removed whichever entity it belongs to.
        /// </summary>
        internal static OleDbCommand GetMappedRelationshipKeyDeleteCommand(MpcQuery db, int publishSetId, Guid mappedRelationshipKeyID)
        {
            var cmd = db.CreateCommand(getMappedRelationshipKeyDeleteSql(db.IsAccessDb));
            cmd.Parameters.ExpAddWithValue("pubSetId", publishSetId);
            cmd.Parameters.ExpAddWithValue("mappedRelationshipKeyId", mappedRelationshipKeyID);

            return cmd;
        }

        /// <summary>
        /// The two markers take publish set first and then key id, matching the order of the calls
        /// in GetMappedRelationshipKeyDeleteCommand.
        /// </summary>
        private static string getMappedRelationshipKeyDeleteSql(bool isAccessDb)
        {
            var schemaQualifier = getSchemaQualifier(isAccessDb);

            string sql = $@"DELETE FROM { schemaQualifier }[CT_MappedRelationshipKey] WHERE [{Column_PublishSetID}] = ? AND [{Column_MappedRelationshipKeyID}] = ?";

            return sql;
        }

        /// <summary>
        /// Deletes one inbound property mapping by publish set and inbound property id. The values
        /// are added in the order of the two markers.
        /// </summary>
        internal static OleDbCommand GetMappedInboundPropDeleteCommand(MpcQuery db, int publishSetId, Guid mappedInboundPropID)
        {
            var cmd = db.CreateCommand(getMappedInboundPropDeleteSql(db.IsAccessDb));
            cmd.Parameters.ExpAddWithValue("pubSetId", publishSetId);
            cmd.Parameters.ExpAddWithValue("mappedInboundPropID", mappedInboundPropID);

            return cmd;
        }

        /// <summary>
        /// Publish set first, then inbound property id. No entity condition is applied.
        /// </summary>
        private static string getMappedInboundPropDeleteSql(bool isAccessDb)
        {
            var schemaQualifier = getSchemaQualifier(isAccessDb);

            string sql = $@"DELETE FROM { schemaQualifier }[CT_MappedInboundProp] WHERE [{Column_PublishSetID}] = ? AND [{Column_MappedInboundPropID}] = ?";

            return sql;
        }

        /// <summary>
        /// Deletes the CT_MappedEntity row with the given publish set and id. This one statement
        /// touches only that table.
        /// </summary>
        internal static OleDbCommand GetMappedEntityDeleteCommand(MpcQuery db, int publishSetId, Guid mappedEntityID)
        {
            var cmd = db.CreateCommand(getMappedEntityDeleteSql(db.IsAccessDb));
            cmd.Parameters.ExpAddWithValue("pubSetId", publishSetId);
            cmd.Parameters.ExpAddWithValue("mappedEntityID", mappedEntityID);

            return cmd;
        }

        /// <summary>
        /// Shared by the entity and relationship delete commands. Both markers are positional:
        /// publish set, then MappedEntityID.
        /// </summary>
        private static string getMappedEntityDeleteSql(bool isAccessDb)
        {
            var schemaQualifier = getSchemaQualifier(isAccessDb);

            string sql = $@"DELETE FROM { schemaQualifier }[CT_MappedEntity] WHERE [{Column_PublishSetID}] = ? AND [{Column_MappedEntityID}] = ?";

            return sql;
        }

        /// <summary>
        /// Deletes one outbound property mapping by publish set and outbound property id, in that
        /// marker order.
        /// </summary>
        internal static OleDbCommand GetMappedOutboundPropDeleteCommand(MpcQuery db, int publishSetId, Guid mappedOuboundPropID)
        {
            var cmd = db.CreateCommand(getMappedOutboundPropDeleteSql(db.IsAccessDb));
            cmd.Parameters.ExpAddWithValue("pubSetId", publishSetId);
            cmd.Parameters.ExpAddWithValue("mappedOutboundPropID", mappedOuboundPropID);

            return cmd;
        }

        /// <summary>
        /// Publish set first, then MappedOutboundPropID. No entity condition is applied.
        /// </summary>
        private static string getMappedOutboundPropDeleteSql(bool isAccessDb)
        {
            var schemaQualifier = getSchemaQualifier(isAccessDb);

            string sql = $@"DELETE FROM { schemaQualifier }[CT_MappedOutboundProp] WHERE [{Column_PublishSetID}] = ? AND [{Column_MappedOutboundPropID}] = ?";

            return sql;
        }
        #endregion

        #region UPDATE SQL SProcs 
        private static string getMappedInboundPropUpdateSql(bool isAccessDb, bool isUpsertCmd = false)
        {
            var schemaQualifier = getSchemaQualifier(isAccessDb);

            string sql = $@"
   UPDATE { schemaQualifier }[CT_MappedInboundProp] 
   SET  [{Column_PropID}] = { (isUpsertCmd ? Param_PropID : "?") }
       ,[{Column_DataType}] = { (isUpsertCmd ? "@dataType" : "?") }
       ,[{Column_AttrName}] = { (isUpsertCmd ? "@attrName" : "?") }
       ,[{Column_Format}] = { (isUpsertCmd ? "@format" : "?") }
       ,[{Column_DefaultValue}] = { (isUpsertCmd ? "@defValue" : "?") }
       ,[{Column_Env}] = { (isUpsertCmd ? "@env" : "?") }
       ,[{Column_Nullability}] = { (isUpsertCmd ? "@nullability" : "?") }
       ,[{Column_MappedEntityID}] = { (isUpsertCmd ? "@mappedEntityId" : "?") }
       ,[{Column_IsEnabled}] = { (isUpsertCmd ? "@isEnabled" : "?") }
   WHERE [{Column_PublishSetID}] = { (isUpsertCmd ? "@pubSetId" : "?") }
   AND [{Column_MappedEntityID}] = { (isUpsertCmd ? "@mappedEntityId" : "?") }
   AND [{Column_MappedInboundPropID}] = { (isUpsertCmd ? Param_MappedInboundPropID : "?")}";

            return sql;
        }

        /// <summary>
        /// In ? mode there are seven SET markers, from IntegrationType through MappingKind, then
        /// publish set and MappedEntityID. In upsert mode the constants Param_IntegrationType,
        /// Param_EntityType, Param_EntityUseType, Param_ParentEntityId and Param_MappingKind must
        /// match the variables declared in getRelationshipUpsertSql.
        /// </summary>
        private static string getRelationshipUpdateSql(bool isAccessDb, bool isUpsertCmd = false)
        {
            var schemaQualifier = getSchemaQualifier(isAccessDb);

            string sql = $@"
   UPDATE { schemaQualifier }[CT_MappedEntity] 
   SET  [{Column_IntegrationType}] = { (isUpsertCmd ? Param_IntegrationType : "?") }
       ,[{Column_EntityType}] = { (isUpsertCmd ? Param_EntityType : "?") }
       ,[{Column_EntityUseType}] = { (isUpsertCmd ? Param_EntityUseType : "?") }
       ,[{Column_TypeCondition}] = { (isUpsertCmd ? "@typeCondition" : "?") }
       ,[{Column_ParentEntityID}] = { (isUpsertCmd ? Param_ParentEntityId : "?") }
       ,[{Column_Direction}] = { (isUpsertCmd ? "@direction" : "?") }
       ,[{Column_MappingKind}] = { (isUpsertCmd ? Param_MappingKind : "?") }
   WHERE [{Column_PublishSetID}] = { (isUpsertCmd ? "@pubSetId" : "?") } 
   AND [{Column_MappedEntityID}] = { (isUpsertCmd ? "@mappedEntityId" : "?") }";

            return sql;
        }

        /// <summary>
        /// Three SET markers (key name, target attribute, source attribute), then publish set, key
        /// id and entity in the WHERE clause. That WHERE order differs from the declaration order
        /// in the upsert script, which only matters in ? mode.
        /// </summary>
        private static string getRelationshipKeyUpdateSql(bool isAccessDb, bool isUpsertCmd = false)
        {
            var schemaQualifier = getSchemaQualifier(isAccessDb);

            string sql = $@"
   UPDATE { schemaQualifier }[CT_MappedRelationshipKey]
   SET  [{Column_KeyName}] = { (isUpsertCmd ? "@keyName" : "?") }
       ,[{Column_TargetAttr}] = { (isUpsertCmd ? "@targetAttr" : "?") }
       ,[{Column_SourceAttr}] = { (isUpsertCmd ? "@sourceAttr" : "?") }
   WHERE [{Column_PublishSetID}] = { (isUpsertCmd ? "@pubSetId" : "?") } 
   AND [{Column_MappedRelationshipKeyID}] = { (isUpsertCmd ? "@mappedRelKeyId" : "?") }
   AND [{Column_MappedEntityID}] = { (isUpsertCmd ? "@mappedEntityId" : "?") }";

            return sql;
        }

        /// <summary>
        /// Six SET markers, then the optional parent, then publish set and MappedEntityID. With
        /// hasParentEntityId at its default of false, ParentEntityID is not assigned, so the stored
        /// parent survives the update. When it is true, the parent marker comes right after
        /// IntegrationType: eight markers become nine, and the parent value is the seventh.
        /// </summary>
        private static string getMappedEntityUpdateSql(bool isAccessDb, bool hasParentEntityId = false, bool isUpsertCmd = false) 
        {
            var schemaQualifier = getSchemaQualifier(isAccessDb);

            string sql = $@"
   UPDATE { schemaQualifier }[CT_MappedEntity] 
   SET  [{Column_EntityType}] = { (isUpsertCmd ? Param_EntityType : "?") }
       ,[{Column_EntityUseType}] = { (isUpsertCmd ? Param_EntityUseType : "?") }
       ,[{Column_MappingKind}] = { (isUpsertCmd ? Param_MappingKind : "?") }
       ,[{Column_Direction}] = { (isUpsertCmd ? "@direction" : "?") }
       ,[{Column_IdAttr}] = { (isUpsertCmd ? "@idAttr" : "?") }
       ,[{Column_IntegrationType}] = { (isUpsertCmd ? Param_IntegrationType : "?") }
       { (hasParentEntityId ? $",[{Column_ParentEntityID}] = { (isUpsertCmd ? Param_ParentEntityId : "?") }" : string.Empty) }
   WHERE [{Column_PublishSetID}] = { (isUpsertCmd ? "@pubSetId" : "?") } 
   AND [{Column_MappedEntityID}] = { (isUpsertCmd ? "@mappedEntityId" : "?") }";

            return sql;
        }

        private static string getMappedOutboundPropUpdateSql(bool isAccessDb, bool isUpsertCmd = false)
        {
            var schemaQualifier = getSchemaQualifier(isAccessDb);

            string sql = $@"
   UPDATE { schemaQualifier }[CT_MappedOutboundProp] 
   SET  [{Column_TargetAttributeName}] = { (isUpsertCmd ? "@targetAttributeName" : "?") }
       ,[{Column_SourcePropID}] = { (isUpsertCmd ? "@sourcePropId" : "?") }
       ,[{Column_TargetDataType}] = { (isUpsertCmd ? "@targetDataType" : "?") }
       ,[{Column_SeriesID}] = { (isUpsertCmd ? Param_SeriesId : "?") }
       ,[{Column_Env}] = { (isUpsertCmd ? "@env" : "?") }
       ,[{Column_MaxLength}] = { (isUpsertCmd ? "@maxLength" : "?") }
       ,[{Column_DefaultValue}] = { (isUpsertCmd ? "@defValue" : "?") }
       ,[{Column_MissingBehavior}] = { (isUpsertCmd ? "@missingBehavior" : "?") }
       ,[{Column_ConfigAggregate}] = { (isUpsertCmd ? "@configAggregate" : "?") }
       ,[{Column_LineAggregate}] = { (isUpsertCmd ? "@lineAggregate" : "?") }
       ,[{Column_RefEntityName}] = { (isUpsertCmd ? "@refEntityName" : "?") }
       ,[{Column_RefEntitySetName}] = { (isUpsertCmd ? "@refEntitySetName" : "?") }
       ,[{Column_IsEnabled}] = { (isUpsertCmd ? "@isEnabled" : "?") }
       ,[{Column_HostHeaderName}] = { (isUpsertCmd ? "@hostHeaderName" : "?") }
   WHERE [{Column_PublishSetID}] = { (isUpsertCmd ? "@pubSetId" : "?") } 
   AND [{Column_MappedEntityID}] = { (isUpsertCmd ? Param_MappedEntityId : "?") } 
   AND [{Column_MappedOutboundPropID}] = { (isUpsertCmd ? "@mappedAttrId" : "?") }";

            return sql;
        }
        #endregion

        #region INSERT SQL Methods
        /// <summary>
        /// Inserts an inbound property row under publish set 0. The eleven values follow the column
        /// list of getMappedInboundPropInsertSql. A null attribute name is stored as an empty
        /// string, while null format, default value and environment are stored as NULL.
        /// </summary>
        internal static OleDbCommand GetMappedInboundPropInsertCommand(MpcQuery db,
                                                                       Guid entityId,
                                                                       Guid mappedInboundPropId,
                                                                       string propId,
                                                                       string dataType,
                                                                       string attributeName,
                                                                       string format,
                                                                       string defaultValue,
                                                                       string env,
                                                                       int? nullability,
                                                                       bool isEnabled)
        {
            OleDbCommand cmd;

            cmd = db.CreateCommand(getMappedInboundPropInsertSql(db.IsAccessDb));
            cmd.Parameters.ExpAddWithValue("pubSetId",            0);
            cmd.Parameters.ExpAddWithValue("mappedEntityId",      entityId);
            // When the caller passes an id for which IsEmpty() is true, a new Guid is created.
            // That id exists only in the command's parameter list, so a caller that needs it must
            // read it from there.
            cmd.Parameters.ExpAddWithValue("mappedInboundPropId", mappedInboundPropId.IsEmpty() ? Guid.NewGuid() : mappedInboundPropId);
            cmd.Parameters.ExpAddWithValue("propId",              propId);
            cmd.Parameters.ExpAddWithValue("dataType",            dataType);
            // The attribute name never goes in as NULL: null becomes the empty string.
            cmd.Parameters.ExpAddWithValue("attrName",            attributeName ?? string.Empty);
            cmd.Parameters.ExpAddWithValue("format",              CheckDbNull(format));
            cmd.Parameters.ExpAddWithValue("defValue",            CheckDbNull(defaultValue));
            cmd.Parameters.ExpAddWithValue("env",                 CheckDbNull(env));
            cmd.Parameters.ExpAddWithValue("nullability",         CheckDbNull(nullability));
            cmd.Parameters.ExpAddWithValue("isEnabled",           isEnabled);

            return cmd;
        }

        /// <summary>
        /// Inserts a relationship row into CT_MappedEntity under publish set 0. The nine values
        /// follow the column list, with parent, direction and mapping kind last. A missing parent
        /// is stored as NULL.
        /// </summary>
        internal static OleDbCommand GetRelationshipInsertCommand(MpcQuery db,
                                                                  Guid entityId,
                                                                  string integrationType,
                                                                  string entityType,
                                                                  string entityUseType,
                                                                  string typeCondition,
                                                                  int direction,
                                                                  Guid? parentEntityId,
                                                                  MappingKind mappingKind)
        {
            OleDbCommand cmd;

            cmd = db.CreateCommand(getRelationshipInsertSql(db.IsAccessDb));
            cmd.Parameters.ExpAddWithValue("pubSetId", 0);
            cmd.Parameters.ExpAddWithValue("mappedEntityId",  entityId);
            cmd.Parameters.ExpAddWithValue("integrationType", integrationType);
            cmd.Parameters.ExpAddWithValue("entityType",      entityType);
            cmd.Parameters.ExpAddWithValue("entityUseType",   CheckDbNull(entityUseType));
            cmd.Parameters.ExpAddWithValue("typeCondition",   CheckDbNull(typeCondition));
            cmd.Parameters.ExpAddWithValue("parentEntityId",  CheckDbNull(parentEntityId));
            cmd.Parameters.ExpAddWithValue("direction",       direction);
            cmd.Parameters.ExpAddWithValue("mappingKind",      mappingKind);

            return cmd;
        }

        /// <summary>
        /// Inserts a relationship key under publish set 0. The column list puts key id before
        /// entity, which is the reverse of the upsert script, so the values here follow publish
        /// set, key id, entity.
        /// </summary>
        internal static OleDbCommand GetRelationshipKeyInsertCommand(MpcQuery db,
                                                                     Guid entityId,
                                                                     Guid relationshipKeyId,
                                                                     string name,
                                                                     string targetAttr,
                                                                     string sourceAttr)
        {
            OleDbCommand cmd;

            cmd = db.CreateCommand(getRelationshipKeyInsertSql(db.IsAccessDb));
            cmd.Parameters.ExpAddWithValue("pubSetId", 0);
            cmd.Parameters.ExpAddWithValue("mappedRelKeyId", relationshipKeyId);
            cmd.Parameters.ExpAddWithValue("mappedEntityId", entityId);
            cmd.Parameters.ExpAddWithValue("keyName", name);
            cmd.Parameters.ExpAddWithValue("targetAttr", targetAttr);
            cmd.Parameters.ExpAddWithValue("sourceAttr", sourceAttr);

            return cmd;
        }

        /// <summary>
        /// Inserts an entity row under publish set 0. If a parent is given, its value goes third,
        /// right after the entity id, because getMappedEntityInsertSql places the ParentEntityID
        /// column there. This differs from the upsert script, where the parent comes after
        /// direction.
        /// </summary>
        internal static OleDbCommand GetMappedEntityInsertCommand(MpcQuery db,
                                                                  Guid mappedEntityId,
                                                                  string integrationType,
                                                                  string entityType,
                                                                  string entityUseType,
                                                                  MappingKind mappingKind,
                                                                  int direction,
                                                                  string idAttr,
                                                                  Guid? parentEntityId = null) 
        {
            OleDbCommand cmd;

            // The SQL text and the optional parameter below are both driven by
            // parentEntityId.HasValue, so the marker count and the value count stay equal.
            cmd = db.CreateCommand(getMappedEntityInsertSql(db.IsAccessDb,
                                                            parentEntityId.HasValue));
            cmd.Parameters.ExpAddWithValue("pubSetId", 0);
            cmd.Parameters.ExpAddWithValue("mappedEntityId", mappedEntityId);

            // Sent as the plain Guid value. This path adds no NULL parent: the column is left out
            // of the statement when there is no parent.
            if (parentEntityId.HasValue)
                cmd.Parameters.ExpAddWithValue("parentEntityId", parentEntityId.Value);

            cmd.Parameters.ExpAddWithValue("integrationType", integrationType);
            cmd.Parameters.ExpAddWithValue("entityType", entityType);
            cmd.Parameters.ExpAddWithValue("entityUseType", CheckDbNull(entityUseType));
            cmd.Parameters.ExpAddWithValue("mappingKind", (int)mappingKind);
            cmd.Parameters.ExpAddWithValue("direction", direction);
            cmd.Parameters.ExpAddWithValue("idAttr", CheckDbNull(idAttr));

            return cmd;
        }

        /// <summary>
        /// Reference entities are stored in the same CT_MappedEntity table, with the parent set, so
        /// this simply forwards to the entity insert.
        /// </summary>
        internal static OleDbCommand GetReferenceEntityInsertCommand(MpcQuery db,
                                                                     Guid mappedEntityId, 
                                                                     string integrationType,
                                                                     string entityType,
                                                                     string entityUseType,
                                                                     MappingKind mappingKind,
                                                                     int direction,
                                                                     string idAttr, 
                                                                     Guid? parentEntityId)
        {
            return GetMappedEntityInsertCommand(db,
                                                   mappedEntityId,
                                                   integrationType,
                                                   entityType,
                                                   entityUseType,
                                                   mappingKind,
                                                   direction,
                                                   idAttr,
                                                   parentEntityId);
        }

        /// <summary>
        /// Inserts an outbound property mapping under publish set 0. If IsEmpty() is true for the
        /// given id, a new Guid is created and held only in the parameter list. The seventeen
        /// values follow the column list from PublishSetID to HostHeaderName. Null optional values
        /// are stored as NULL.
        /// </summary>
        internal static OleDbCommand GetMappedOutboundPropInsertCommand(MpcQuery db,
                                                                        Guid mappedEntityId,
                                                                        Guid mappedAttrId,
                                                                        string name,
                                                                        string sourcePropId,
                                                                        string targetDataType,
                                                                        string seriesId,
                                                                        string env,
                                                                        int? maxLength,
                                                                        string defaultValue,
                                                                        int? missingBehavior,
                                                                        int? configAggregate,
                                                                        int? lineAggregate,
                                                                        string refEntityName,
                                                                        string refEntitySetName,
                                                                        bool isEnabled,
                                                                        string hostHeaderName)
        {
            OleDbCommand cmd;

            cmd = db.CreateCommand(getMappedOutboundPropInsertSql(db.IsAccessDb));
            cmd.Parameters.ExpAddWithValue("pubSetId", 0);
            cmd.Parameters.ExpAddWithValue("mappedEntityId", mappedEntityId);
            cmd.Parameters.ExpAddWithValue("mappedAttrId", mappedAttrId.IsEmpty() ? Guid.NewGuid() : mappedAttrId);
            cmd.Parameters.ExpAddWithValue("name", name);
            cmd.Parameters.ExpAddWithValue("sourcePropId", sourcePropId);
            cmd.Parameters.ExpAddWithValue("targetDataType", targetDataType);
            cmd.Parameters.ExpAddWithValue("seriesId", CheckDbNull(seriesId));
            cmd.Parameters.ExpAddWithValue("env", CheckDbNull(env));
            cmd.Parameters.ExpAddWithValue("maxLength", CheckDbNull(maxLength));
            cmd.Parameters.ExpAddWithValue("defaultValue", CheckDbNull(defaultValue));
            cmd.Parameters.ExpAddWithValue("missingBehavior", CheckDbNull(missingBehavior));
            cmd.Parameters.ExpAddWithValue("configAggregate", CheckDbNull(configAggregate));
            cmd.Parameters.ExpAddWithValue("lineAggregate", CheckDbNull(lineAggregate));
            cmd.Parameters.ExpAddWithValue("refEntityName", CheckDbNull(refEntityName));
            cmd.Parameters.ExpAddWithValue("refEntitySetName", CheckDbNull(refEntitySetName));
            cmd.Parameters.ExpAddWithValue("isEnabled", isEnabled);
            cmd.Parameters.ExpAddWithValue("hostHeaderName", CheckDbNull(hostHeaderName));

            return cmd;
        }

        #endregion

        #region Insert SQL Sprocs
        /// <summary>
        /// Eleven columns and eleven markers, in the order PublishSetID, MappedEntityID,
        /// MappedInboundPropID, PropID, DataType, AttributeName, Format, DefaultValue,
        /// Environments, Nullability, IsEnabled. In upsert mode each marker is a variable from
        /// getMappedInboundPropUpsertSql.
        /// </summary>
        private static string getMappedInboundPropInsertSql(bool isAccessDb, bool isUpsertCmd = false)
        {
            var schemaQualifier = getSchemaQualifier(isAccessDb);

            string sql = $@"
   INSERT INTO { schemaQualifier }[CT_MappedInboundProp] ( [PublishSetID], [MappedEntityID], [MappedInboundPropID], [PropID], [DataType], [AttributeName], [Format], [DefaultValue], [Environments], [Nullability], [IsEnabled] )
      VALUES ( { (isUpsertCmd ? "@pubSetId" : "?") }
               ,{ (isUpsertCmd ? "@mappedEntityId" : "?") }
               ,{ (isUpsertCmd ? Param_MappedInboundPropID : "?") }
               ,{ (isUpsertCmd ? Param_PropID : "?") }
               ,{ (isUpsertCmd ? "@dataType" : "?") }
               ,{ (isUpsertCmd ? "@attrName" : "?") }
               ,{ (isUpsertCmd ? "@format" : "?") }
               ,{ (isUpsertCmd ? "@defValue" : "?") }
               ,{ (isUpsertCmd ? "@env" : "?") }
               ,{ (isUpsertCmd ? "@nullability" : "?") }
               ,{ (isUpsertCmd ? "@isEnabled" : "?") } )";

            return sql;
        }

        /// <summary>
        /// Nine columns: publish set, entity, integration type, entity type, use type, type
        /// condition, parent, direction, mapping kind. ParentEntityID is always part of the column
        /// list here, so a missing parent is written as NULL rather than left out.
        /// </summary>
        private static string getRelationshipInsertSql(bool isAccessDb, bool isUpsertCmd = false)
        {
            var schemaQualifier = getSchemaQualifier(isAccessDb);

            string sql = $@"
   INSERT INTO { schemaQualifier }[CT_MappedEntity] ( [PublishSetID], [MappedEntityID], [IntegrationType], [EntityType], [EntityUseType], [TypeCondition], [ParentEntityID], [Direction], [MappingKind] )
      VALUES ( { (isUpsertCmd ? "@pubSetId" : "?") }
               ,{ (isUpsertCmd ? "@mappedEntityId" : "?") }
               ,{ (isUpsertCmd ? Param_IntegrationType : "?") }
               ,{ (isUpsertCmd ? Param_EntityType : "?") }
               ,{ (isUpsertCmd ? Param_EntityUseType : "?") }
               ,{ (isUpsertCmd ? "@typeCondition" : "?") }
               ,{ (isUpsertCmd ? Param_ParentEntityId : "?") }
               ,{ (isUpsertCmd ? "@direction" : "?") }
               ,{ (isUpsertCmd ? Param_MappingKind : "?") } )";

            return sql;
        }

        /// <summary>
        /// Six columns, with key id before entity. The ? mode order and the upsert variable names
        /// must both follow this list.
        /// </summary>
        private static string getRelationshipKeyInsertSql(bool isAccessDb, bool isUpsertCmd = false)
        {
            var schemaQualifier = getSchemaQualifier(isAccessDb);

            string sql = $@"
   INSERT INTO { schemaQualifier }[CT_MappedRelationshipKey] ( [PublishSetID], [MappedRelationshipKeyID], [MappedEntityID], [KeyName], [TargetAttribute], [SourceAttribute] )
      VALUES ( { (isUpsertCmd ? "@pubSetId" : "?") }
               ,{ (isUpsertCmd ? "@mappedRelKeyId" : "?") }
               ,{ (isUpsertCmd ? "@mappedEntityId" : "?") }
               ,{ (isUpsertCmd ? "@keyName" : "?") }
               ,{ (isUpsertCmd ? "@targetAttr" : "?") }
               ,{ (isUpsertCmd ? "@sourceAttr" : "?") } )";

            return sql;
        }

        /// <summary>
        /// The ParentEntityID column and its value are added under the same flag, in both cases
        /// right after MappedEntityID. In ? mode a parent therefore raises the marker count from
        /// eight to nine, and the parent takes the third position.
        /// </summary>
        private static string getMappedEntityInsertSql(bool isAccessDb, bool hasParentEntityId, bool isUpsertCmd = false)
        {
            var schemaQualifier = getSchemaQualifier(isAccessDb);

            string sql = $@"
   INSERT INTO { schemaQualifier }[CT_MappedEntity] ( [PublishSetID], [MappedEntityID], { (hasParentEntityId ? $"[{ Column_ParentEntityID }]," : string.Empty) } [IntegrationType], [EntityType], [EntityUseType], [MappingKind], [Direction], [IdAttr] )
      VALUES ( { (isUpsertCmd ? "@pubSetId" : "?") }
               ,{ (isUpsertCmd ? "@mappedEntityId" : "?") }
               { (hasParentEntityId ? $", { (isUpsertCmd ? Param_ParentEntityId : "?") } " : string.Empty) }
               ,{ (isUpsertCmd ? Param_IntegrationType : "?") }
               ,{ (isUpsertCmd ? Param_EntityType : "?") }
               ,{ (isUpsertCmd ? Param_EntityUseType : "?") }
               ,{ (isUpsertCmd ? Param_MappingKind : "?") }
               ,{ (isUpsertCmd ? "@direction" : "?") }
               ,{ (isUpsertCmd ? "@idAttr" : "?") } )";

            return sql;
        }

        private static string getMappedOutboundPropInsertSql(bool isAccessDb, bool isUpsertCmd = false)
        {
            var schemaQualifier = getSchemaQualifier(isAccessDb);

            string sql = $@"
   INSERT INTO { schemaQualifier }[CT_MappedOutboundProp] ( [PublishSetID], [MappedEntityID], [MappedOutboundPropID], [TargetAttributeName], [SourcePropID], [TargetDataType], [SeriesID], [Environments], [MaxLength], [DefaultValue], [MissingBehavior], [ConfigAggregate], [LineAggregate], [RefEntityName], [RefEntitySetName], [IsEnabled], [HostHeaderName] )
      VALUES ( { (isUpsertCmd ? "@pubSetId" : "?") }
               ,{ (isUpsertCmd ? Param_MappedEntityId : "?") }
               ,{ (isUpsertCmd ? "@mappedAttrId" : "?") }
               ,{ (isUpsertCmd ? "@targetAttributeName" : "?") }
               ,{ (isUpsertCmd ? "@sourcePropId" : "?") }
               ,{ (isUpsertCmd ? "@targetDataType" : "?") }
               ,{ (isUpsertCmd ? Param_SeriesId : "?") }
               ,{ (isUpsertCmd ? "@env" : "?") }
               ,{ (isUpsertCmd ? "@maxLength" : "?") }
               ,{ (isUpsertCmd ? "@defValue" : "?") }
               ,{ (isUpsertCmd ? "@missingBehavior" : "?") }
               ,{ (isUpsertCmd ? "@configAggregate" : "?") }
               ,{ (isUpsertCmd ? "@lineAggregate" : "?") }
               ,{ (isUpsertCmd ? "@refEntityName" : "?") }
               ,{ (isUpsertCmd ? "@refEntitySetName" : "?") }
               ,{ (isUpsertCmd ? "@isEnabled" : "?") }
               ,{ (isUpsertCmd ? "@hostHeaderName" : "?") } )";

            return sql;
        }
        #endregion

        #region Load SQL Methods
        /// <summary>
        /// Lists the distinct combinations of integration type, entity type, use type and mapping
        /// kind among top-level entities (ParentEntityID IS NULL) of one publish set and direction.
        /// The direction is written into the text as the enum's numeric value, so the query has a
        /// single placeholder, for the publish set. isOleDb defaults to true here, which makes that
        /// placeholder a ?.
        /// </summary>
        internal static string GetLoadAllMappingHeaderTypeSql(MappingDirection direction, bool isAccessDb, bool isOleDb = true)
        {
            var schemQualifier = getSchemaQualifier(isAccessDb);

            var sqlFormat = @"
SELECT DISTINCT [{0}],
       [{1}],
       [{2}],
       [{3}]
FROM {4}[CT_MappedEntity]
WHERE [{5}] = {6}
   AND [{7}] IS NULL
   AND [{8}] = {9}";

            // The arguments follow the {0}..{9} slots in order. Adding a column means renumbering
            // both the format text and this list.
            string sql = string.Format(sqlFormat, 
                                        Column_IntegrationType,
                                        Column_EntityType,
                                        Column_EntityUseType,
                                        Column_MappingKind,
                                        schemQualifier,
                                        Column_PublishSetID,
                                        isOleDb ? "?" : Param_PublishSetId,
                                        Column_ParentEntityID,
                                        Column_Direction,
                                        (int)direction);
            return sql;
        }

        /// <summary>
        /// Loads the outbound property mappings of one entity in one publish set, optionally only
        /// the enabled ones and optionally filtered by series and by environment. In ? mode the
        /// marker order is publish set, entity, then the series value twice when that filter is on,
        /// then the environment value twice when that filter is on. isOleDb and isAccessDb both
        /// default to false.
        /// </summary>
        internal static string GetLoadOutboundPropSql(bool enabledOnly, bool includeSeriesCriteria, bool includeEnvFilter, bool isOleDb = false, bool isAccessDb = false)
        {
            var schemaQualifier = getSchemaQualifier(isAccessDb);

            // A row matches a series when its '|'-wrapped list contains the series: '|S1|S2|' LIKE
            // '%|S2|%' is true, and wrapping stops S1 from matching S10. A catch-all row (NULL, ''
            // or 'All') matches only when no other row for the same entity, publish set and target
            // attribute lists that series. So with a catch-all row A and a row B holding 'S1|S2',
            // the series S2 returns only B, while S3 returns only A. Environments work the same
            // way, without 'All'.
            var sql = $@"
SELECT  [ma].[MappedOutboundPropID]
       ,[ma].[TargetAttributeName]
       ,[ma].[SourcePropID]
       ,[ma].[IsEnabled]
       ,[ma].[TargetDataType]
       ,[ma].[SeriesID]
       ,[ma].[Environments]
       ,[ma].[MaxLength]
       ,[ma].[DefaultValue]
       ,[ma].[MissingBehavior]
       ,[ma].[ConfigAggregate]
       ,[ma].[LineAggregate]
       ,[ma].[RefEntityName]
       ,[ma].[RefEntitySetName]
       ,[ma].[HostHeaderName]
FROM { schemaQualifier }[CT_MappedOutboundProp] AS [ma]
WHERE [ma].[PublishSetID]           = { (isOleDb ? "?" : Param_PublishSetId) }
   AND [ma].[MappedEntityID]        = { (isOleDb ? "?" : Param_MappedEntityId) }{
(!enabledOnly ? string.Empty : 
   $@"
   AND [ma].[IsEnabled] = 1")
}{
(!includeSeriesCriteria ? string.Empty : 
   $@"
   AND ((( [ma].[SeriesID] IS NULL 
           OR [ma].[SeriesID] = 'All' 
           OR [ma].[SeriesID] = '') 
           AND NOT EXISTS
           (SELECT TOP 1 [MappedOutboundPropID]
               FROM { schemaQualifier }[CT_MappedOutboundProp] AS [inner]
               WHERE [inner].[MappedEntityID] = [ma].[MappedEntityID]
                     AND [inner].[PublishSetID] = [ma].[PublishSetID]
                     {(!enabledOnly ? string.Empty : "AND [inner].[IsEnabled] = 1")}
                     AND [inner].[TargetAttributeName] = [ma].[TargetAttributeName]
                     AND ('|' + [inner].[SeriesID] + '|') LIKE('%|' + { (isOleDb ? "?" : Param_SeriesId) } + '|%') 
           )
         )
         OR ('|' + [ma].[SeriesID] + '|') LIKE ('%|' + { (isOleDb ? "?" : Param_SeriesId) } + '|%') )")
}{
    (!includeEnvFilter ? string.Empty : 
$@"
   AND ((( [ma].[Environments] IS NULL 
           OR [ma].[Environments] = '' ) 
           AND NOT EXISTS
           (SELECT TOP 1 [MappedOutboundPropID]
               FROM { schemaQualifier }[CT_MappedOutboundProp] AS [inner]
               WHERE [inner].[MappedEntityID] = [ma].[MappedEntityID]
                     AND [inner].[PublishSetID] = [ma].[PublishSetID]
                     {(!enabledOnly ? string.Empty : "AND [inner].[IsEnabled] = 1")}
                     AND [inner].[TargetAttributeName] = [ma].[TargetAttributeName]
                     AND ('|' + [inner].[Environments] + '|') LIKE('%|' + { (isOleDb ? "?" : Param_Environment) } + '|%')
           )
         )
         OR ('|' + [ma].[Environments] + '|') LIKE ('%|' + { (isOleDb ? "?" : Param_Environment) } + '|%') )") 
}";

            return sql;
        }

        /// <summary>
        /// Shared SELECT for inbound property rows. It writes a WHERE clause only if the publish
        /// set filter or the environment filter is on, and it starts the environment filter with
        /// AND or WHERE depending on that. Unlike the outbound filter, a row with no environments
        /// always matches here; there is no override by more specific rows.
        /// </summary>
        private static string getLoadInboundPropBaseSql(bool includePubSet, bool isAccessDb, bool includeEnvFilter, bool isOleDb)
        {
            var schemaQualifier = getSchemaQualifier(isAccessDb);

            // In ? mode the marker order is publish set, if included, then environment, if
            // included. Callers append their own condition after these.
            string sql = $@"
SELECT  [mp].[MappedInboundPropID]
       ,[mp].[MappedEntityID]
       ,[mp].[PropID]
       ,[mp].[DataType]
       ,[mp].[AttributeName]
       ,[mp].[IsEnabled]
       ,[mp].[Format]
       ,[mp].[DefaultValue]
       ,[mp].[Environments]
       ,[mp].[Nullability]
FROM { schemaQualifier }[CT_MappedInboundProp] AS [mp]
{ (includePubSet ? "WHERE [mp].[PublishSetID]     = " + (isOleDb ? "?" : Param_PublishSetId) : string.Empty) }
{ (includeEnvFilter ? $" { (includePubSet ? "AND" : "WHERE") } ( [mp].[Environments] IS NULL OR [mp].[Environments] = '' OR ('|' + [mp].[Environments] + '|') LIKE ('%|' + { (isOleDb ? "?" : Param_Environment) } + '|%') )" : string.Empty) }";

            return sql;
        }

        /// <summary>
        /// Adds the entity condition after the base query. It uses AND when the base already opened
        /// a WHERE clause, which happens when either filter is on, and WHERE otherwise. The entity
        /// marker is therefore last, after any publish set and environment markers.
        /// </summary>
        internal static string GetLoadInboundPropByEntitySql(bool isAccessDb, bool includePubSet, bool includeEnvFilter, bool isOleDb = true)
        {
            var sql = $@"
{getLoadInboundPropBaseSql(includePubSet, isAccessDb, includeEnvFilter, isOleDb)}
   { (includePubSet || includeEnvFilter ? "AND" : "WHERE") } [mp].[MappedEntityID] = {(isOleDb ? "?" : Param_MappedEntityId)}";

            return sql;
        }

        /// <summary>
        /// Calls the base query without the environment filter, so only includePubSet decides
        /// between AND and WHERE. The inbound property id marker comes after the publish set marker
        /// when there is one.
        /// </summary>
        internal static string GetLoadInboundPropByIdSql(bool isAccessDb, bool includePubSet, bool isOleDb = true)
        {
            string sql = $@"
{getLoadInboundPropBaseSql(includePubSet, isAccessDb, false, isOleDb)}
   {(includePubSet ? "AND" : "WHERE")} [mp].[MappedInboundPropID] = {(isOleDb ? "?" : Param_MappedInboundPropID)}";

            return sql;
        }

        /// <summary>
        /// Shared SELECT for relationship rows. The direction condition is always present, with the
        /// literal 0 written into the text, so the WHERE clause always exists and callers append
        /// with AND. Slot {7} carries the optional publish set condition, which ends with its own
        /// AND.
        /// </summary>
        private static string getLoadInboundRelationshipBaseSql(bool includePubSet, bool isAccessDb, bool isOleDb)
        {
            var schemaQualifier = getSchemaQualifier(isAccessDb);

            string sqlFormat = @"
SELECT [me].[{0}]
      ,[me].[{1}]
      ,[me].[{2}]
      ,[me].[{3}]
      ,[me].[{4}]
      ,[me].[{5}]
FROM {6}[CT_MappedEntity] AS [me]
WHERE {7}
    [{8}] = {9}";

            string sql = string.Format(sqlFormat, 
                                        Column_MappedEntityID,
                                        Column_EntityType,
                                        Column_TypeCondition,
                                        Column_ParentEntityID,
                                        Column_EntityUseType,
                                        Column_MappingKind,
                                        schemaQualifier,
                                        includePubSet ? $"[me].[{Column_PublishSetID}] = { (isOleDb ? "?" : Param_PublishSetId) } AND" : string.Empty,
                                        Column_Direction,
                                        0);

            return sql;
        }

        /// <summary>
        /// Filters either by parent, returning every relationship row whose ParentEntityID equals
        /// the value, or by the row's own MappedEntityID. In both cases there is a single trailing
        /// marker, after any publish set marker.
        /// </summary>
        internal static string GetLoadInboundRelationshipByIdSql(bool hasParentEntityID, bool includePubSet, bool isAccessDb, bool isOleDb)
        {
            var getAllBaseSql = getLoadInboundRelationshipBaseSql(includePubSet, isAccessDb, isOleDb);
            var sql = $@"
{getAllBaseSql}
{(hasParentEntityID ? $"   AND [me].[{Column_ParentEntityID}] = { (isOleDb ? "?" : Param_ParentEntityId) }" : $"   AND [me].[{Column_MappedEntityID}] = { (isOleDb ? "?" : Param_MappedEntityId) }")}";

            return sql;
        }
        
        /// <summary>
        /// Marker order is publish set (if included), integration type, entity type, then use type
        /// when hasUseType is set. The use type condition is appended last, so its value must be
        /// added last.
        /// </summary>
        internal static string GetLoadInboundRelationshipByIntegrationEntityTypeSql(bool includePubSet, bool isAccessDb, bool isOleDb, bool hasUseType = false)
        {
            var sql = $@"
{getLoadInboundRelationshipBaseSql(includePubSet, isAccessDb, isOleDb)}
   AND IntegrationType = {(isOleDb ? "?" : Param_IntegrationType)}
   AND EntityType      = {(isOleDb ? "?" : Param_EntityType)}";

            if (hasUseType)
            {
                sql = $@"{sql}
   AND [me].[EntityUseType] = {(isOleDb ? "?" : Param_EntityUseType)}";
            }

            return sql;
        }

        /// <summary>
        /// Lists every relationship key of one entity across all publish sets, since there is no
        /// publish set condition. It has a single entity placeholder.
        /// </summary>
        internal static string GetLoadInboundRelationKeyByEntitySql(bool isAccessDb, bool isOleDb)
        {
            var schemaQualifier = getSchemaQualifier(isAccessDb);

            string sql = $@"
SELECT [mrk].[MappedRelationshipKeyID]
      ,[mrk].[KeyName]
      ,[mrk].[TargetAttribute]
      ,[mrk].[SourceAttribute]
FROM { schemaQualifier }[CT_MappedRelationshipKey] AS [mrk]
WHERE [mrk].[MappedEntityID] = {(isOleDb ? "?" : Param_MappedEntityId)}";

            return sql;
        }

        /// <summary>
        /// Looks up a relationship key by its id alone, without any publish set or entity
        /// condition.
        /// </summary>
        internal static string GetLoadInboundRelationKeyByIdSql(bool isAccessDb, bool isOleDb)
        {
            var schemaQualifier = getSchemaQualifier(isAccessDb);

            string sql = $@"
SELECT [mrk].[MappedRelationshipKeyID]
      ,[mrk].[KeyName]
      ,[mrk].[TargetAttribute]
      ,[mrk].[SourceAttribute]
FROM { schemaQualifier }[CT_MappedRelationshipKey] AS [mrk]
WHERE [mrk].[MappedRelationshipKeyID] = {(isOleDb ? "?" : Param_MappedRelationshipKeyID)}";

            return sql;
        }

        /// <summary>
        /// Shared SELECT for entity rows. The direction is written into the text as a number, and
        /// the optional publish set condition, with its trailing AND, goes into slot {10}. Because
        /// the direction condition is always present, callers append further conditions with AND.
        /// </summary>
        private static string getLoadEntityBaseSql(bool isAccessDb, bool isOleDb, int direction, bool includePubSetCriteria)
        {
            var schemaQualifier = getSchemaQualifier(isAccessDb);

            var sqlFormat = @"
SELECT  [me].[{0}]
       ,[me].[{1}]
       ,[me].[{2}]
       ,[me].[{3}]
       ,[me].[{4}]
       ,[me].[{5}]
       ,[me].[{6}]
       ,[me].[{7}]
       ,[me].[{8}]
FROM {9}[CT_MappedEntity] AS [me]
WHERE {10}
   [me].[{11}]                = {12}";

            // The arguments follow the {0}..{12} slots in order. Changing the SELECT list means
            // renumbering the later slots and the arguments together.
            var sql = string.Format(sqlFormat, 
                                    Column_MappedEntityID,
                                    Column_IntegrationType,
                                    Column_EntityType,
                                    Column_MappingKind,
                                    Column_ParentEntityID,
                                    Column_TypeCondition,
                                    Column_EntityUseType,
                                    Column_IdAttr,
                                    Column_MappingKind,
                                    schemaQualifier,
                                    includePubSetCriteria ? $"[me].[{Column_PublishSetID}]              = { (isOleDb ? "?" : Param_PublishSetId) } AND " : string.Empty,
                                    Column_Direction,
                                    direction);
            return sql;
        }

        /// <summary>
        /// Appends the MappedEntityID condition to the entity base query. Markers come in the order
        /// publish set (if included), then entity id.
        /// </summary>
        internal static string GetLoadEntityByIdSql(bool includePubSetCriteria, MappingDirection direction, bool isOleDb = false, bool isAccessDb = false)
        {
            string sql = $@"
{getLoadEntityBaseSql(isAccessDb, isOleDb, (int)direction, includePubSetCriteria)}
   AND [me].[MappedEntityID]          = {(isOleDb ? "?" : Param_MappedEntityId)}";

            return sql;
        }

        /// <summary>
        /// Markers come in the order publish set (if included), integration type, entity type,
        /// mapping kind, then use type when hasUseType is set.
        /// </summary>
        internal static string GetLoadEntityByTypeAndIntegrationSql(bool includePubSetCriteria, MappingDirection direction, bool hasUseType, bool isOleDb = false, bool isAccessDb = false)
        {
            string sql = $@"
{getLoadEntityBaseSql(isAccessDb, isOleDb, (int)direction, includePubSetCriteria)}
   AND [me].[IntegrationType]          = {(isOleDb ? "?" : Param_IntegrationType)}
   AND [me].[EntityType]    = {(isOleDb ? "?" : Param_EntityType)}
   AND [me].[MappingKind]    = {(isOleDb ? "?" : Param_MappingKind)}{(hasUseType ? $"{Environment.NewLine}   AND [me].[EntityUseType] = {(isOleDb ? "?" : Param_EntityUseType)}" : string.Empty)}";

            return sql;
        }

        /// <summary>
        /// Markers come in the order publish set (if included), integration type, use type when
        /// hasUseType is set, and parent last. The use type condition comes before the parent
        /// condition, so their values must be added in that order.
        /// </summary>
        internal static string GetLoadReferenceEntityByTypeAndIntegrationSql(bool includePubSetCriteria, MappingDirection direction, bool hasUseType, bool isOleDb = false, bool isAccessDb = false)
        {
            string sql = $@"
{getLoadEntityBaseSql(isAccessDb, isOleDb, (int)direction, includePubSetCriteria)}
   AND [me].[IntegrationType] = {(isOleDb ? "?" : Param_IntegrationType)}
{(hasUseType ? $"   AND [me].[EntityUseType]   = {(isOleDb ? "?" : Param_EntityUseType)}" : string.Empty)}
   AND [me].[ParentEntityID] = {(isOleDb ? "?" : Param_ParentEntityId)}";

            return sql;
        }

        /// <summary>
        /// Returns every entity row of the given direction whose ParentEntityID equals the value,
        /// with an optional publish set condition.
        /// </summary>
        internal static string GetLoadReferenceEntitiesByParentIdSql(bool includePubSetCriteria, MappingDirection direction, bool isOleDb = false, bool isAccessDb = false)
        {
            string sql = $@"
{getLoadEntityBaseSql(isAccessDb, isOleDb, (int)direction, includePubSetCriteria)}
   AND [me].[ParentEntityID] = {(isOleDb ? "?" : Param_ParentEntityId)}";

            return sql;
        }

        /// <summary>
        /// Produces the same text as GetLoadEntityByIdSql: the base entity query plus a
        /// MappedEntityID condition.
        /// </summary>
        internal static string GetLoadReferenceEntityByIdSql(bool includePubSetCriteria, MappingDirection direction, bool isOleDb = false, bool isAccessDb = false)
        {
            string sql = $@"
{getLoadEntityBaseSql(isAccessDb, isOleDb, (int)direction, includePubSetCriteria)}
   AND [me].[MappedEntityID]          = {(isOleDb ? "?" : Param_MappedEntityId)}";

            return sql;
        }

        /// <summary>
        /// Like GetLoadAllMappingHeaderTypeSql, but it filters by integration type instead of
        /// direction. Markers come in the order publish set, then integration type, and only
        /// top-level rows (ParentEntityID IS NULL) are considered.
        /// </summary>
        internal static string GetEntityMappingsInfosSql(bool isAccessDb, bool isOleDb = true)
        {
            var schemaQualifier = getSchemaQualifier(isAccessDb);

            string sql = $@"
SELECT DISTINCT [IntegrationType],
       [EntityType],
       [EntityUseType],
       [MappingKind]      
FROM {schemaQualifier}[CT_MappedEntity]
WHERE [PublishSetID] = {(isOleDb ? "?" : Param_PublishSetId)}
AND [ParentEntityID] IS NULL
AND [IntegrationType] = {(isOleDb ? "?" : Param_IntegrationType)}";

            return sql;
        }

        /// <summary>
        /// Inserts an environment name only when CT_Environment has no row with that name. In ?
        /// mode the same name must be supplied twice, once for the value and once for the NOT
        /// EXISTS check. The table name carries no schema prefix in either dialect.
        /// </summary>
        internal static string GetInsertEnvironmentSql(bool isOleDb = true)
        {
            // COUNT(*) over the table always returns exactly one row, even when the table is
            // empty, so the SELECT yields either one row to insert or, when the name already
            // exists, none. Running it twice with the same name adds at most one row.
            var sql = $"INSERT INTO CT_Environment ([Name]) SELECT TOP 1 ({ (isOleDb ? "?" : Param_Environment) }) FROM (SELECT COUNT(*) AS [C] FROM CT_Environment) AS [T1] WHERE NOT EXISTS (SELECT 1 FROM CT_Environment WHERE [Name] = { (isOleDb ? "?" : Param_Environment) })";

            return sql;
        }
        #endregion

    }
}
