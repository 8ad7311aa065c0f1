/*
 * Builds the configuration for a picker whose rows come from one query: SQL or a CRM fetch query,
 * run on a saved connection, whose results supply values for a single target option. The
 * constructor does all the lookup work up front. It reads the cached dialog settings and takes the
 * query definition either from the CT_OptionQuery table or straight from those settings. It then
 * resolves property references for the category and target option, validates the connection and
 * expands the query text into _dataSource. InitFromConfig must run afterwards; it reads
 * result-column metadata, sets column data and default sort, fills the per-category display-column
 * map and computes known-property indices. GetCategoryDisplayFieldIndex reads the map that
 * InitFromConfig fills.
 */
using Renlerio.Common;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Utility;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Controls;
using Renlerio.MPC.Common.CustomFunctions;
using Renlerio.MPC.Common.DataAccess.Impl;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.MSCrm;
using Renlerio.MPC.Common.QueryMappingInfo;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common.Utility;
using Renlerio.RegexLib.Common.Query;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;

namespace Renlerio.MPC.Common.Picker
{
	/// <summary>
	/// Provides an interface to obtain the categories, properties and options that define a picker configuration.
	/// </summary>
	public sealed class OptionQueryPickerParameters : PickerParametersBase
	{
		private readonly CompatEngine _engine;
		private readonly WebIntegratorBase _webIntegrator;
		private readonly OptionQuerySourceType _sourceType;
		private readonly DynamicQueryType _queryType;
		private readonly string _dataSource;
		private readonly QueryMappings _mappings;
		/// <summary>
		/// Resolved from the query's ConnectionId; its ConnectionType picks the query type and the
		/// escaping used in getDataSource.
		/// </summary>
		private readonly SavedConnection _cxnDataSource;
		/// <summary>
		/// Holds only the target option's category, added by the constructor; buildCatSettingsMap
		/// numbers categories by their position here.
		/// </summary>
		private readonly List<IUserCategory> _categories;
		/// <summary>
		/// Not readonly because InitFromConfig sets it; it stays null until then.
		/// </summary>
		private string _keyColumnName;
		private readonly OptionQueryInfo _queryInfo;
		/// <summary>
		/// Keyed by category ClientId; filled by buildCatSettingsMap and read by
		/// GetCategoryDisplayFieldIndex.
		/// </summary>
		private readonly CaseInsensitiveDictionary<CatSettings> _catSettingsMap = new CaseInsensitiveDictionary<CatSettings>();

		/// <summary>
		/// The false initializer is replaced in the constructor once the target option's category
		/// is known.
		/// </summary>
		public override bool AllowMultipleSelection { get; } = false;

		public bool DataPagingEnabled { get; internal set; } = true;

		/// <summary>
		/// Option Query Picker
		/// </summary>
		/// <param name="source">DataSource ID</param>
		/// <param name="webIntegrator"></param>
		/// <param name="args">Other arguments</param>
		public OptionQueryPickerParameters(string source, WebIntegratorBase webIntegrator, IDictionary<string, string> args) : base(args)
		{
			Source = source;
			PickerType = PickerType.OptionQuery;
			_engine = UserState.Util.GetEngineDirect();
			_categories = new List<IUserCategory>();
			// A null integrator is rejected with an ArgumentException that names the parameter.
			_webIntegrator = webIntegrator ?? throw new ArgumentException("The webIntegrator parameter cannot be null.", "webIntegrator");
			// The "as" cast leaves IntegratorQueryProxy null when the integrator does not
			// implement IWebIntegratorQuery.
			IntegratorQueryProxy = _webIntegrator as IWebIntegratorQuery;

			OptionQueryDialogSettings settings = _engine.GetOptionQueryTemplateCacheItem(source);
			if (settings == null)
				throw new Exception("Invalid settings designation for Option Query: " + source + "; no settings exist for ID.");

			// A null SourceType means Property; any other value must parse as an
			// OptionQuerySourceType name, or Enum.Parse throws.
			_sourceType = settings.SourceType == null ? OptionQuerySourceType.Property : (OptionQuerySourceType)Enum.Parse(typeof(OptionQuerySourceType), settings.SourceType);
			// getOptionQueryInfo branches on _sourceType, so the assignment above has to come
			// first.
			OptionQueryInfo queryInfo = getOptionQueryInfo(settings);
			// Stored before the null check because getDataSource later reads
			// _queryInfo.RelCategoryId.
			_queryInfo = queryInfo;
			if (queryInfo == null) throw new Exception("Option Query not found: " + settings.DataSource);

			if (string.IsNullOrWhiteSpace(queryInfo.TargetOptionId)) throw new Exception("Option Query target option not specified.");

			// The category is resolved first because it is the fallback category for a
			// target-option token that names no category of its own.
			queryInfo.RelCategoryId = resolvePropertyReference(queryInfo.RelCategoryId);
			queryInfo.TargetOptionId = resolvePropertyReference(queryInfo.TargetOptionId, queryInfo.RelCategoryId);

			TargetOption = _engine.CategoryOptionInfo.LoadOptionById(queryInfo.TargetOptionId);
			if (TargetOption == null) throw new Exception("Target Option not found: " + queryInfo.TargetOptionId + ".");

			// Multiple selection is allowed only when the category is both multi-option and
			// multi-select.
			AllowMultipleSelection = TargetOption.Category.IsMultiOption && TargetOption.Category.IsMultiSelect;
			_categories.Add(TargetOption.Category);

			if (!queryInfo.ConnectionId.IsEmpty())
			{
				_cxnDataSource = MasterCache.GetSavedConnectionCache(_engine.Series).GetConnection(queryInfo.ConnectionId);
			}

			// The ID is checked first, because with an empty ID _cxnDataSource is never looked up;
			// a lookup that returns SavedConnection.Empty is rejected too.
			if (queryInfo.ConnectionId.IsEmpty() || SavedConnection.Empty == _cxnDataSource)
			{
				throw new Exception(string.Format("Invalid data source connection for Option Query: {0}.", queryInfo.ConnectionId));
			}

			// getDataSource reads _cxnDataSource.ConnectionType, so the connection must be
			// resolved before this call.
			_dataSource = getDataSource(queryInfo.Query);
			if (string.IsNullOrEmpty(_dataSource))
			{
				throw new Exception("Empty data source for Option Query.");
			}

			// CustomFetchQuery connections run fetch queries; every other connection type is
			// treated as SQL.
			_queryType = _cxnDataSource.ConnectionType == SavedConnectionType.CustomFetchQuery ? DynamicQueryType.CrmFetchQuery : DynamicQueryType.SqlQuery;
			// Falling back to QueryMappings.Empty lets later code test HasInputs and
			// HasColumnMappings without null checks.
			_mappings = queryInfo.ColumnMappings ?? QueryMappings.Empty;
		}

		/// <summary>
		/// Initialize from view setttings
		/// </summary>
		/// <param name="settings">configuration settings</param>
		/// <returns></returns>
		public override PickerColumnSet InitFromConfig(PickerConfigSettings settings)
		{
			OptionQueryPickerConfigReader reader = new OptionQueryPickerConfigReader(this, settings);
			_keyColumnName = reader.GetKeyColumnName();
			// Columns must be set before the sort spec, because GetColumnIndex turns the sort's
			// column names into indices.
			SetColumnData(getQueryColumns(reader));
			SetDefaultSort(reader.GetSortSpec(GetColumnIndex));
			PickerColumnSet columnSet = new PickerColumnSet(this, reader);
			// Each category's display column is the first column matching the reader's
			// selected-option-field precedence; buildCatSettingsMap turns a -1 (no match) into
			// column 0.
			buildCatSettingsMap((IUserCategory cat, IEnumerable<PickerColumn> columns) => PickerParametersBase.GetFirstColumnMatch(reader.GetSelectedOptionFieldPrecedence(), columns), columnSet.EnumColumns());

			// SalesCode is tried against column 0 ahead of any mapped column and maps to
			// "$optionid".
			var kips = new List<PickerKnownPropertyIndex>() { getKnownPropertyById("SalesCode", 0) };

			switch (reader.MappingBehavior(out bool showIndexPropertyOnly))
			{
				case PickerMappingBehavior.Default: kips.AddRange(getKnownPropertiesDefault(columnSet)); break;
				case PickerMappingBehavior.ByName: kips.AddRange(getKnownPropertiesByName(columnSet)); break;
				case PickerMappingBehavior.Explicit: kips.AddRange(getKnownPropertiesExplicit(columnSet)); break;
				// With no mapping, only the SalesCode entry above is kept.
				case PickerMappingBehavior.None: break;
			}

			SetKnownPropertyIndices(kips);
			return columnSet;
		}

		private string getDataSource(string query)
		{
			string ds;

			// For the Property source type, the query string is itself a property reference whose
			// value is the query text.
			if (_sourceType == OptionQuerySourceType.Property)
			{
				ds = PropertyUtil.GetValue(query, new FormulaTokenResolverSettings() { Engine = _engine, CategoryId = _queryInfo.RelCategoryId });
			}
			else
			{
				// Otherwise the query is literal text with embedded property tokens, each replaced
				// by that property's current value.
				var regEx = new RegToken_Property();
				MatchCollection matches = regEx.Matches(query);
				if (matches.Count > 0)
				{
					foreach (Match match in matches)
					{
						var catId = match.Groups["CATID"].Value;
						// A token without a category reads the property from the related category.
						if (string.IsNullOrEmpty(catId)) catId = _queryInfo.RelCategoryId;
						var propId = match.Groups["PROPID"].Value;
						var value = PropertyUtil.GetValue(catId, propId, _engine);
						// For SQL, single quotes are doubled so the value fits inside a quoted
						// literal (O'Brien becomes O''Brien); for fetch XML it is XML-escaped
						// (O&apos;Brien).
						value = _cxnDataSource.ConnectionType != SavedConnectionType.CustomFetchQuery ? value?.Replace("'", "''") : System.Security.SecurityElement.Escape(value);
						// Replace swaps every occurrence of the token text, so a repeated token is
						// filled in the first pass.
						query = query.Replace(match.Value, value);
					}
				}

				// Any tokens left after property substitution are resolved against the engine's
				// model.
				var tokenQuery = new TokenizedQuery(_engine.Model);
				ds = tokenQuery.ReplaceQueryTokens(query);
			}

			return ds;
		}

		private OptionQueryInfo getOptionQueryInfo(OptionQueryDialogSettings settings)
		{
			OptionQueryInfo queryInfo;

			// Stored definitions come from the database; non-blank settings then override the
			// target option and category, and a still-blank category falls back to the associated
			// UI category.
			if (_sourceType == OptionQuerySourceType.OptionQuery)
			{
				queryInfo = getOptionQueryInfoFromDatabase(settings);
				if (queryInfo == null) return null;

				if (!string.IsNullOrWhiteSpace(settings.TargetOptionId)) queryInfo.TargetOptionId = settings.TargetOptionId;
				if (!string.IsNullOrWhiteSpace(settings.RelCategoryId)) queryInfo.RelCategoryId = settings.RelCategoryId;
				if (string.IsNullOrWhiteSpace(queryInfo.RelCategoryId)) queryInfo.RelCategoryId = settings.AssociatedUiCategoryId;

				// Maps the $catid token, in any letter case, to the associated UI category ID; it
				// returns null for any other token.
				string replaceToken(string token, string data)
				{
					switch (token.ToLowerInvariant())
					{
						case "$catid":
							return settings.AssociatedUiCategoryId;
						default:
							return null;
					}
				}
				queryInfo.TargetOptionId = new TokenString(queryInfo.TargetOptionId).PerformReplacement(replaceToken);
				queryInfo.RelCategoryId = new TokenString(queryInfo.RelCategoryId).PerformReplacement(replaceToken);
			}
			else
			{
				// For other source types the settings' DataSource is the query text itself, with
				// no related category and no column mappings.
				queryInfo = new OptionQueryInfo(settings.ConnectionId, settings.TargetOptionId, null, settings.DataSource);
			}

			return queryInfo;
		}

		private OptionQueryInfo getOptionQueryInfoFromDatabase(OptionQueryDialogSettings settings)
		{
			OptionQueryInfo result = null;
			if (_sourceType == OptionQuerySourceType.OptionQuery)
			{
				if (!string.IsNullOrEmpty(settings.DataSource))
				{
					// The QueryID is placed inside a quoted literal with its single quotes
					// doubled; TOP(1) limits the read to a single definition.
					string sql = "SELECT TOP(1) ConnectionID, OptionID, RelCategoryID, Query, ColumnInfo FROM dbo.CT_OptionQuery " +
						string.Format("WHERE PublishSetID = {0} AND QueryID = '{1}'", _engine.PublishSetId, settings.DataSource.Replace("'", "''"));

					using (var cmd = new DataCommand(sql))
					{
						using (var reader = Data.GetDataReader(cmd))
						{
							if (reader.Read())
							{
								Guid cxnId = reader.GetString(0, DataReaderEmptyString.Null).GetGuid();
								string optionId = reader.GetString(1);
								// DataReaderEmptyString.Null reads empty strings in these columns
								// as null.
								string relCategoryId = reader.GetString(2, DataReaderEmptyString.Null);
								string query = reader.GetString(3, DataReaderEmptyString.Null);
								string columnsInfo = reader.GetString(4, DataReaderEmptyString.Null);

								// When no row matches, result stays null and the constructor
								// throws "Option Query not found".
								result = new OptionQueryInfo(cxnId, optionId, relCategoryId, query, columnsInfo);
							}
						}
					}
				}
			}

			return result;
		}

		private IEnumerable<PickerKnownPropertyIndex> getKnownPropertiesByName(PickerColumnSet columnSet)
		{
			var kips = new List<PickerKnownPropertyIndex>();
			// The index advances for skipped columns too, so ColumnIndex always matches the
			// column's position in EnumColumns.
			int index = 0;

			foreach (PickerColumn column in columnSet.EnumColumns())
			{
				if (!column.ColumnInfo.EnableMapping)
				{
					index++;
					continue;
				}

				// Mapping-enabled columns are matched to properties by their internal name.
				PickerKnownPropertyIndex kpi = getKnownPropertyById(column.InternalName, index);
				if (kpi != null)
				{
					kips.Add(kpi);
				}
				index++;
			}
			return kips;
		}
		private IEnumerable<PickerKnownPropertyIndex> getKnownPropertiesExplicit(PickerColumnSet columnSet)
		{
			var kips = new List<PickerKnownPropertyIndex>();
			int index = 0;

			foreach (PickerColumn column in columnSet.EnumColumns())
			{
				// Only mapping-enabled columns that name a TargetProperty take part.
				if (!column.ColumnInfo.EnableMapping || string.IsNullOrEmpty(column.ColumnInfo.TargetProperty))
				{
					index++;
					continue;
				}

				PickerKnownPropertyIndex kpi = getKnownPropertyById(column.ColumnInfo.TargetProperty, index);
				if (kpi != null)
				{
					kips.Add(kpi);
				}
				index++;
			}
			return kips;
		}
		private IEnumerable<PickerKnownPropertyIndex> getKnownPropertiesDefault(PickerColumnSet columnSet)
		{
			var kips = new List<PickerKnownPropertyIndex>();
			int index = 0;

			foreach (PickerColumn column in columnSet.EnumColumns())
			{
				if (!column.ColumnInfo.EnableMapping)
				{
					index++;
					continue;
				}

				// The configured TargetProperty is tried first; if it does not resolve, the
				// column's internal name is tried. For example, a column "Price" targeting
				// "ListPrice" falls back to "Price" when the category has no "ListPrice".
				PickerKnownPropertyIndex kpi = getKnownPropertyById(column.ColumnInfo.TargetProperty, index);
				if (kpi != null)
				{
					kips.Add(kpi);
					index++;
					continue;
				}

				kpi = getKnownPropertyById(column.InternalName, index);
				if (kpi != null)
				{
					kips.Add(kpi);
				}
				index++;
			}
			return kips;
		}

		private PickerKnownPropertyIndex getKnownPropertyById(string propId, int index)
		{
			string propClientId = null;

			// Only property IDs that KnownProperty permits to be assigned are mapped.
			if (KnownProperty.AllowsAssignment(propId))
			{
				switch (propId)
				{
					case "SalesCode":
					// SalesCode and OptionID both map to the option-ID client key.
					case "OptionID": propClientId = "$optionid"; break;
					case "Description": propClientId = "$optiondesc"; break;
					case "SubCatID":
						{
							// SubCatID is mapped only when the target category defines that
							// property.
							var prop = TargetOption.Category.GetProperty(propId);
							if (prop != null) propClientId = "$optionsubcatid";
						}
						break;

					default:
						{
							var prop = TargetOption.Category.GetProperty(propId);
							if (prop != null) propClientId = prop.ClientId;
						}
						break;
				}
			}

			// Returns null when the ID is not assignable or no property matched, and callers skip
			// null entries.
			var kips = propClientId == null ? null : new PickerKnownPropertyIndex()
			{
				ColumnIndex = index,
				PropClientId = propClientId,
				Text = propId
			};

			return kips;
		}

		#region Public Properties
		/// <summary>
		/// Gets the column name for which the key search will be conducted.
		/// </summary>
		public string KeyColumnName => _keyColumnName;

		/// <summary>
		/// Gets the number of categories that define the view.
		/// </summary>
		public override int CategoryCount => 1;

		/// <summary>
		/// Enumerates the categories that define the picker.
		/// </summary>
		/// <returns>UserCategory</returns>
		public override IEnumerable<UserCategory> EnumCategories() { yield break; }

		/// <summary>
		/// Gets a <see cref="UserCategory"/> object by index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public override UserCategory CategoryByIndex(int index) => null;

		/// <summary>
		/// Gets a reference to the option that is the result of the query.
		/// </summary>
		public UserOption TargetOption { get; }

		/// <summary>
		/// Gets the target option ID.
		/// </summary>
		public string TargetOptionId => TargetOption?.Id ?? string.Empty;

		/// <summary>
		/// Gets the category being evaluated.
		/// </summary>
		public string RelCategoryId => _queryInfo.RelCategoryId;

		/// <summary>
		/// Gets the data source.
		/// </summary>
		public string DataSource => _dataSource;

		/// <summary>
		/// Gets the Saved Connection.
		/// </summary>
		public SavedConnection DataSourceConnection => _cxnDataSource;

		/// <summary>
		/// Gets the column/parameter mappings between the query a target the property model.
		/// </summary>
		public QueryMappings Mappings => _mappings;

		/// <summary>
		/// Gets the property type of the datasource locator.
		/// </summary>
		public OptionQuerySourceType SourceType => _sourceType;

		/// <summary>
		/// Gets the query type specified in the connection.
		/// </summary>
		public DynamicQueryType QueryType => _queryType;

		public WebIntegratorBase WebIntegrator => _webIntegrator;

		public IWebIntegratorQuery IntegratorQueryProxy { get; }
		#endregion

		#region column data helper methods
		private IEnumerable<PickerColumnInfo> getQueryColumns(OptionQueryPickerConfigReader reader)
		{
			// Anything other than SqlQuery, meaning CrmFetchQuery, is read from the fetch XML
			// instead of being executed.
			return _queryType == DynamicQueryType.SqlQuery ? getColumnDataFromSqlQuery(reader) : getColumnDataFromFetchQuery(reader);
		}
		private IEnumerable<PickerColumnInfo> getColumnDataFromSqlQuery(OptionQueryPickerConfigReader reader)
		{
			var colHeadings = new List<PickerColumnInfo>();
			var filterListInputs = new FilterListInputs(reader);
			RevertImpersonator revertImpersonator = null;

			try
			{
				// When the connection asks for it, the current impersonation is reverted until the
				// finally block disposes the reverter.
				if (_cxnDataSource.RevertIdentity)
				{
					revertImpersonator = new RevertImpersonator();
				}

				using (System.Data.IDbConnection cn = ConnectionUtil.DbAcquireConnection(_cxnDataSource, Renlerio.Common.Configuration.Settings.ExpSettings.Site.EnvironmentName))
				{
					using (System.Data.IDbCommand cmd = cn.CreateCommand())
					{
						cmd.CommandText = _dataSource;
						cmd.CommandType = CommandType.Text;
						cmd.CommandTimeout = 30;

						// Parameters are bound from their formula sources so the schema-only run
						// can execute a query that declares them.
						if (_mappings.HasInputs)
						{
							var settings = new FormulaTokenResolverSettings()
							{
								PublishSet = _engine.Model,
								Engine = _engine,
								CategoryId = _queryInfo.RelCategoryId
							};

							foreach (QueryInputMapping input in _mappings.SqlParamInputs)
							{
								var parm = cmd.CreateParameter();
								parm.ParameterName = input.Id;
								parm.Value = FormulaTokenUtil.Resolve(input.Source, settings);

								cmd.Parameters.Add(parm);
							}
						}

						// SchemaOnly returns column metadata without fetching rows, and
						// CloseConnection closes the connection when the reader is disposed.
						using (IDataReader rdr = cmd.ExecuteReaderWithRetry((CommandBehavior.SchemaOnly | CommandBehavior.CloseConnection)))
						{
							for (var fieldIndex = 0; fieldIndex < rdr.FieldCount; fieldIndex++)
							{
								var columnName = rdr.GetName(fieldIndex);
								// Type and format come from the field's CLR type and are passed as
								// lazy fallbacks, used only when the configuration sets none.
								string naturalDataType = PickerColumnDataType.ResolveFromSqlFieldType(rdr.GetFieldType(fieldIndex));
								string naturalFormat = PickerColumnFormat.ResolveFromSqlFieldType(rdr.GetFieldType(fieldIndex));
								colHeadings.Add(getColumnInfo(reader, columnName, filterListInputs, () => naturalDataType, () => naturalFormat));
							}
						}
					}
				}
			}
			finally
			{
				revertImpersonator?.Dispose();
			}

			return colHeadings;
		}
		private IEnumerable<PickerColumnInfo> getColumnDataFromFetchQuery(OptionQueryPickerConfigReader reader)
		{
			FilterListInputs filterListInputs = new FilterListInputs(reader);
			// Column names are read from the fetch XML without running it; because of yield, this
			// runs only when the caller enumerates the result.
			IEnumerable<string> columnsFromQuery = FetchXmlHelper.EnumResultColumnNames(_dataSource, false);

			foreach (string columnName in columnsFromQuery)
			{
				// Fetch columns have no type metadata, so every one defaults to Text with no
				// format.
				yield return getColumnInfo(reader, columnName, filterListInputs, () => "Text", () => string.Empty);
			}
		}
		private PickerColumnInfo getColumnInfo(OptionQueryPickerConfigReader reader, string columnName, FilterListInputs filterListInputs, Func<string> fnHelperFunc_ResolveDataType, Func<string> fnHelperFunc_ResolveFormat)
		{
			// The heading is the mapping's alias, else the mapping's name, else the raw column
			// name; a column "cust_nm" with alias "Customer" is headed "Customer".
			QueryColumnMapping mapping = _mappings.HasColumnMappings ? _mappings.ColumnMappings.FirstOrDefault(m => m.Name.AreEqual(columnName)) : null;
			string heading = mapping == null ? columnName : (string.IsNullOrEmpty(mapping.Alias) ? mapping.Name : mapping.Alias);

			// Configured columns get full settings; unconfigured ones become hidden Text columns
			// with mapping enabled at display index 0.
			if (reader.HasPropertySettings(columnName))
			{
				string displayName = reader.GetDisplayName(columnName, defaultValue: heading);

				// data type
				string dataType = reader.GetDataTypeDirect(columnName);
				if (string.IsNullOrEmpty(dataType)) dataType = fnHelperFunc_ResolveDataType();
				dataType = PickerColumnDataType.Resolve(dataType); //< normalize type

				// format
				string format = reader.GetFormat(columnName);
				// An empty configured format falls back to the natural format, which is empty for
				// fetch columns.
				if (string.IsNullOrEmpty(format)) format = fnHelperFunc_ResolveFormat();


				string categoryId = TargetOption.Category.Id;
				// Filter lists are resolved against the target option's category.
				DetermineFilterList("option query", filterListInputs, categoryId, columnName, GetFilterList,
									out ClientListDefn filterList, out (string[] listDefn, string[] recTypeDefn) listEntryDefn, out string runtimeFilterListId);

				// A column is flagged visual when its format is "visual", and it stays hidden when
				// the configuration leaves visibility unset.
				return new PickerColumnInfo(columnName, displayName, dataType, format, listEntryDefn.listDefn, filterList, reader.GetPreFilter(columnName),
											StringExt.AreEqual("visual", format),
											reader.GetIsVisible(columnName) ?? false,
											null, // width
											reader.GetTargetPropertyId(columnName),
											reader.GetEnableMapping(columnName),
											reader.GetColumnDisplayIndex(columnName),
											false,
											sourceAttribute: reader.GetSourceAttribute(columnName))
				{ RuntimeFilterListId = runtimeFilterListId };
			}
			else
			{
				return new PickerColumnInfo(columnName, heading, "Text", null, // format
										 null, null, null, false, false,
										 null, // width
										 reader.GetTargetPropertyId(columnName),
										 enableMapping: true,
										 displayIndex: 0,
										 sourceAttribute: SourceAttribute.None);
			}
		}

		private void buildCatSettingsMap(Func<IUserCategory, IEnumerable<PickerColumn>, int> fnGetCategoryDisplayColumn, IEnumerable<PickerColumn> lookupColumns)
		{
			// Cleared first so a repeated InitFromConfig rebuilds the map rather than adding to
			// it.
			_catSettingsMap.Clear();
			for (int i = 0; i < _categories.Count; i++)
			{
				IUserCategory category = _categories[i];
				var displayColumn = fnGetCategoryDisplayColumn(category, lookupColumns);
				_catSettingsMap.Add(category.ClientId, new CatSettings
				{
					Index = i,
					DisplayColumnIndex = displayColumn > -1 ? displayColumn : 0
				});
			}
		}
		/// <summary>
		/// Index is the category's position in _categories; DisplayColumnIndex is the result column
		/// shown for it.
		/// </summary>
		private sealed class CatSettings
		{
			public int Index { get; set; }
			public int DisplayColumnIndex { get; set; }
		}

		/// <summary>
		/// Only categories registered by buildCatSettingsMap are present, which here means the
		/// target option's category after InitFromConfig.
		/// </summary>
		public int GetCategoryDisplayFieldIndex(IUserCategory category)
		{
			return _catSettingsMap[category.ClientId].DisplayColumnIndex;
		}
		#endregion
		/// <summary>
		/// Connection, query and mappings are fixed, while the target option and category stay
		/// settable because they are rewritten after token and property-reference resolution.
		/// </summary>
		private sealed class OptionQueryInfo
		{
			public OptionQueryInfo(Guid connectionId, string optionId, string relCategoryId, string query, string columnMappings = null)
			{
				ConnectionId = connectionId;
				TargetOptionId = optionId;
				RelCategoryId = relCategoryId;
				Query = query;
				// Mappings are parsed from the ColumnInfo text; the settings path passes null for
				// this.
				ColumnMappings = QueryMappings.FromString(columnMappings);
			}

			public Guid ConnectionId { get; }
			public string TargetOptionId { get; set; }
			public string RelCategoryId { get; set; }
			public string Query { get; }
			public QueryMappings ColumnMappings { get; }
		}

		/// <summary>
		/// When the value parses as a property token and a category is known, this returns the
		/// property's unformatted value; otherwise the value is returned unchanged, so a plain ID
		/// passes straight through.
		/// </summary>
		private string resolvePropertyReference(string value, string relCatId = null)
		{
			var pft = new PropertyFormulaToken(value);
			if (pft.IsValid && !string.IsNullOrEmpty(pft.CatId ?? relCatId))
			{
				// this is an operating property id
				string propId = string.IsNullOrEmpty(pft.CatId) ? "[" + relCatId + "." + pft.PropId + "]" : pft.PropertyToken;
				return _engine.Fps.GetPropTextUnformatted(propId);
			}

			return value;
		}
	}
}
