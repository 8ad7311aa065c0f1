/*
 * Resolves everything an input helper picker needs from the posted source designation: the source
 * selection and property, its current value, the saved database connection and the SQL text that
 * feeds the popup. The constructor does this eagerly and throws on any designation it cannot
 * resolve, HTML-encoding the designation in its messages. InitFromConfig then reads key and value
 * column names through the config reader, builds column data from a schema-only run of that SQL,
 * and sets the default sort. The cache uses DataSourceSql, DataSourceConnection and the column
 * list to build and run its paged query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Renlerio.Common;
using Renlerio.Common.Configuration;
using Settings = Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Web;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Utility;
using ExpMath = Renlerio.Core.Utility.MathUtil;
using StringExt = Renlerio.Core.Utility.StringExt;
using GuidExt = Renlerio.Common.Utility.GuidExt;
using Renlerio.MPC.Common.Controls;
using Renlerio.MPC.Common.CustomFunctions;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;
using Renlerio.RegexLib.WebConfig;
using IDbCommand = System.Data.IDbCommand;

namespace Renlerio.MPC.Common.Picker
{
    /// <summary>
    /// Defines the PickerParameters associated with the InputHelperPicker
    /// </summary>
    public sealed class InputHelperPickerParameters : PickerParametersBase
    {
        readonly CompatEngine _engine;
        /// <summary>
        /// Selection whose property value supplies the popup's SQL text.
        /// </summary>
        readonly Selection _selDataSource;
        /// <summary>
        /// Connection named by the source property's UI template item; only database connections
        /// are accepted.
        /// </summary>
        readonly SavedConnection _cxnDataSource;

        string _keyColumnName;
        string _valueColumnName;

        public InputHelperPickerParameters(string source, IDictionary<string, string> args) : base(args)
        {
            Source = source;
            PickerType = PickerType.InputHelper;

            _engine = UserState.Util.GetEngineDirect();

            #region resolve source
            var regex = new RegConfigPostback();

            // The source must match RegConfigPostback, which yields a base-36 property key and a
            // client Id.
            var matcher = regex.Match(source);
            if (!matcher.Success)
                throw new Exception("Invalid property designation for Input Helper: " + HttpContext.Current.Server.HtmlEncode(source));

            var sourcePropKey = matcher.Groups["propId"].Value;
            var sourceClientId = matcher.Groups["clientId"].Value;

            SourceSelection = _engine.CategoryOptionInfo.GetSelectionByClientId(sourceClientId);

            // The property key arrives base-36 encoded and is decoded before the lookup.
            var actualPropId = ExpMath.FromBase36(sourcePropKey);
            SourceProperty = SourceSelection.Category.GetProperty(actualPropId);

            // Hidden properties are rejected. sourceCatId and sourcePropId read SourceSelection
            // and SourceProperty, so they can only be used once both are set.
            if (_engine.Fps.IsHidden(SourceProperty.Row, SourceSelection.Col))
            {
                throw new Exception(string.Format("Invalid property designation for Input Helper: {0}; [{1}.{2}] is hidden.", HttpContext.Current.Server.HtmlEncode(source), sourceCatId, sourcePropId));
            }
            #endregion

            // Null when the property has no value.
            this.InitialValue = _engine.GetPropValue(SourceSelection, actualPropId)?.ToString();

            #region resolve data source
            // The UI template item for the source property names the connection and the data
            // source; a property without one is rejected at the end.
            var useItem = _engine.GetUITemplateCacheItem(sourceCatId, sourcePropId);
            if (useItem != null)
            {
                var connId = useItem.ConnectionId;
                if (!GuidExt.IsEmpty(connId))
                {
                    _cxnDataSource = MasterCache.GetSavedConnectionCache(_engine.Series).GetConnection(connId);
                }

                // Rejects an empty connection Id, one that resolves to SavedConnection.Empty, and
                // one that is not a database connection.
                if (GuidExt.IsEmpty(connId) || SavedConnection.Empty == _cxnDataSource || !_cxnDataSource.IsDatabaseConnection)
                {
                    throw new Exception(string.Format("Invalid data source connection for Input Helper: {0}.", connId));
                }

                var propertyRegex = new RegProperty();

                var dataSource = useItem.DataSource;
                // The data source must be a property reference; its CATID group may be blank.
                var matcher2 = propertyRegex.Match(dataSource);
                if (!matcher2.Success)
                    throw new Exception(string.Format("Invalid data source designation for Input Helper: {0}; [{1}.{2}] contains an invalid property reference.", HttpContext.Current.Server.HtmlEncode(dataSource), sourceCatId, sourcePropId));

                var dataSourceCatId = matcher2.Groups["CATID"].Value;
                var dataSourcePropId = matcher2.Groups["PROPID"].Value;

                if (string.IsNullOrEmpty(dataSourceCatId) || StringExt.AreEqual(dataSourceCatId, sourceCatId))
                {
                    // Note: when the data source category is not specified or is specified to the same category as the source, we use the selection where the picker button was spawned.
                    //       This is to keep with the tradition that the original input helper designation was only a property designation and indeed it was required to share the
                    //       same category as the source.
                    _selDataSource = SourceSelection;
                }
                else
                {
                    var catDataSource = _engine.CategoryOptionInfo.GetCategoryById(dataSourceCatId);
                    // Another category contributes its first selection, or null when it has none,
                    // which the next check rejects.
                    _selDataSource = catDataSource.Selections.EnumSelections().FirstOrDefault();
                }

                if (_selDataSource == null)
                {
                    throw new Exception(string.Format("Invalid data source designation for Input Helper: {0}; [{1}.{2}] contains an unresolved data source category.", HttpContext.Current.Server.HtmlEncode(dataSource), sourceCatId, sourcePropId));
                }

                var dataSourceProp = _engine.CategoryOptionInfo.GetProperty(_selDataSource.Category.Id, dataSourcePropId);
                // The property's current value is the SQL text the popup runs.
                var value = _engine.GetPropValue(_selDataSource, dataSourceProp.Row);

                DataSourceSql = value.ToString();
            }
            else
            {
                throw new Exception(string.Format("Invalid property designation for Input Helper: {0}; [{1}.{2}] has no input helper specified.", HttpContext.Current.Server.HtmlEncode(source), sourceCatId, sourcePropId));
            }
            #endregion
        }

        private string sourceCatId { get { return SourceSelection.Category.Id; } }
        private string sourcePropId { get { return SourceProperty.Id; } }

        /// <summary>
        /// Order matters: creating the reader applies config overrides to settings, columns must be
        /// set before SetDefaultSort resolves sort names through GetColumnIndex, and the column set
        /// is built last from the finished parameters.
        /// </summary>
        public override PickerColumnSet InitFromConfig(PickerConfigSettings settings)
        {
            var reader = new InputHelperPickerConfigReader(this, settings);

            _keyColumnName = reader.GetKeyColumnName();
            _valueColumnName = reader.GetValueColumnName();

            SetColumnData(getQueryColumns(reader));
            SetDefaultSort(reader.GetSortSpec(GetColumnIndex));
            var columnSet = new PickerColumnSet(this, reader);
            return columnSet;
        }

        public string KeyColumnName => _keyColumnName;
        public string ValueColumnName => _valueColumnName;

        #region StandardPickerParameter Definitions

        /// <summary>
        /// The popup has no categories and allows only one selection.
        /// </summary>
        public override int CategoryCount => 0;

        public override IEnumerable<UserCategory> EnumCategories()
        {
            yield break;
        }

        public override UserCategory CategoryByIndex(int index)
        {
            return null;
        }

        public override bool AllowMultipleSelection => false;

        #endregion

        #region InputHelperPickerParameters Specific

        public IUserCategory SourceCategory { get { return SourceSelection.Category; } }
        public UserProperty SourceProperty { get; }
        public string DataSourceSql { get; }
        public SavedConnection DataSourceConnection => _cxnDataSource;
        public Selection SourceSelection { get; }
        public string InitialValue { get; }

        #endregion

        /// <summary>
        /// Runs DataSourceSql with SchemaOnly to learn its fields without reading rows, making one
        /// column per field in the query's own order, which the cache's CTE column list depends on.
        /// Query errors propagate to the caller; the impersonator is disposed in finally either
        /// way.
        /// </summary>
        private IEnumerable<PickerColumnInfo> getQueryColumns(InputHelperPickerConfigReader reader)
        {
            var columnInformation = new List<PickerColumnInfo>();

            var inputs = new FilterListInputs(reader);

            RevertImpersonator impersonator = null;
            try
            {
                if (_cxnDataSource.RevertIdentity)
                {
                    impersonator = new RevertImpersonator();
                }

                using (var dbConn = ConnectionUtil.DbAcquireConnection(_cxnDataSource, Settings.ExpSettings.Site.EnvironmentName))
                {
                    using (var dbCommand = dbConn.CreateCommand())
                    {
                        dbCommand.CommandText = DataSourceSql;
                        dbCommand.CommandType = CommandType.Text;
                        dbCommand.CommandTimeout = 30;

                        using (var reader2 = dbCommand.ExecuteReaderWithRetry(CommandBehavior.SchemaOnly | CommandBehavior.CloseConnection))
                        {
                            for (int i = 0; i < reader2.FieldCount; ++i)
                            {
                                string fieldName = reader2.GetName(i);
                                // Config values win; the field's CLR type only fills in a missing
                                // data type or format.
                                string dataType = reader.GetDataTypeDirect(fieldName);

                                if (string.IsNullOrEmpty(dataType))
                                    dataType = PickerColumnDataType.ResolveFromSqlFieldType(reader2.GetFieldType(i));

                                string format = reader.GetFormat(fieldName);
                                if (string.IsNullOrEmpty(format))
                                    format = PickerColumnFormat.ResolveFromSqlFieldType(reader2.GetFieldType(i));

                                // A format of visual, in any letter case, marks the column as
                                // visual.
                                bool isVisual = format.ToLowerInvariant() == "visual";
                                string preFilter = reader.GetPreFilter(fieldName);

                                int colDisplayIndex = reader.GetColumnDisplayIndex(fieldName);

                                ClientListDefn clientListDefn;
                                (string[], string[]) lines;
                                string runtimeFilterListUUID;
                                // Resolves the column's filter list; only the first array of lines
                                // and the runtime list Id are kept from the results.
                                this.DetermineFilterList("input helper", inputs, sourceCatId, fieldName, GetFilterList, out clientListDefn, out lines, out runtimeFilterListUUID);

                                columnInformation.Add(new PickerColumnInfo(fieldName, fieldName, dataType, format, lines.Item1, clientListDefn, preFilter,
                                    isVisual, false, null, null, true, colDisplayIndex, false, false, SourceAttribute.None) { RuntimeFilterListId = runtimeFilterListUUID });
                            }
                        } // reader
                    } // using dbCommand
                } // using dbConn
            }
            finally
            {
                impersonator?.Dispose();
            }

            return columnInformation;
        }
    }
}
