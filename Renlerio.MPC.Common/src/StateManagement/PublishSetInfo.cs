using System;
using System.Collections.Generic;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using System.Globalization;
using Renlerio.MPC.Common.Configurator;

namespace  Renlerio.MPC.Common.StateManagement
{
	/// <summary>
	/// Immutable publish set info object.
	/// </summary>
	public sealed class PublishSetInfo
	{
		private readonly PublishSetSettings _settings;
		private readonly HashSet<string> _directPriceCats;
		private readonly HashSet<string> _allowZeroNegQtyCats;
		private readonly HashSet<string> _suppressSalesLineCats;
		private readonly List<string> _series;

		/// <summary>
		/// System level default currency.
		/// </summary>
		public const string SystemDefaultCurrency = "USD";

		public PublishSetInfo(PublishSetIdentifier psi, string friendlyName, int seqNo, bool publishRequired,
			string seriesTemplate, string seriesOptionTemplate, string configScreenTemplate,
			PublishSetSettings settings)
		{
			Identifier = psi;
			FriendlyName = friendlyName;
			SeqNo = seqNo;
			PublishRequired = publishRequired;
			SeriesTemplate = seriesTemplate;
			SeriesOptionTemplate = seriesOptionTemplate;
			ConfigScreenTemplate = configScreenTemplate;
			// The file name is built from Guid and the template, e.g.
			// "{guid}_ConfigScreen_Std.ascx"; a null template gives "{guid}_ConfigScreen_.ascx".
			ConfigScreenTemplateFileName = $@"{Guid}_ConfigScreen_{ConfigScreenTemplate}.ascx";

			// Category IDs are matched without regard to case by the three lookup sets.
			_directPriceCats = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
			_allowZeroNegQtyCats = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
			_suppressSalesLineCats = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
			_series = new List<string>();
			_settings = settings;
			// Must run after _settings is assigned because it reads PriceCalculatorTypeName.
			PriceCalculatorType = resolvePriceCalculator();
		}

		/// <summary>
		/// Gets the identifier.
		/// </summary>
		public PublishSetIdentifier Identifier { get; }

		/// <summary>
		/// Gets the publish set identifier.
		/// </summary>
		public int Id => Identifier.PublishSetId;

		/// <summary>
		/// Gets the publish set Guid.
		/// </summary>
		public Guid Guid => Identifier.PublishSetGuid;

		/// <summary>
		/// Gets the publish set name.
		/// </summary>
		public string Name => Identifier.PublishSetName;	// Note: Full name, not friendly.

		/// <summary>
		/// Gets the friendly name.
		/// </summary>
		public string FriendlyName { get; }

		/// <summary>
		/// Gets the sequence number.
		/// </summary>
		public int SeqNo { get; }

		/// <summary>
		/// Gets a value indicating whether a publish is required.
		/// </summary>
		public bool PublishRequired { get; }

		/// <summary>
		/// Gets the HTML page template for the series.
		/// </summary>
		public string SeriesTemplate { get; }

		/// <summary>
		/// Gets the HTML page template for the series options.
		/// </summary>
		public string SeriesOptionTemplate { get; }

		/// <summary>
		/// Gets the HTML page template for the config screens.
		/// </summary>
		public string ConfigScreenTemplate { get; }

		/// <summary>
		/// Gets the HTML page file name for the config screens.
		/// </summary>
		public string ConfigScreenTemplateFileName { get; }

		/// <summary>
		/// Gets the publish set default currency.
		/// </summary>
		public string DefaultCurrency => _settings.GetSettingValueStr("DefaultCurrency", SystemDefaultCurrency);

		/// <summary>
		/// Gets the publish set runtime currency.
		/// </summary>
		public string RuntimeCurrency => _settings.GetSettingValueStr("RuntimeCurrency", SystemDefaultCurrency);

		/// <summary>
		/// Gets the convert price list to default currency value.
		/// </summary>
		public string ConvPriceListToDefaultCurrency => _settings.GetSettingValueStr("ConvPriceListToDefaultCurrency", "1.0");

		/// <summary>
		/// Gets a value indicating whether to invert the price list to default currency value.
		/// </summary>
		public bool InvertPriceListToDefaultCurrency => _settings.GetSettingValueBool("InvertPriceListToDefaultCurrency", false);

		/// <summary>
		/// Gets the convert default to runtime currency value.
		/// </summary>
		public string ConvDefaultToRuntimeCurrency => _settings.GetSettingValueStr("ConvDefaultToRuntimeCurrency", "1.0");

		/// <summary>
		/// Gets a value indicating whether to invert the default to runtime currency value.
		/// </summary>
		public bool InvertDefaultToRuntimeCurrency => _settings.GetSettingValueBool("InvertDefaultToRuntimeCurrency", false);

		/// <summary>
		/// Gets the saved price default.
		/// </summary>
		public string SavedPriceDefault => _settings.GetSettingValueStr("SavedPriceDefault", "0");

		/// <summary>
		/// Gets the auto fix don't auto add if choice.
		/// </summary>
		public bool AutoFixDontAutoAddIfChoice => _settings.GetSettingValueBool("AutoFixDontAutoAddIfChoice", false);

		/// <summary>
		/// Gets the config property ID that will log the model config date.
		/// </summary>
		public ConfigDateSettings EffectiveConfigDateSettings => _settings.ConfigDateSettings;

		/// <summary>
		/// Gets or sets the query cache type.
		/// </summary>
		public QueryCacheType QueryCacheType { get { return _settings.GetSettingValueEnum("QueryCacheType", QueryCacheType.User); } }

		/// <summary>
		/// Gets the type of resolved price calculator or null - used when default price calc is enough.
		/// </summary>
		public Type PriceCalculatorType { get; }

		/// <summary>
		/// Determines whether the category is a direct price cat.
		/// </summary>
		/// <param name="catId">The cat identifier.</param>
		/// <returns><c>true</c> if the category is a direct price cat; otherwise, <c>false</c>.</returns>
		public bool IsDirectPriceCat(string catId) => _directPriceCats.Contains(catId);

		/// <summary>
		/// Determines whether the category allows zero/neg qty.
		/// </summary>
		/// <param name="catId">The cat identifier.</param>
		/// <returns><c>true</c> if the category allows zero/neg qty; otherwise, <c>false</c>.</returns>
		public bool IsZeroNegQtyCat(string catId) => _allowZeroNegQtyCats.Contains(catId);

		/// <summary>
		/// Determines whether the category is a suppress sales line cat.
		/// </summary>
		/// <param name="catId">The cat identifier.</param>
		/// <returns><c>true</c> if the category is a suppress sales line cat; otherwise, <c>false</c>.</returns>
		public bool IsSuppressSalesLineCat(string catId) => _suppressSalesLineCats.Contains(catId);

		/// <summary>
		/// Adding a category twice has no effect since HashSet ignores duplicates.
		/// </summary>
		internal void AddDirectPriceCat(string catId) => _directPriceCats.Add(catId);
		internal void AddAllowZeroNegQtyCat(string catId) => _allowZeroNegQtyCats.Add(catId);
		internal void AddSuppressSalesLineCat(string catId) => _suppressSalesLineCats.Add(catId);
		/// <summary>Enumerates the series.</summary>
		/// <returns> A collection of the series identifiers.</returns>
		public IEnumerable<string> EnumSeries() => _series;

		/// <summary>
		/// Gets all of the series info objects.
		/// </summary>
		/// <param name="language"> (Optional) The language.</param>
		/// <returns> The series info.</returns>
		public IEnumerable<SeriesInfo> EnumSeriesInfo(System.Globalization.CultureInfo language=null)
		{
			// Each enumeration fetches the series info through MasterCacheUtil again, in the order
			// the series were added.
			foreach (var seriesId in _series)
			{
				yield return MasterCacheUtil.GetSeriesInfo(seriesId, language);
			}
		}

		/// <summary>
		/// Duplicates are kept here, unlike the category sets.
		/// </summary>
		internal void AddSeries(string seriesId) => _series.Add(seriesId);

		private Type resolvePriceCalculator()
		{
			Type priceCalcType = null;

			// No setting, or an empty or blank one, leaves the type null so the default calculator
			// is used.
			var typeName = _settings.GetSettingValueStr("PriceCalculatorTypeName", null);
			if (!string.IsNullOrWhiteSpace(typeName))
			{
				try
				{
					// Type.GetType returns null for an unknown name and throws for a malformed
					// one; both cases are logged, and construction still succeeds with a null
					// type.
					priceCalcType = Type.GetType(typeName);
					if (null == priceCalcType)
					{
						Log.WriteError("Unable to resolve the type for the custom Price Calculator (" + typeName + "); falling back to default Price Calculator.");
					}
				}
				catch (Exception ex)
				{
					Log.WriteException(ex, "An error occurred resolve the type for the custom Price Calculator (" + typeName + "); falling back to default Price Calculator.");
				}
			}

			return priceCalcType;
		}
	}

	/// <summary>
	/// Immutable publish set settings object.
	/// </summary>
	public sealed class PublishSetSettings
	{
		private readonly CaseInsensitiveDictionary<string> _settings;

		private PublishSetSettings(CaseInsensitiveDictionary<string> settings)
		{
			_settings = settings;
			// A missing setting parses as value 0; an unparsable value throws from Enum.Parse and
			// aborts construction.
			var behavior = (ConfigDateBehavior)Enum.Parse(typeof(ConfigDateBehavior), GetSettingValueStr(nameof(ConfigDateBehavior), "0"));
			var modelConfigDatePropId = GetSettingValueStr("ConfigDatePropId", null);
			ConfigDateSettings = new ConfigDateSettings(behavior, modelConfigDatePropId);
		}

		internal string GetSettingValueStr(string settingName, string defaultValue)
		{
			// A stored null is treated the same as a missing setting.
			if (!_settings.TryGetValue(settingName, out var value) || value == null)
				value = defaultValue;
			return value;
		}

		internal bool GetSettingValueBool(string settingName, bool defaultValue)
		{
			if (!_settings.TryGetValue(settingName, out var value) || value == null)
				return defaultValue;
			// Any value other than "true" gives false, not the default.
			return value.IsEqualTo("true");
		}

		internal T GetSettingValueEnum<T>(string settingName, T defaultValue) where T : struct
		{
			if (!_settings.TryGetValue(settingName, out var value) || value == null)
				return defaultValue;
			// Parsing ignores case; an unparsable value falls back to the default.
			if (!Enum.TryParse(value, true, out T e))
				return defaultValue;
			return e;
		}

		internal ConfigDateSettings ConfigDateSettings { get; }

		internal static PublishSetSettings Init(int publishSetId)
		{
			// Only names listed in ConfiguratorSettings are loaded, so any other setting read
			// later always gets its default.
			var bc = new CaseInsensitiveDictionary<string>(MpcSettingNames.ConfiguratorSettings.Length);
			var ds = new DelimitedString(@"', '");
			foreach (var s in MpcSettingNames.ConfiguratorSettings)
				ds.Append(s);
			// The setting names come from a fixed list and are embedded as literals, joined as
			// 'a', 'b'; the publish set ID is a parameter.
			var sql = $@"SELECT [Name], [Setting] FROM dbo.CT_Settings WHERE PublishSetID = @publishSetID AND [Name] IN ('{ds}')";
			using (var dc = new DataCommand(sql))
			{
				dc.AddParameter("@publishSetID", publishSetId);
				using (var dr = Data.GetDataReader(dc))
				{
					while (dr.Read())
						bc.Add(dr.GetString(0), Renlerio.Common.MiscUtil.DrGetString(dr, 1));
				}
			}
			return new PublishSetSettings(bc);
		}
	}
}
