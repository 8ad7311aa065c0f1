/*
 * Reads translated text for catalog records and user strings from per-language SQL tables, and
 * decides which language a request uses. A requested language is resolved by looking for an
 * enabled CT_Lang row for the exact name, then its parent and grandparent culture names, and
 * lookups then skip languages disabled for the publish set. Enabled and disabled language sets,
 * plus a per-set flag that is true only when every CT_Lang row is enabled, live in static
 * dictionaries that all instances share under one lock. GetLanguageCulture turns the current
 * user's UI culture into the culture to use, falling back to the invariant culture.
 */
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Mpc.DataAccess.Schema;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.StateManagement;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace Renlerio.MPC.Common
{
	/// <summary>
	/// Instances hold no state of their own; every instance reads and writes the same static
	/// caches, so creating one per call, as GetLanguageCulture does, loses no cached data.
	/// </summary>
	internal sealed class LocalizationHelper
	{
		internal const string DEFAULT_LANG_ID = "Default";
		/// <summary>
		/// The invariant culture stands for the base, untranslated language; its Name is the empty
		/// string.
		/// </summary>
		private static readonly CultureInfo _defaultLanguageCulture = CultureInfo.InvariantCulture;
		/// <summary>
		/// Per publish set: true only if the set has CT_Lang rows and all of them are enabled;
		/// written only by setAllLangsEnabled while loading.
		/// </summary>
		private static Dictionary<IPublishSetIdentifier, bool> _allLangsEnabledCache;
		private static Dictionary<IPublishSetIdentifier, HashSet<string>> _disabledLangsCache;
		private static Dictionary<IPublishSetIdentifier, HashSet<string>> _enabledLangsCache;

		/// <summary>
		/// Created on first access and stored in the static field, so every instance works on the
		/// same dictionary.
		/// </summary>
		private Dictionary<IPublishSetIdentifier, bool> _allLangsEnabled => _allLangsEnabledCache ?? (_allLangsEnabledCache = new Dictionary<IPublishSetIdentifier, bool>());

		private Dictionary<IPublishSetIdentifier, HashSet<string>> _disabledLangs => _disabledLangsCache ?? (_disabledLangsCache = new Dictionary<IPublishSetIdentifier, HashSet<string>>());

		private Dictionary<IPublishSetIdentifier, HashSet<string>> _enabledLangs => _enabledLangsCache ?? (_enabledLangsCache = new Dictionary<IPublishSetIdentifier, HashSet<string>>());

		public static CultureInfo DefaultLanguageCulture => _defaultLanguageCulture;

		/// <summary>
		/// Returns the text of columnName for one record from the table named baseTableName plus
		/// "_Lang", for example "Foo" becomes "Foo_Lang". Returns null when the resolved language
		/// is disabled for the set.
		/// </summary>
		internal string GetLocalizedString(IPublishSetIdentifier identifier, object recordIdentifier, string columnName, string baseTableName, string langId = null)
		{
			string langTableName = baseTableName + "_Lang";
			if (langId == null)
			{
				// With no language given, the user's resolved culture is used; its Name is empty
				// when that is the invariant culture.
				langId = GetLanguageCulture(identifier, out var _).Name;
			}
			langId = MasterCache.GetUsageLangIdOrParentMatch(identifier, langId);
			if (MasterCache.IsLanguageDisabled(identifier, langId))
			{
				return null;
			}
			// Record types with composite keys get their own queries, checked in this order; any
			// other record is matched on the single key column found from the schema.
			if (recordIdentifier is OptionPropIdentifier optionPropIdentifier)
			{
				return getLocalizedString_OptionProp(optionPropIdentifier, columnName, langTableName, langId);
			}
			if (recordIdentifier is SeriesCatIdentifier seriesCatIdentifier)
			{
				return getLocalizedString_SeriesCat(seriesCatIdentifier, columnName, langTableName, langId);
			}
			// Both operands are typed ModelIdentifier, so any equality operator that
			// ModelIdentifier defines decides this null test.
			if ((ModelIdentifier)null != (recordIdentifier as ModelIdentifier))
			{
				return getLocalizedString_Model(recordIdentifier as ModelIdentifier, columnName, langTableName, langId);
			}
			// Table and column names cannot be bound as parameters, so they are spliced in through
			// quoteIdentifier while all values are bound.
			string commandText = $"SELECT t.[{quoteIdentifier(columnName)}]   FROM dbo.[{quoteIdentifier(langTableName)}] t WHERE t.[PublishSetID] = @pubSetId AND t.[{quoteIdentifier(getRecordIdColumnName(langTableName))}] = @recordId AND t.[LangID] = @langId ";
			using (DataCommand command = new DataCommand(commandText))
			{
				command.AddParameter("@pubSetId", identifier.PublishSetId);
				command.AddParameter("@langId", langId);
				// The record identifier object itself is bound as the key value.
				command.AddParameter("@recordId", recordIdentifier);
				return Data.GetValue<string>(command, null);
			}
		}

		private string getLocalizedString_Model(ModelIdentifier modelIdentifier, string columnName, string langTableName, string langId)
		{
			if ((ModelIdentifier)null == modelIdentifier)
			{
				return null;
			}
			string commandText = $"SELECT t.[{quoteIdentifier(columnName)}]   FROM dbo.[{quoteIdentifier(langTableName)}] t WHERE t.[PublishSetID] = @pubSetId AND   t.[SeriesID]     = @seriesId AND   t.[ModelID]      = @modelId AND   t.[LangID]       = @langId ";
			using (DataCommand command = new DataCommand(commandText))
			{
				command.AddParameter("@pubSetId", modelIdentifier.PublishSetId);
				command.AddParameter("@seriesId", modelIdentifier.SeriesId);
				command.AddParameter("@modelId", modelIdentifier.ModelId);
				command.AddParameter("@langId", langId);
				return Data.GetValue<string>(command, null);
			}
		}

		private string getLocalizedString_OptionProp(OptionPropIdentifier optionPropIdentifier, string columnName, string langTableName, string langId)
		{
			// The null-conditional access yields null for a null identifier, so both a missing
			// identifier and one without a model return null before any query.
			if (optionPropIdentifier?.ModelIdentifier == (ModelIdentifier)null)
			{
				return null;
			}
			string commandText = $"SELECT t.[{quoteIdentifier(columnName)}]   FROM dbo.[{quoteIdentifier(langTableName)}] t WHERE t.[PublishSetID] = @pubSetId AND   t.[SeriesID]     = @seriesId AND   t.[ModelID]      = @modelId AND   t.[OptionID]     = @optionId AND   t.[PropID]       = @propId AND   t.[CatID]        = @catId AND   t.[LangID]       = @langId ";
			using (DataCommand command = new DataCommand(commandText))
			{
				command.AddParameter("@pubSetId", optionPropIdentifier.ModelIdentifier.PublishSetId);
				command.AddParameter("@seriesId", optionPropIdentifier.ModelIdentifier.SeriesId);
				command.AddParameter("@modelId", optionPropIdentifier.ModelIdentifier.ModelId);
				command.AddParameter("@optionId", optionPropIdentifier.OptionID);
				command.AddParameter("@propId", optionPropIdentifier.PropID);
				command.AddParameter("@catId", optionPropIdentifier.CatID);
				command.AddParameter("@langId", langId);
				return Data.GetValue<string>(command, null);
			}
		}

		private string getLocalizedString_SeriesCat(SeriesCatIdentifier seriesCatIdentifier, string columnName, string langTableName, string langId)
		{
			if (seriesCatIdentifier?.SeriesIdentifier == (SeriesIdentifier)null)
			{
				return null;
			}
			string commandText = $"SELECT t.[{quoteIdentifier(columnName)}]   FROM dbo.[{quoteIdentifier(langTableName)}] t WHERE t.[PublishSetID] = @pubSetId AND   t.[SeriesID]     = @seriesId AND   t.[CatID]        = @catId AND   t.[LangID]       = @langId ";
			using (DataCommand command = new DataCommand(commandText))
			{
				command.AddParameter("@pubSetId", seriesCatIdentifier.SeriesIdentifier.PublishSetId);
				command.AddParameter("@seriesId", seriesCatIdentifier.SeriesIdentifier.SeriesId);
				command.AddParameter("@catId", seriesCatIdentifier.CatID);
				command.AddParameter("@langId", langId);
				return Data.GetValue<string>(command, null);
			}
		}

		private static string quoteIdentifier(string name)
		{
			// Doubles each closing bracket so the name keeps its meaning inside [ ]; for example
			// a]b becomes a]]b. Null passes through as null.
			return name?.Replace("]", "]]");
		}

		private string getLangIdExistsForPublishSet(IPublishSetIdentifier identifier, string langId)
		{
			Debug.Assert(identifier != null && -1 != identifier.PublishSetId);
			// Only enabled rows match, so a disabled language counts as absent for this set.
			using (DataCommand command = new DataCommand("SELECT t.[LangID]    FROM dbo.[CT_Lang] t WHERE t.[PublishSetID] = @publishSetId AND t.[IsEnabled] = 1 AND t.[LangID] = @langId "))
			{
				command.AddParameter("@publishSetId", identifier.PublishSetId);
				command.AddParameter("@langId", langId);
				return Data.GetValue<string>(command, null);
			}
		}

		private string getLangIdExistsAcrossAllPublishSets(string langId)
		{
			// Null or empty names return null without querying.
			if (string.IsNullOrEmpty(langId))
			{
				return null;
			}
			// Matches an enabled row in any publish set.
			using (DataCommand dataCommand = new DataCommand("SELECT t.[LangID]    FROM dbo.[CT_Lang] t WHERE t.[IsEnabled] = 1 AND t.[LangID] = @langId "))
			{
				dataCommand.AddParameter("@langId", langId);
				return Data.GetValue<string>(dataCommand, null);
			}
		}

		/// <summary>
		/// Tries langId, then its parent culture, then the parent's parent, stopping at the first
		/// enabled match; for "de-CH" that is "de-CH", "de", then the invariant culture's empty
		/// name. Returns string.Empty, never null, when nothing matches.
		/// </summary>
		internal string GetUsageLangIdOrParentMatch(IPublishSetIdentifier identifier, string langId)
		{
			string matchedLangId = null;
			try
			{
				matchedLangId = getLangIdExistsForPublishSet(identifier, langId);
				if (string.IsNullOrEmpty(matchedLangId))
				{
					// An unknown or null culture name throws an ArgumentException subtype here,
					// and the catch below turns that into the empty result.
					CultureInfo cultureInfo = new CultureInfo(langId);
					if (cultureInfo.Parent != null)
					{
						matchedLangId = getLangIdExistsForPublishSet(identifier, cultureInfo.Parent.Name);
						if (string.IsNullOrEmpty(matchedLangId) && cultureInfo.Parent.Parent != null)
						{
							matchedLangId = getLangIdExistsForPublishSet(identifier, cultureInfo.Parent.Parent.Name);
						}
					}
				}
			}
			catch (ArgumentException)
			{
			}
			return matchedLangId ?? string.Empty;
		}

		/// <summary>
		/// Same parent walk as GetUsageLangIdOrParentMatch, but a language counts if any publish
		/// set has it enabled.
		/// </summary>
		internal string GetUsageLangIdOrParentMatchAcrossPublishSets(string langId)
		{
			string matchedLangId = null;
			try
			{
				matchedLangId = getLangIdExistsAcrossAllPublishSets(langId);
				if (string.IsNullOrEmpty(matchedLangId))
				{
					CultureInfo cultureInfo = new CultureInfo(langId);
					if (cultureInfo.Parent != null)
					{
						matchedLangId = getLangIdExistsAcrossAllPublishSets(cultureInfo.Parent.Name);
						if (string.IsNullOrEmpty(matchedLangId) && cultureInfo.Parent.Parent != null)
						{
							matchedLangId = getLangIdExistsAcrossAllPublishSets(cultureInfo.Parent.Parent.Name);
						}
					}
				}
			}
			catch (ArgumentException)
			{
			}
			return matchedLangId ?? string.Empty;
		}

		private string getRecordIdColumnName(string langTableName)
		{
			// Picks, from the schema's key columns, those marked as pointing back to the base
			// table; exactly one is expected, and with none the result is null.
			SchemaColumnInfo[] keyColumns = (from c in DatabaseSchemaHelper.GetTableKeyColumns(langTableName)
				where c.IsLangBaseTableKey
				select c).ToArray();
			if (keyColumns.Length == 0)
			{
				return null;
			}
			Debug.Assert(1 == keyColumns.Length);
			return string.Join(", ", keyColumns.Select((SchemaColumnInfo c) => c.Name).ToArray()).Trim();
		}

		/// <summary>
		/// A set flagged all-enabled answers false with no query; otherwise populateLanguages runs
		/// and the answer comes from the disabled set, compared ignoring case.
		/// </summary>
		internal bool IsLanguageDisabled(IPublishSetIdentifier identifier, string langId)
		{
			// The static _disabledLangs dictionary is the single lock object for all three caches;
			// populateLanguages takes it again, which Monitor allows on the same thread.
			lock (_disabledLangs)
			{
				if (_allLangsEnabled.ContainsKey(identifier) && _allLangsEnabled[identifier])
				{
					return false;
				}
				populateLanguages(identifier);
				return _disabledLangs[identifier].Contains(langId);
			}
		}

		/// <summary>
		/// Returns the cached HashSet itself, so callers share that instance with the cache.
		/// </summary>
		internal HashSet<string> GetEnabledLangIds(IPublishSetIdentifier identifier)
		{
			lock (_disabledLangs)
			{
				if (_enabledLangs.ContainsKey(identifier))
				{
					return _enabledLangs[identifier];
				}
				populateLanguages(identifier);
				return _enabledLangs[identifier];
			}
		}

		/// <summary>
		/// Readers hold the same lock, so no read meets a write; the loading query runs inside the
		/// lock, and the first result stored for an identifier is kept.
		/// </summary>
		private void populateLanguages(IPublishSetIdentifier identifier)
		{
			lock (_disabledLangs)
			{
				// Each run also folds its rows into _allLangsEnabled through setAllLangsEnabled,
				// even when both sets below are already cached.
				var (enabledLangs, disabledLangs) = loadLanguages(identifier);
				if (!_disabledLangs.ContainsKey(identifier))
				{
					_disabledLangs.Add(identifier, disabledLangs);
				}
				if (!_enabledLangs.ContainsKey(identifier))
				{
					_enabledLangs.Add(identifier, enabledLangs);
				}
			}
		}

		/// <summary>
		/// Splits the set's CT_Lang rows into enabled and disabled LangIDs, both compared ignoring
		/// case. A query or read failure is logged and the rows read so far are returned, so the
		/// caller may cache partial or empty sets.
		/// </summary>
		private (HashSet<string> _enabledLangs, HashSet<string> _disabledLangs) loadLanguages(IPublishSetIdentifier identifier)
		{
			Debug.Assert(identifier != null && -1 != identifier.PublishSetId);
			HashSet<string> enabledLangs = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
			HashSet<string> disabledLangs = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
			try
			{
				using (DataCommand command = new DataCommand("SELECT [LangID], [IsEnabled] FROM dbo.[CT_Lang] WHERE [PublishSetID] = @publishSetId"))
				{
					command.AddParameter("@publishSetId", identifier.PublishSetId);
					using SqlDataReader dataReader = Data.GetDataReader(command);
					if (dataReader.Read())
					{
						do
						{
							string langId = dataReader.GetString(0);
							if (dataReader.GetBoolean(1))
							{
								setAllLangsEnabled(identifier, value: true);
								enabledLangs.Add(langId);
							}
							else
							{
								setAllLangsEnabled(identifier, value: false);
								disabledLangs.Add(langId);
							}
						}
						while (dataReader.Read());
					}
					else
					{
						// A set with no rows at all is recorded as not all-enabled.
						setAllLangsEnabled(identifier, value: false);
					}
				}
			}
			catch (Exception exception)
			{
				Log.WriteException(exception, "Unable to load disabled languages.");
			}
			return (enabledLangs, disabledLangs);
		}

		/// <summary>
		/// ANDs each row's flag into the stored value, so the entry stays true only while every row
		/// seen is enabled: rows enabled, disabled, enabled give true, false, false. Once false, it
		/// stays false across later loads too.
		/// </summary>
		private void setAllLangsEnabled(IPublishSetIdentifier identifier, bool value)
		{
			if (!_allLangsEnabled.ContainsKey(identifier))
			{
				_allLangsEnabled.Add(identifier, value);
			}
			else
			{
				_allLangsEnabled[identifier] = value && _allLangsEnabled[identifier];
			}
		}

		/// <summary>
		/// Returns the user string keyName for the set, using the translation when one applies and
		/// the base value otherwise.
		/// </summary>
		internal string GetUserLocalizedString(IPublishSetIdentifier identifier, string keyName, string langId)
		{
			langId = MasterCache.GetUsageLangIdOrParentMatch(identifier, langId);
			string commandText;
			// The translation is looked up only for a resolved, non-empty language that is not
			// "Default", not disabled for the set and not the invariant culture.
			if (!string.IsNullOrEmpty(langId) && !"Default".IsEqualTo(langId) && !MasterCache.IsLanguageDisabled(identifier, langId) && !CultureInfo.InvariantCulture.Equals(new CultureInfo(langId)))
			{
				// The left join keeps the base row when no translation exists, and ISNULL then
				// returns the base Value; the CI collation matches keyName ignoring case.
				commandText = "SELECT ISNULL(sl.[Value], s.[Value]) AS [Value] FROM dbo.[CT_String] AS s LEFT OUTER JOIN dbo.[CT_String_Lang] AS sl ON sl.[PublishSetID] = s.[PublishSetID] AND sl.[Name] = s.[Name] AND sl.[LangID] = @langId WHERE s.[PublishSetID] = @publishSetId AND s.[Name] = @keyName COLLATE SQL_Latin1_General_CP1_CI_AS ";
				using DataCommand command = new DataCommand(commandText);
				command.AddParameter("@langId", langId);
				command.AddParameter("@publishSetId", identifier.PublishSetId);
				command.AddParameter("@keyName", keyName);
				return Data.GetValue<string>(command, null);
			}
			commandText = "SELECT s.[Value] FROM dbo.[CT_String] AS s WHERE s.[PublishSetID] = @publishSetId AND s.[Name] = @keyName COLLATE SQL_Latin1_General_CP1_CI_AS ";
			using DataCommand baseValueCommand = new DataCommand(commandText);
			baseValueCommand.AddParameter("@publishSetId", identifier.PublishSetId);
			baseValueCommand.AddParameter("@keyName", keyName);
			return Data.GetValue<string>(baseValueCommand, null);
		}

		public static bool HasLanguageCulture(PublishSetIdentifier publishSetIdentifier, UserState userState = null)
		{
			// True when the resolved culture is a real language rather than the invariant base.
			GetLanguageCulture(publishSetIdentifier, out var isInvariantLanguage, userState);
			return !isInvariantLanguage;
		}

		/// <summary>
		/// With no specified publish set the match is made across all sets; otherwise the set's
		/// match is used unless it is disabled there, which gives invariant. A user already on
		/// invariant keeps it, and any exception yields invariant. For example, a user on fr-CA
		/// with a set that enables only fr gets fr.
		/// </summary>
		public static CultureInfo GetLanguageCulture(IPublishSetIdentifier publishSetIdentifier, out bool isInvariantLanguage, UserState userState = null)
		{
			CultureInfo languageCulture;
			try
			{
				if (userState == null)
				{
					userState = UserState.Get(true);
				}
				CultureInfo userCulture = ((userState != null) ? userState.UILanguageCulture : null) ?? _defaultLanguageCulture;
				if (publishSetIdentifier == PublishSetIdentifier.Unspecified)
				{
					LocalizationHelper localizationHelper = new LocalizationHelper();
					// An empty match becomes the invariant culture, since new CultureInfo("") is
					// the invariant culture.
					languageCulture = new CultureInfo(localizationHelper.GetUsageLangIdOrParentMatchAcrossPublishSets(userCulture.Name));
				}
				else if (!userCulture.Equals(_defaultLanguageCulture))
				{
					CultureInfo matchedCulture = new CultureInfo(MasterCache.GetUsageLangIdOrParentMatch(publishSetIdentifier, userCulture.Name));
					languageCulture = (MasterCache.IsLanguageDisabled(publishSetIdentifier, matchedCulture.Name) ? _defaultLanguageCulture : matchedCulture);
				}
				else
				{
					languageCulture = userCulture;
				}
			}
			catch (Exception)
			{
				languageCulture = _defaultLanguageCulture;
			}
			// Computed after the catch, so it also holds for the fallback culture.
			isInvariantLanguage = CultureInfo.InvariantCulture.Equals(languageCulture);
			return languageCulture;
		}
	}
}
