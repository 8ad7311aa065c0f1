/*
 * Loads, for one price-list model, configuration date and language, an in-memory copy of the
 * series' categories, options, category properties, lists, numeric ranges, rules, preview property
 * defaults and combo pricing from the CT_* tables. The constructor runs every bulk load in a fixed
 * order, because later steps read state set by earlier ones: category counts size the collections,
 * per-category option counts decide which categories are built, and rules expand over options that
 * are already loaded. Options outside the startup set are fetched one at a time when first asked
 * for and added to the same mapping. Each row checked against its start and end dates narrows the
 * EarliestValidDate/LatestValidDate window, and calcValidDateRange runs last to narrow it further
 * using price effective dates.
 */
using Renlerio.Common;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Configurator;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.Compiler;
using Renlerio.MPC.Common.Controls;
using Renlerio.MPC.Common.ExtensionQueries;
using Renlerio.MPC.Common.Rules;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
namespace Renlerio.MPC.Common.StateManagement;
/// <summary>
/// Holds the master data for one model. The constructor does all of the bulk database work. After
/// construction, the state that still changes is the option mapping, which grows as options are
/// loaded on demand, the categories' option lists, and the formula dictionary, which is read on
/// first use.
/// </summary>
internal sealed class MasterCategoryOptionInfo
{
   /// <summary>
   /// Property set supplied by the caller. The property lookups and the price-list property ID
   /// methods delegate to it, and loadRanges uses it to accept only properties whose data type is
   /// Number.
   /// </summary>
   private readonly MasterPropertySet _properties;
   /// <summary>
   /// Per category ID, compared case-insensitively: the available option count and the 1-based
   /// option index range. A category with no row in the price-list count query has no entry, and
   /// loadOptionsAndProperties skips building it.
   /// </summary>
   private readonly CaseInsensitiveDictionary<CategoryOptionCount> _catOptionCount;
   /// <summary>
   /// Configuration date. It is compared with option, rule and combo start/end dates, formatted
   /// into the date WHERE clauses, and passed to the price-list table functions.
   /// </summary>
   private readonly DateTime _configDate;
   /// <summary>
   /// Every built category, meta categories included, in the order the category query returns them
   /// (ClientID order). updateJoinedToCat relies on this order when it searches backwards for a
   /// join target.
   /// </summary>
   private readonly List<MasterCategory> _categories;
   /// <summary>
   /// Property-sheet row layout of categories with no available options, keyed by category ID. It
   /// is filled even for categories that are then skipped and never built.
   /// </summary>
   private readonly CaseInsensitiveDictionary<CategoryPropSheetInfo> _unassignedCatPropSheetInfo;
   /// <summary>
   /// Extension queries in load order. GetCategoryExtensionQueryByCatId scans this list, and the
   /// first entry whose CatId matches wins.
   /// </summary>
   private readonly List<MasterCategoryExtensionQuery> _categoryExtensionQueries;
   /// <summary>
   /// Non-meta categories only, resolvable by client ID. Meta categories stay in _categories but
   /// GetCategoryByClientId cannot find them.
   /// </summary>
   private readonly ConfigObjectMapping<MasterCategory> _categoryMapping;
   /// <summary>
   /// Extension query per category client ID. getExtensionQueryDefault uses it to find a category's
   /// query definition.
   /// </summary>
   private readonly CaseInsensitiveDictionary<MasterCategoryExtensionQuery> _categoryExtensionQueryMapping;
   /// <summary>
   /// Options resolvable by ID and by client ID. It is filled for every option loaded at startup
   /// and then grows as GetOptionById and GetOptionByClientId load missing options.
   /// </summary>
   private readonly ConfigObjectMapping<MasterOption> _optionMapping;
   /// <summary>
   /// Lists referenced by the series' category properties, keyed by ListID, either as a list source
   /// or as an override list.
   /// </summary>
   private readonly CaseInsensitiveDictionary<MasterList> _lists;
   /// <summary>
   /// Client IDs of categories that have a calculated-default option property whose category
   /// property is flagged ReInitOnLoad.
   /// </summary>
   private readonly HashSet<string> _reinitOnLoadCategories;
   /// <summary>
   /// Startup options whose IsBaseStandard is true. Options loaded later through
   /// addOptionSynchronized are never added here.
   /// </summary>
   private readonly HashSet<MasterOption> _baseStandardOptions;
   /// <summary>
   /// Numeric ranges keyed by model (null for 'All'), category, option (null for 'All') and
   /// property. TryGetRange looks them up with an exact key and no fallback.
   /// </summary>
   private readonly Dictionary<RangeKey, NumericRangeKeyPair<double>> _ranges;
   /// <summary>
   /// In-memory table of preview property values. Its primary key is CatClientID/OptID/PropID, and
   /// GetDefaultPropertyValue filters it with DataTable.Select expressions.
   /// </summary>
   private readonly DataTable _tblPreviewProps = new("preview");
   /// <summary>
   /// Sort fields per category ID, ordered by SortPriority. getMasterSortProperties builds it
   /// before categories are loaded.
   /// </summary>
   private readonly CaseInsensitiveDictionary<List<MasterSortFieldInfo>> _masterSortProperties;
   /// <summary>
   /// Null until FormulaTextById is first read. After that it holds every formula of the publish
   /// set.
   /// </summary>
   private Dictionary<string, string> _formulaTextById;

   /// <summary>
   /// Smallest TopRow over every category row read, including skipped categories. It stays -1 when
   /// the series has no categories.
   /// </summary>
   internal int TopRow { get; private set; } = -1;
   /// <summary>
   /// Largest BottomRow over every category row read. It stays -1 when no row has a BottomRow of
   /// zero or more.
   /// </summary>
   internal int BottomRow { get; private set; } = -1;

   /// <summary>
   /// The steps below must keep their order. Counts come before the collections they size,
   /// categories and options come before rules that expand over options, and the date window is
   /// finished last, after every checkDates call has narrowed it.
   /// </summary>
   internal MasterCategoryOptionInfo(PriceListModelIdentifier modelIdentifier, MasterPropertySet properties, CultureInfo lang, DateTime configDate)
   {
      Model = modelIdentifier;
      Language = lang;
      _configDate = configDate;
      // Decides whether queries read the base Description columns directly or join the _Lang
      // tables with a @LangID/langID value. Every later query builder branches on it.
      IsLanguageInvariant = CultureInfo.InvariantCulture.Equals(lang);

      PublishSetInfo = MasterCacheUtil.GetPublishSetInfo(modelIdentifier);
      SeriesInfo = MasterCache.GetSeriesInfo(modelIdentifier, lang);
      ModelInfo = new ModelInfo(lang?.Name, modelIdentifier, modelIdentifier.ModelVariantId);

      _properties = properties;
      // The window starts unbounded. checkDates narrows it while combo rules, startup options and
      // rules load, and calcValidDateRange then narrows it further.
      EarliestValidDate = DateTime.MinValue;
      LatestValidDate = DateTime.MaxValue;

      // Must run first: the lists and dictionaries created below use it as their initial capacity.
      CategoryCount = getSeriesCategoryCount(modelIdentifier);
      // Also sets TotalOptionCount, the total width of the option index space across all
      // categories with model options.
      _catOptionCount = getCategoryOptionCount(modelIdentifier);
      // Combo rules are date-checked, so this call already narrows
      // EarliestValidDate/LatestValidDate before any category is read.
      ComboPriceEngine = initializeComboPriceEngine();

      _categories = new List<MasterCategory>(CategoryCount);
      _unassignedCatPropSheetInfo = new CaseInsensitiveDictionary<CategoryPropSheetInfo>();
      _categoryMapping = new ConfigObjectMapping<MasterCategory>(CategoryCount);
      _categoryExtensionQueries = new List<MasterCategoryExtensionQuery>();
      _categoryExtensionQueryMapping = new CaseInsensitiveDictionary<MasterCategoryExtensionQuery>();
      _optionMapping = new ConfigObjectMapping<MasterOption>();
      _baseStandardOptions = new HashSet<MasterOption>();
      // Loaded before the categories, so the per-category sort fields exist by the time categories
      // are built.
      _masterSortProperties = getMasterSortProperties(modelIdentifier);
      // Builds the categories, then each category's options and properties. The return value is
      // the number of options loaded at startup.
      StartupOptionCount = loadOptionsAndProperties(modelIdentifier);

      _lists = new CaseInsensitiveDictionary<MasterList>();
      loadLists(modelIdentifier);

      _ranges = new Dictionary<RangeKey, NumericRangeKeyPair<double>>();
      loadRanges(modelIdentifier);

      _reinitOnLoadCategories = new HashSet<string>();
      loadReinitOnLoadCategories(modelIdentifier);

      // The rule set must exist before loadRules adds to it. loadRules also needs the categories
      // and their options, because an "R:" premise produces one rule per option of the named
      // category.
      Rules = MasterRuleSet.Create();
      loadRules(modelIdentifier);

      // Uses Model, which is set above, to select the model's preview properties.
      loadPreviewProperties();

      // Runs last so that its SQL filter can use the window left by every earlier checkDates call.
      calcValidDateRange(modelIdentifier);
   }

   public MasterRuleSet Rules { get; }

   public PriceListModelIdentifier Model { get; }

   public CultureInfo Language { get; }

   public bool IsLanguageInvariant { get; }

   public PublishSetInfo PublishSetInfo { get; }

   public SeriesInfo SeriesInfo { get; }

   public ModelInfo ModelInfo { get; }

   internal DateTime EarliestValidDate { get; private set; }

   internal DateTime LatestValidDate { get; private set; }

   public ComboPriceEngine ComboPriceEngine { get; }

   /// <summary>
   /// Throws KeyNotFoundException with series, model and client ID when nothing is mapped. Meta
   /// categories and categories skipped for having no options always fail here. A null client ID
   /// prints as "NULL".
   /// </summary>
   public MasterCategory GetCategoryByClientId(string clientId)
   {
      if (!_categoryMapping.TryGetByClientId(clientId, out var category))
      {
         throw new KeyNotFoundException("Category cannot be resolved by Client ID for the given series/model " + Model.SeriesId + "/" + Model.ModelId + ": " + (clientId ?? "NULL"));
      }

      return category;
   }

   public MasterProperty GetProperty(string propId) => _properties.GetProperty(propId);
   public bool TryGetProperty(string propId, out MasterProperty result) => _properties.TryGetProperty(propId, out result);
   public IEnumerable<MasterProperty> EnumProperties(bool sorted = false, bool showSystemProperties = false) => _properties.EnumProperties(sorted, showSystemProperties);

   /// <summary>
   /// Returns only base-standard options loaded at startup. Options loaded on demand are not
   /// included.
   /// </summary>
   public IEnumerable<MasterOption> EnumBaseStandardOptions() => _baseStandardOptions;

   /// <summary>
   /// Linear scan comparing with IsEqualTo. Returns null when no category with that ID has an
   /// extension query.
   /// </summary>
   public MasterCategoryExtensionQuery GetCategoryExtensionQueryByCatId(string catId)
   {
      return _categoryExtensionQueries.FirstOrDefault(eq => eq.CatId.IsEqualTo(catId));
   }

   public MasterCategoryExtensionQuery GetCategoryExtensionQueryByClientId(string clientId)
   {
      // Returns null when the category has no extension query, because addExtensionQuery never
      // stores nulls.
      return _categoryExtensionQueryMapping.ContainsKey(clientId) ? _categoryExtensionQueryMapping[clientId] : null;
   }

   /// <summary>
   /// Tries the mapping first and goes to the database only on a miss. The fallback throws
   /// ArgumentException when the option's category cannot be resolved, and returns null when the
   /// option row is filtered out by price list or dates.
   /// </summary>
   public MasterOption GetOptionById(string id)
   {
      if (!_optionMapping.TryGetById(id, out var option))
      {
         option = loadSingleOptionById(id);
      }

      return option;
   }

   /// <summary>
   /// Same two-step lookup as GetOptionById, but matches on the option's client ID (mo.ClientID).
   /// </summary>
   public MasterOption GetOptionByClientId(string clientId)
   {
      if (!_optionMapping.TryGetByClientId(clientId, out var option))
      {
         option = loadSingleOptionByClientId(clientId);
      }

      return option;
   }

   /// <summary>
   /// Uses the caller's category for the database fallback, so it skips the query that resolves the
   /// category from the option.
   /// </summary>
   public MasterOption GetOptionByClientId(IMasterCategory cat, string clientId)
   {
      if (!_optionMapping.TryGetByClientId(clientId, out var option))
      {
         option = loadSingleOptionByClientId(cat, clientId);
      }

      return option;
   }

   // Uses Client ID...
   public string GetNextOptionClientIdForCategory(IMasterCategory cat, string startClientId = null)
   {
      // With no start given, the search begins at the index just before the category's
      // FirstOptionIndex, formatted the same way. The strict "greater than" in
      // getNextOptionClientId can then return the category's first client ID.
      startClientId ??= (cat.FirstOptionIndex - 1).ToBase36(4);
      return getNextOptionClientId(cat, startClientId);
   }

   // Ordered by category rank.
   public IEnumerable<MasterCategory> EnumCategories() => _categories;

   /// <summary>
   /// The first tuple element is the dictionary key, which is the category ID read from
   /// CT_SeriesCat.CatID, despite the element's name.
   /// </summary>
   public IEnumerable<(string clientId, CategoryPropSheetInfo catInfo)> EnumUnassignedCategories()
   {
      foreach (var kvp in _unassignedCatPropSheetInfo)
      {
         yield return (kvp.Key, kvp.Value);
      }
   }

   /// <summary>
   /// Returns a copied list of the range values rather than the dictionary's live value collection.
   /// </summary>
   public IEnumerable<NumericRangeKeyPair<double>> EnumRanges() => _ranges.Values.ToList();

   public IEnumerable<string> ReInitOnLoadCategoryClientIds() => _reinitOnLoadCategories;

   /// <summary>
   /// Returns null for list IDs that were not referenced by any category property of the series.
   /// </summary>
   public MasterList GetList(string listId)
   {
      return _lists.TryGetValue(listId, out var masterList) ? masterList : null;
   }

   #region Data Getters

   /// <summary>
   /// Counts every CT_SeriesCat row of the series in the publish set. It can exceed the number of
   /// categories actually built, because categories without options are skipped.
   /// </summary>
   public int CategoryCount { get; }
   /// <summary>
   /// These four counters are incremented once per built category in loadOptionsAndProperties and
   /// stay 0 for a series with no built categories.
   /// </summary>
   public int PopupCategoryCount { get; private set; } = 0;
   public int GlobalPopupCategoryCount { get; private set; } = 0;
   public int ConfigurableCategoryCount { get; private set; } = 0;
   public int RuntimeCategoryCount { get; private set; } = 0;

   /// <summary>
   /// Sum of every category's maximum option count, including categories that were not built, so it
   /// is the upper bound of the option index space.
   /// </summary>
   public int TotalOptionCount { get; private set; }
   public int StartupOptionCount { get; }

   /// <summary>
   /// Indexes _catOptionCount directly with no fallback, so callers must pass a category that has
   /// an entry, that is, one with at least one row in the price-list count.
   /// </summary>
   public int AvailableOptionCount(string categoryId) => _catOptionCount[categoryId].Count;

   /// <summary>
   /// Returns 0 when the reader yields no row or a NULL count.
   /// </summary>
   private static int getSeriesCategoryCount(ModelIdentifier modelIdentifier)
   {
      const string sqlCatCount = "SELECT COUNT(*) FROM dbo.CT_SeriesCat WHERE PublishSetID = @publishSetID AND SeriesID = @seriesID";

      using (var dataCommand = new DataCommand(sqlCatCount))
      {
         addModelParameters(dataCommand, modelIdentifier);
         using (var dr = Data.GetDataReader(dataCommand))
         {
            return dr.Read() && !dr.IsDBNull(0) ? dr.GetInt32(0) : 0;
         }
      }
   }

   /// <summary>
   /// Counts each category's model options with no price-list or date filtering. The result sets
   /// the width of each category's option index range. Rows come grouped by (ClientID, CatID) and
   /// ordered by ClientID.
   /// </summary>
   private List<(string catId, int optionCount)> getCategoryMaxOptionCount(ModelIdentifier modelIdentifier)
   {
      const string sql = "SELECT o.CatID, COUNT(mo.OptionID) AS TotalOptionCount"
                      + " FROM dbo.CT_ModelOption mo"
                      + "   INNER JOIN dbo.CT_Option o"
                      + "      ON o.PublishSetID = mo.PublishSetID AND o.OptionID = mo.OptionID"
                      + "   INNER JOIN dbo.CT_SeriesCat sc"
                      + "      ON mo.SeriesID = sc.SeriesID AND o.CatID = sc.CatID"
                      + " WHERE mo.PublishSetID = @publishSetID AND mo.SeriesID = @seriesID AND mo.ModelID = @modelID"
                      + " GROUP BY sc.ClientID, o.CatID"
                      + " ORDER BY sc.ClientID";

      var optionCounts = new List<(string catId, int optionCount)>(CategoryCount);
      using (var dataCommand = new DataCommand(sql))
      {
         addModelParameters(dataCommand, modelIdentifier);
         using (var dr = Data.GetDataReader(dataCommand))
         {
            while (dr.Read())
            {
               string catId = dr.GetString(0);
               int catTotal = dr.GetInt32(1);

               // Consecutive rows with the same CatID are merged. For example, (A,5),(A,3),(B,2)
               // becomes [(A,8),(B,2)]: a category listed under two client IDs with 4 options each
               // gets a width of 8.
               if (optionCounts.Count > 0 && catId.AreEqual(optionCounts[optionCounts.Count - 1].catId))
               {
                  // Multiple clientIDs for a categoryID in CT_SeriesCat
                  optionCounts[optionCounts.Count - 1] = (catId, optionCounts[optionCounts.Count - 1].optionCount + catTotal);
               }
               else
               {
                  optionCounts.Add((catId, catTotal));
               }
            }
         }
      }

      return optionCounts;
   }

   // Queries the modelIdentifier's price list ignoring any other price list filter.
   private CaseInsensitiveDictionary<int> getCategoryPriceListOptionCount(PriceListModelIdentifier modelIdentifier)
   {
      // Counts, per category, the options the price list makes available on the configuration
      // date. Options without a price-list item are kept unless the list is exclusive, and a
      // price-list item must carry a price. COUNT(Available) skips NULLs, so a category whose
      // options are all out of date still returns a row with count 0 rather than no row.
      const string sqlAvailableCount = "SELECT CatID, COUNT(Available) AS TotalAvailableCount"
                                    + " FROM ("
                                    + "  SELECT o.CatID, {0} AS Available"
                                    + "  FROM dbo.CT_ModelOption mo"
                                    + "  INNER JOIN dbo.CT_Option o"
                                    + "  ON o.PublishSetID = mo.PublishSetID AND o.OptionID = mo.OptionID"
                                    + "  LEFT OUTER JOIN dbo.CF_PriceListItems(@publishSetID, @seriesID, @modelID, @priceListID, @configDate) AS p"
                                    + "  ON p.PublishSetID = mo.PublishSetID AND p.OptionID = mo.OptionID"
                                    + "  WHERE mo.PublishSetID = @publishSetID"
                                    + "  AND mo.SeriesID = @seriesID AND mo.ModelID = @modelID"
                                    + "  AND ( p.EffectiveDate IS NULL OR ( p.EffectiveDate IS NOT NULL AND p.Price IS NOT NULL ))"
                                    + "  AND ( 0 = @isExclusive OR p.PublishSetID IS NOT NULL ) ) AS Options GROUP BY CatID";

      string query;
      // When start/end dates are ignored, every row counts as available ("1"). Otherwise the CASE
      // yields 1 only when the model date, falling back to the option date, starts on or before
      // @configDate and ends after it.
      if (ExpSettings.Site.CPQ.IgnoreStartEndDates.HasFlag(IgnoreStartEndDates.IgnoreStartEndDates))
      {
         query = string.Format(sqlAvailableCount, "1");
      }
      else
      {
         query = string.Format(sqlAvailableCount
                                              , "CASE WHEN ( ( ( mo.StartDate IS NULL AND o.StartDate IS NULL ) OR ( ISNULL(mo.StartDate, o.StartDate) <= @configDate ) )"
                                              + " AND ( ( mo.EndDate IS NULL AND o.EndDate IS NULL ) OR ( ISNULL(mo.EndDate, o.EndDate) > @configDate ) ) ) THEN 1 ELSE NULL END");
      }

      var priceListOptionCounts = new CaseInsensitiveDictionary<int>(CategoryCount);
      using (var dataCommand = new DataCommand(query))
      {
         dataCommand.AddParameter("@publishSetID", DataType.Integer)
                    .Value = modelIdentifier.PublishSetId;
         dataCommand.AddParameter("@seriesID", DataType.NVarChar, 50)
                    .Value = modelIdentifier.SeriesId;
         dataCommand.AddParameter("@modelID", DataType.NVarChar, 50)
                    .Value = modelIdentifier.ModelId;
         dataCommand.AddParameter("@priceListID", DataType.Integer)
                    .Value = modelIdentifier.PriceList.Id;
         dataCommand.AddParameter("@isExclusive", DataType.Boolean)
                    .Value = modelIdentifier.PriceList.IsExclusive ? 1 : 0;
         dataCommand.AddParameter("@configDate", DataType.DateTime)
                    .Value = _configDate;

         using (var dr = Data.GetDataReader(dataCommand))
         {
            while (dr.Read())
            {
               var catId = dr.GetString(0);
               var totalOptions = dr.GetInt32(1);
               // GROUP BY CatID gives one row per category. Rows whose IDs differ only in case
               // collapse into one entry here, and their counts are added.
               if (priceListOptionCounts.TryGetValue(catId, out int catTotal))
               {
                  priceListOptionCounts[catId] = catTotal + totalOptions;
               }
               else
               {
                  priceListOptionCounts.Add(catId, totalOptions);
               }
            }
         }
      }

      return priceListOptionCounts;
   }

   /// <summary>
   /// Gives each category a contiguous, 1-based option index range sized by its model option count,
   /// in ClientID order. For example, A (max 5, 3 available), B (max 4, no price-list row) and C
   /// (max 2, 2 available) give A 1..5, B no entry with 6..9 left unused, C 10..11, and
   /// TotalOptionCount 11.
   /// </summary>
   private CaseInsensitiveDictionary<CategoryOptionCount> getCategoryOptionCount(PriceListModelIdentifier modelIdentifier)
   {
      var maxOptionCount = getCategoryMaxOptionCount(modelIdentifier);
      var priceListOptionCount = getCategoryPriceListOptionCount(modelIdentifier);

      int nextFirstOptionIndex = 0;
      var categoryCount = new CaseInsensitiveDictionary<CategoryOptionCount>(CategoryCount);
      foreach ((string catId, int maxCatOptions) in maxOptionCount)
      {
         if (priceListOptionCount.TryGetValue(catId, out int available))
         {
            // Both range ends are inclusive: FirstOptionIndex is the previous running total plus
            // one, and LastOptionIndex adds the category's maximum.
            var nextCat = new CategoryOptionCount(catId, available, nextFirstOptionIndex + 1, nextFirstOptionIndex + maxCatOptions);
            categoryCount.Add(catId, nextCat);
         }

         // Advanced even for categories without a price-list entry, so the index ranges of later
         // categories do not depend on the price list.
         nextFirstOptionIndex += maxCatOptions;
      }

      TotalOptionCount = nextFirstOptionIndex;
      return categoryCount;
   }

   /// <summary>
   /// Immutable record of one category's available option count (Count) and its inclusive option
   /// index range.
   /// </summary>
   [DebuggerDisplay("{CatId}, Count: {Count}, Option Index Range: {FirstOptionIndex} - {LastOptionIndex}")]
   private class CategoryOptionCount
   {
      public CategoryOptionCount(string catId, int count, int firstOptionIndex, int lastOptionIndex)
      {
         CatId = catId;
         Count = count;
         FirstOptionIndex = firstOptionIndex;
         LastOptionIndex = lastOptionIndex;
      }

      public string CatId { get; }
      public int Count { get; }
      public int FirstOptionIndex { get; }
      public int LastOptionIndex { get; }
   }

   #endregion

   /// <summary>
   /// Every category goes into the ordered list. Only non-meta categories go into the client ID
   /// mapping, so a meta category is reachable by enumeration but not by GetCategoryByClientId.
   /// </summary>
   private void addCategory(MasterCategory category)
   {
      Spew.WriteLine(() => $"cc  addCategory {category.Id}, IsRuntimeCategory:{category.IsRuntimeCategory}");
      _categories.Add(category); // ordered
      if (!category.IsMetaCategory) _categoryMapping.Add(category); // not ordered, maybe multiple selections
   }

   /// <summary>
   /// Categories without an extension query are ignored, so both the list and the client ID map
   /// hold only real queries.
   /// </summary>
   private void addExtensionQuery(string catClientId, MasterCategoryExtensionQuery extensionQuery)
   {
      if (extensionQuery == null) return;
      _categoryExtensionQueries.Add(extensionQuery);
      _categoryExtensionQueryMapping.Add(catClientId, extensionQuery);
   }

   /// <summary>
   /// Startup registration: mapping, then the owning category, then the base-standard set. Lazy
   /// loads use addOptionSynchronized instead and skip the base-standard set.
   /// </summary>
   private void addOption(MasterOption option)
   {
      _optionMapping.Add(option);

      option.Category.AddOption(option);
      if (option.IsBaseStandard) _baseStandardOptions.Add(option);
   }

   /// <summary>
   /// Used for options loaded on demand. AddWithCheck writes back, through the ref parameter, the
   /// instance the caller must use. The option is added to its category only when AddWithCheck
   /// returns true. Exceptions are logged and swallowed, so the caller still returns an option.
   /// </summary>
   private void addOptionSynchronized(ref MasterOption option)
   {
      try
      {
         if (_optionMapping.AddWithCheck(option, out option))
         {
            option.Category.AddOption(option);
         }
      }
      catch (Exception ex)
      {
         Log.WriteException(ex);
      }
   }

   /// <summary>
   /// Reads every CT_SeriesCat row of the series, builds a MasterCategory for each category that
   /// has options or static rows, and then loads options, properties and join links per category.
   /// The return value is the total number of options loaded at startup.
   /// </summary>
   private int loadOptionsAndProperties(PriceListModelIdentifier modelIdentifier)
   {
      // Both sets cover the whole publish set. Membership only sets flags on the categories built
      // below.
      var catsWithCalcProps = getCategoriesWithCalculatedDefaults(modelIdentifier);
      var catsWithWebUpload = getCategoriesWithWebUploadDefs(modelIdentifier);

      // Used only for runtime categories, to resolve the column mappings of their runtime list.
      var queryCache = MasterCache.GetRuntimeQueryCache(Model);

      // The two query texts return the same 77 columns at the same ordinals, so the reader code
      // below serves both. They differ in Description, which falls back from the language table to
      // the base text, and in the _Lang join. Extension query columns are non-null only for
      // categories without a runtime type whose query has a connection, an option column and query
      // text.
      var query = IsLanguageInvariant ? "SELECT" // No language-specific descriptions ...
                                            + " c.CatID"                                                  // 0
                                            + ", sc.ClientID"                                             // 1
                                            + ", c.Description"                                           // 2
                                            + ", sc.CatSeqNo"                                             // 3
                                            + ", c.HasMDefaults"                                          // 4
                                            + ", c.MRPCatType"                                            // 5
                                            + ", c.SuperCatID"                                            // 6
                                            + ", c.Template"                                              // 7
                                            + ", c.OptionTemplate"                                        // 8
                                            + ", sc.RuntimeType"                                          // 9
                                            + ", sc.RuntimeList"                                          // 10
                                            + ", sc.Multiple"                                             // 11
                                            + ", sc.Required"                                             // 12
                                            + ", sc.GlobalPopup"                                          // 13
                                            + ", sc.HideOptions"                                          // 14
                                            + ", sc.HideHeading"                                          // 15
                                            + ", sc.JoinPrev"                                             // 16
                                            + ", sc.PrintIt"                                              // 17
                                            + ", sc.TopRow"                                               // 18
                                            + ", sc.BotRow"                                               // 19
                                            + ", sc.OptionRow"                                            // 20
                                            + ", sc.DescRow"                                              // 21
                                            + ", sc.PriceRow"                                             // 22
                                            + ", sc.QtyRow"                                               // 23
                                            + ", sc.CatIDRow"                                             // 24
                                            + ", sc.SubCatIDRow"                                          // 25
                                            + ", sc.SuperCatIDRow"                                        // 26
                                            + ", sc.CatDescRow"                                           // 27
                                            + ", sc.CatSeqNoRow"                                          // 28
                                            + ", sc.SubCatDescRow"                                        // 29
                                            + ", sc.SuperCatDescRow"                                      // 30
                                            + ", sc.RecordIDRow"                                          // 31
                                            + ", sc.SavedPriceRow"                                        // 32
                                            + ", sc.FirstPropRow"                                         // 33
                                            + ", sc.CatStateFormulaRow"                                   // 34
                                            + ", sc.CatRuntimeFormulaRow"                                 // 35
                                            + ", sc.HostOptionIDRow"                                      // 36
                                            + ", sc.FirstStaticRow"                                       // 37
                                            + ", sc.OptionStateRow"                                       // 38
                                            + ", sc.ChildConfigTriggerRow"                                // 39
                                            + ", sc.RuleFlagOffset"                                       // 40
                                            + ", sc.MRPSpecs"                                             // 41
                                            + ", sc.MRPSubNo"                                             // 42
                                            + ", sc.MRPPieceNo"                                           // 43
                                            + ", sc.MRPAllowLink"                                         // 44
                                            + ", sc.WebSelectMode"                                        // 45
                                            + ", sc.MultipleOption"                                       // 46
                                            + ", sc.InRule"                                               // 47
                                            + ", c.DirectPrice"                                           // 48
                                            + ", ISNULL(sc.CompiledFilterFormula, c.CompiledFilterFormula) AS [CompiledFilterFormula]"                               // 49
                                            + ", ISNULL(sc.CompiledGlobalFilterFormula, c.CompiledGlobalFilterFormula) AS [CompiledGlobalFilterFormula]"             // 50
                                            + ", sc.IncompatOptionBehavior"                               // 51
                                            + ", c.XrefType"                                              // 52
                                            + ", c.ConcResource"                                          // 53
                                            + ", c.IsConfigurable"                                        // 54
                                            // CT_ExtensionQuery columns (using alias because ClientID is already used)
                                            + ", eq.QueryID"                                              // 55
                                            + ", eq.QueryType"                                            // 56
                                            + ", eq.ConnectionID"                                         // 57
                                            + ", eq.Query"                                                // 58
                                            + ", eq.ColumnSeriesID"                                       // 59
                                            + ", eq.ColumnModelID"                                        // 60
                                            + ", eq.ColumnCategoryID"                                     // 61
                                            + ", eq.ColumnOptionID"                                       // 62
                                            + ", eq.IsValidForPicker"                                     // 63
                                            + ", eq.IsValidForRuleFlag"                                   // 64
                                            + ", eq.ColumnInfo"                                           // 65
                                            + ", sc.PopOut"                                               // 66
                                            + ", sc.InitialPopOutState"                                   // 67
                                            + ", sc.Pin"                                                  // 68
                                            + ", sc.InitialPinState"                                      // 69
                                            + ", sc.PageID"                                               // 70
                                            + ", sc.DisplaySettings"                                      // 71
                                            + ", sc.OptionSortOrder"                                      // 72
                                            + ", sc.ChildControlStateRow"                                 // 73
                                            + ", sc.OverviewUrl"                                          // 74
                                            + ", sc.Searchable"                                           // 75
                                            + ", sc.HasErrorsRow"                                         // 76
                                            + " FROM dbo.CT_SeriesCat sc"
                                            + " INNER JOIN dbo.CT_Category c"
                                            + " ON c.PublishSetID = sc.PublishSetID AND c.CatID = sc.CatID"
                                            + " LEFT OUTER JOIN dbo.CT_ExtensionQuery eq"
                                            + " ON eq.PublishSetID = c.PublishSetID AND eq.QueryID = sc.QueryID"
                                            + " AND ( eq.ConnectionID IS NOT NULL AND eq.ColumnOptionID IS NOT NULL AND eq.Query IS NOT NULL"
                                            + " AND ( sc.RuntimeType IS NULL OR sc.RuntimeType = '' ) )" // Only for classic query-assigned properties. RTLs have different rules!
                                            + " WHERE sc.SeriesID = @SeriesID"
                                            + " ORDER BY sc.ClientID"
                                        :     // NOTE: Returns data for the target model language ...
                                              "SELECT"
                                            + " c.CatID"                                                            // 0
                                            + ", sc.ClientID"                                                       // 1
                                            + ", ISNULL(cl.Description, c.Description) [Description]"               // 2
                                            + ", sc.CatSeqNo"                                                       // 3
                                            + ", c.HasMDefaults"                                                    // 4
                                            + ", c.MRPCatType"                                                      // 5
                                            + ", c.SuperCatID"                                                      // 6
                                            + ", c.Template"                                                        // 7
                                            + ", c.OptionTemplate"                                                  // 8
                                            + ", sc.RuntimeType"                                                    // 9
                                            + ", sc.RuntimeList"                                                    // 10
                                            + ", sc.Multiple"                                                       // 11
                                            + ", sc.Required"                                                       // 12
                                            + ", sc.GlobalPopup"                                                    // 13
                                            + ", sc.HideOptions"                                                    // 14
                                            + ", sc.HideHeading"                                                    // 15
                                            + ", sc.JoinPrev"                                                       // 16
                                            + ", sc.PrintIt"                                                        // 17
                                            + ", sc.TopRow"                                                         // 18
                                            + ", sc.BotRow"                                                         // 19
                                            + ", sc.OptionRow"                                                      // 20
                                            + ", sc.DescRow"                                                        // 21
                                            + ", sc.PriceRow"                                                       // 22
                                            + ", sc.QtyRow"                                                         // 23
                                            + ", sc.CatIDRow"                                                       // 24
                                            + ", sc.SubCatIDRow"                                                    // 25
                                            + ", sc.SuperCatIDRow"                                                  // 26
                                            + ", sc.CatDescRow"                                                     // 27
                                            + ", sc.CatSeqNoRow"                                                    // 28
                                            + ", sc.SubCatDescRow"                                                  // 29
                                            + ", sc.SuperCatDescRow"                                                // 30
                                            + ", sc.RecordIDRow"                                                    // 31
                                            + ", sc.SavedPriceRow"                                                  // 32
                                            + ", sc.FirstPropRow"                                                   // 33
                                            + ", sc.CatStateFormulaRow"                                             // 34
                                            + ", sc.CatRuntimeFormulaRow"                                           // 35
                                            + ", sc.HostOptionIDRow"                                                // 36
                                            + ", sc.FirstStaticRow"                                                 // 37
                                            + ", sc.OptionStateRow"                                                 // 38
                                            + ", sc.ChildConfigTriggerRow"                                          // 39
                                            + ", sc.RuleFlagOffset"                                                 // 40
                                            + ", sc.MRPSpecs"                                                       // 41
                                            + ", sc.MRPSubNo"                                                       // 42
                                            + ", sc.MRPPieceNo"                                                     // 43
                                            + ", sc.MRPAllowLink"                                                   // 44
                                            + ", sc.WebSelectMode"                                                  // 45
                                            + ", sc.MultipleOption"                                                 // 46
                                            + ", sc.InRule"                                                         // 47
                                            + ", c.DirectPrice"                                                     // 48
                                            + ", ISNULL(sc.CompiledFilterFormula, c.CompiledFilterFormula) AS [CompiledFilterFormula]"                               // 49
                                            + ", ISNULL(sc.CompiledGlobalFilterFormula, c.CompiledGlobalFilterFormula) AS [CompiledGlobalFilterFormula]"             // 50
                                            + ", sc.IncompatOptionBehavior"                                         // 51
                                            + ", c.XrefType"                                                        // 52
                                            + ", c.ConcResource"                                                    // 53
                                            + ", c.IsConfigurable"                                                  // 54
                                            + ", eq.QueryID"                                                        // 55
                                            + ", eq.QueryType"                                                      // 56
                                            + ", eq.ConnectionID"                                                   // 57
                                            + ", eq.Query"                                                          // 58
                                            + ", eq.ColumnSeriesID"                                                 // 59
                                            + ", eq.ColumnModelID"                                                  // 60
                                            + ", eq.ColumnCategoryID"                                               // 61
                                            + ", eq.ColumnOptionID"                                                 // 62
                                            + ", eq.IsValidForPicker"                                               // 63
                                            + ", eq.IsValidForRuleFlag"                                             // 64
                                            + ", eq.ColumnInfo"                                                     // 65
                                            + ", sc.PopOut"                                                         // 66
                                            + ", sc.InitialPopOutState"                                             // 67
                                            + ", sc.Pin"                                                            // 68
                                            + ", sc.InitialPinState"                                                // 69
                                            + ", sc.PageID"                                                         // 70
                                            + ", sc.DisplaySettings"                                                // 71
                                            + ", sc.OptionSortOrder"                                                // 72
                                            + ", sc.ChildControlStateRow"                                           // 73
                                            + ", sc.OverviewUrl"                                                    // 74
                                            + ", sc.Searchable"                                                     // 75
                                            + ", sc.HasErrorsRow"                                                   // 76
                                            + " FROM dbo.CT_SeriesCat sc"
                                            + " INNER JOIN dbo.CT_Category c"
                                            + " ON c.PublishSetID = sc.PublishSetID AND c.CatID = sc.CatID"
                                            + " LEFT OUTER JOIN dbo.CT_Category_Lang cl on cl.PublishSetID = c.PublishSetID AND cl.CatID = c.CatID AND cl.LangID = @LangID"
                                            + " LEFT OUTER JOIN dbo.CT_ExtensionQuery eq"
                                            + " ON eq.PublishSetID = c.PublishSetID AND eq.QueryID = sc.QueryID"
                                            + " AND ( eq.ConnectionID IS NOT NULL AND eq.ColumnOptionID IS NOT NULL AND eq.Query IS NOT NULL"
                                            + " AND ( sc.RuntimeType IS NULL OR sc.RuntimeType = '' ) )" // Only for classic query-assigned properties. RTLs have different rules!
                                            + " WHERE sc.SeriesID = @SeriesID"
                                            + " ORDER BY sc.ClientID";

      using (var dataCommand = new DataCommand(query))
      {
         dataCommand.AddParameter("@SeriesID", DataType.NVarChar, 50)
                    .Value = modelIdentifier.SeriesId;
         // @LangID exists only in the language-specific query text, so it is added only in that
         // case.
         if (!IsLanguageInvariant)
         {
            dataCommand.AddParameter("@LangID", DataType.NVarChar, 15)
                       .Value = Language.Name;
         }

         using (var dr = Data.GetDataReader(dataCommand))
         {
            while (dr.Read())
            {
               string catId = dr.GetString(0);

               // categoryCount stays null for categories without a price-list count entry. The
               // checks below treat null and a Count of 0 alike, except in the skip test.
               _catOptionCount.TryGetValue(catId, out var categoryCount);

               // A runtime category with no available options only produces a warning. Whether it
               // is built depends on the skip test below.
               if (categoryCount == null || categoryCount.Count == 0)
               {
                  bool isRuntimeCategory = !dr.IsDBNull(9);

                  if (isRuntimeCategory)
                  {
                     string warn = $"Runtime category ({catId}) has no options assigned to series {modelIdentifier.SeriesId} / model {modelIdentifier.ModelId} for the given price list ({modelIdentifier.PriceList.Name}); a single option is required.";

                     Log.WriteDiagIf(DiagMask.Warning, warn);
                  }
               }

               // ClientID may be NULL. A null client ID is passed on to the category, and
               // categories with no available options are not reported.
               string clientId = dr.IsDBNull(1)
                               ? null
                               : dr.GetString(1);

               // Logs an error for a category that has available options but no client ID. Loading
               // continues.
               if (categoryCount is { Count: > 0 } && clientId == null)
               {
                  Log.WriteError($"Category ({catId}) ClientID is NULL in series {modelIdentifier.SeriesId} / model {modelIdentifier.ModelId}.");
               }

               // Every row ordinal must be non-NULL, because GetInt32 throws on NULL. The failure
               // is logged with category, series and model and then rethrown, which aborts
               // construction of the whole object.
               CategoryPropSheetInfo propSheetInfo;
               try
               {
                  propSheetInfo = new CategoryPropSheetInfo
                  {
                     TopRow = dr.GetInt32(18),
                     BottomRow = dr.GetInt32(19),
                     OptionRow = dr.GetInt32(20),
                     DescRow = dr.GetInt32(21),
                     PriceRow = dr.GetInt32(22),
                     SavedPriceRow = dr.GetInt32(32),
                     QtyRow = dr.GetInt32(23),
                     CatIdRow = dr.GetInt32(24),
                     SubCatIdRow = dr.GetInt32(25),
                     SuperCatIdRow = dr.GetInt32(26),
                     CatDescRow = dr.GetInt32(27),
                     CatSeqNoRow = dr.GetInt32(28),
                     SubCatDescRow = dr.GetInt32(29),
                     SuperCatDescRow = dr.GetInt32(30),
                     RecordIdRow = dr.GetInt32(31),
                     RuleFlagOffset = dr.GetInt32(40),
                     FirstPropRow = dr.GetInt32(33),
                     CatStateFormulaRow = dr.GetInt32(34),
                     CatRuntimeFormulaRow = dr.GetInt32(35),
                     HostOptionIdRow = dr.GetInt32(36),
                     FirstStaticRow = dr.GetInt32(37),
                     OptionStateRow = dr.GetInt32(38),
                     ChildConfigTriggerRow = dr.GetInt32(39),
                     ChildControlStateRow = dr.GetInt32(73),
                     HasErrorsRow = dr.GetInt32(76),
                  };
               }
               catch (Exception ex)
               {
                  Log.WriteException(ex, $"Error retrieving property row information for category {catId} in series {modelIdentifier.SeriesId} / model {modelIdentifier.ModelId}.");
                  throw;
               }

               // The category sheet loader expects -1 if the property row information isn't available... Don't initialize min/max to 0!
               if ((-1 == TopRow) || (propSheetInfo.TopRow < TopRow)) TopRow = propSheetInfo.TopRow;
               // With the -1 start value, the first row's TopRow is always taken, and later rows
               // only lower it. For example, TopRows 12 then 5 give 5, and BottomRows 40 then 55
               // give 55.
               if (propSheetInfo.BottomRow > BottomRow) BottomRow = propSheetInfo.BottomRow;

               // Recorded before the skip test, so even categories that are never built report
               // their row layout through EnumUnassignedCategories.
               bool isUnassignedCategory = (categoryCount == null || categoryCount.Count == 0);
               if (isUnassignedCategory) _unassignedCatPropSheetInfo.Add(catId, propSheetInfo);
               // Categories without a count entry are never built. A category with zero available
               // options is still built when FirstStaticRow is non-zero, and it then has Count 0
               // and Required false.
               if (categoryCount == null || (categoryCount.Count == 0 && propSheetInfo.FirstStaticRow == 0))
               {
                  // If the category has no options (startup or otherwise), skip it: It has no options and we don't need a definition.
                  continue;
               }

               // One subcategory query per built category, run while the category reader is still
               // open.
               string[] subcats = loadSubCategories(modelIdentifier, catId);

               // Only the first character of MRPCatType is used. NULL becomes '\0'.
               char mrpCatTypeChar = dr.IsDBNull(5) ? '\0' : dr.GetString(5)[0];
               var bomInfo = CategoryBomInfo.Create(mrpCatTypeChar, dr.IsDBNull(42) ? string.Empty : dr.GetString(42),
                                                    dr.IsDBNull(43) ? 0 : dr.GetInt32(43), dr.GetBoolean(44));
               // An extension query object is created only when QueryID, ConnectionID and Query
               // are all present, which the join already requires.
               var extensionQuery = !dr.IsDBNull(55) && !dr.IsDBNull(57) && !dr.IsDBNull(58)
                                  ? MasterCategoryExtensionQuery.CreateFromReader(catId, modelIdentifier, dr)
                                  : null;

               // NULL or unparsable display settings fall back to CategoryDisplaySettings.None.
               // Parse failures are logged by tryDeserializeDisplaySettings.
               if (dr.IsDBNull(71) || !tryDeserializeDisplaySettings(catId, dr.GetString(71), out CategoryDisplaySettings displaySettings))
               {
                  displaySettings = CategoryDisplaySettings.None;
               }

               var optionSortOrderProperties = Renlerio.Common.Configuration.Settings.SiteSettings.CPQSettings.OptionSortOrderSettings.ParseOptionSortOrderString(!dr.IsDBNull(72) ? dr.GetString(72) : null);
               // A NULL RuntimeType maps to RuntimeCategoryType.None. That value decides below
               // whether a runtime list is read at all.
               var runtimeCategoryType = (dr.IsDBNull(9) ? null : dr.GetString(9)).ToEnumValue(RuntimeCategoryType.None);   // "CT_SeriesCat.RuntimeType"
               string runtimeList;
               IReadOnlyList<ListColumnMapping> runtimeListMapping;
               // Non-runtime categories always get null list and mapping values. Runtime
               // categories look up mappings under "RuntimeListFormula_" plus the list name and
               // fall back to ListColumnMappings.Empty, so their mapping is never null.
               if (runtimeCategoryType == RuntimeCategoryType.None)
               {
                  runtimeList = null;
                  runtimeListMapping = null;
               }
               else
               {
                  runtimeList = dr.IsDBNull(10) ? null : dr.GetString(10); // "CT_SeriesCat.RuntimeList";
                  // For example, runtime list "Colors" is looked up as
                  // "RuntimeListFormula_Colors". A NULL RuntimeList gives the key
                  // "RuntimeListFormula_".
                  runtimeListMapping = queryCache.GetMappings("RuntimeListFormula_" + runtimeList) ?? ListColumnMappings.Empty;
               }

               // Arguments are positional and read by ordinal from the query above. Template and
               // OptionTemplate default to "Default". WebSelectMode "Popup" maps to 1 and any
               // other text to 0. The tab comes from SeriesInfo.GetTab with PageID, or null.
               var catMaster = new MasterCategory(
                   this,
                   categoryCount.Count,
                   categoryCount.FirstOptionIndex,
                   categoryCount.LastOptionIndex,
                   catId,
                   clientId,
                   dr.GetString(2),
                   dr.GetInt32(3),
                   SeriesInfo.GetSuperCategory(dr.IsDBNull(6) ? string.Empty : dr.GetString(6)),
                   dr.GetBoolean(11),
                   dr.GetBoolean(46),
                   dr.GetBoolean(12) && categoryCount.Count > 0, // Required implies (but is not implied by) Multiple.
                   dr.GetBoolean(13),
                   dr.GetBoolean(54),
                   dr.GetBoolean(14),
                   dr.GetBoolean(15),
                   (JoinBehavior)dr.GetInt32(16),
                   dr.GetBoolean(17),
                   (CategorySelectMode)(dr.GetString(45) == "Popup" ? 1 : 0), // Why not an enumeration type in a common assembly??
                   dr.IsDBNull(41) ? null : dr.GetString(41),
                   catsWithCalcProps.Contains(catId),
                   dr.GetBoolean(4),
                   dr.GetBoolean(47),
                   dr.GetBoolean(48),
                   dr.IsDBNull(7) ? "Default" : dr.GetString(7),
                   dr.IsDBNull(8) ? "Default" : dr.GetString(8),
                   runtimeCategoryType,
                   runtimeList,
                   runtimeListMapping,
                   subcats,
                   bomInfo,
                   propSheetInfo,
                   catsWithWebUpload.Contains(catId),
                   dr.IsDBNull(49) ? null : dr.GetString(49),
                   dr.IsDBNull(50) ? null : dr.GetString(50),
                   (IncompatOptionBehavior)dr.GetInt32(51),
                   dr.IsDBNull(52) ? null : dr.GetString(52),
                   dr.GetBoolean(53),
                   extensionQuery,
                   (PopOutOption)dr.GetInt32(66),
                   (InitialPopOutState)dr.GetInt32(67),
                   (PinOption)dr.GetInt32(68),
                   (InitialPinState)dr.GetInt32(69),
                   SeriesInfo.GetTab(Renlerio.Common.MiscUtil.DrGetString(dr, 70, null)),
                   displaySettings,
                   optionSortOrderProperties,
                   !dr.IsDBNull(74) ? dr.GetString(74) : null,
                   dr.GetBoolean(75));

               // The category is registered first, so the extension query is keyed by the client
               // ID of the finished category.
               addCategory(catMaster);
               addExtensionQuery(catMaster.ClientId, extensionQuery);

               // These counts cover only built categories, so skipped categories never count as
               // popup, global popup, configurable or runtime.
               if (catMaster.IsPopupCategory) PopupCategoryCount++;
               if (catMaster.IsGlobalPopupCategory) GlobalPopupCategoryCount++;
               if (catMaster.IsConfigurable) ConfigurableCategoryCount++;
               if (catMaster.IsRuntimeCategory) RuntimeCategoryCount++;

            }
         }
      }

      // Option loading starts only after the category reader is closed, so the per-category
      // queries below do not overlap with it.
      int optionCount = 0;

      Stopwatch sw = Stopwatch.StartNew();
      // Skipped for a series with no built categories. The bulk queries below would otherwise
      // build an empty IN ( ) list.
      if (_categories.Any())
      {
         // Both bulk queries run once for all built categories. ToList keeps their rows, and each
         // category then filters them in memory.
         var variantsForCategories = getVariantsForCategories(modelIdentifier, _categories).ToList();
         var propertiesForCategories = getPropertiesForCategories(modelIdentifier, _categories).ToList();

         // Join links are resolved in the same pass because every category is already in
         // _categories, so updateJoinedToCat can search any earlier one.
         foreach (MasterCategory category in _categories)
         {
            loadOptionsForCategory(category, modelIdentifier, variantsForCategories);
            loadPropertiesForCategory(category, propertiesForCategories);
            updateJoinedToCat(category);
            optionCount += category.LoadedOptionCount;
         }
      }

      sw.Stop();
      Debug.Print("Elapsed Time: " + sw.ElapsedMilliseconds);
      Debug.Print("Option Count: " + optionCount);

      return optionCount;
   }

   #region helper methods

   private string[] loadSubCategories(PublishSetIdentifier publishSetIdent, string categoryId)
   {
      const string queryInv = "SELECT DISTINCT sc.SubSeqNo, o.SubCatID"
                           + " FROM CT_Option o"
                           + " INNER JOIN CT_SubCategory sc"
                           + " ON sc.PublishSetID = o.PublishSetID AND sc.SubCatID = o.SubCatID"
                           + " WHERE o.PublishSetID = @publishSetID AND o.CatID = @catID"
                           + " ORDER BY sc.SubSeqNo";

      const string queryLang = "SELECT DISTINCT sc.SubSeqNo, o.SubCatID"
                            + " FROM CT_Option o"
                            + " INNER JOIN CT_SubCategory sc"
                            + " ON sc.PublishSetID = o.PublishSetID AND sc.SubCatID = o.SubCatID"
                            + " LEFT OUTER JOIN CT_SubCategory_Lang scl"
                            + " ON scl.PublishSetID = sc.PublishSetID AND scl.SubCatID = sc.SubCatID AND scl.LangID = @langID"
                            + " WHERE o.PublishSetID = @publishSetID AND o.CatID = @catID"
                            + " ORDER BY sc.SubSeqNo";

      var query = IsLanguageInvariant
                ? queryInv
                : queryLang;

      var subCats = new List<string>();
      using (var dataCommand = new DataCommand(query))
      {
         dataCommand.AddParameter("@publishSetID", DataType.Integer)
                    .Value = publishSetIdent.PublishSetId;
         dataCommand.AddParameter("@catID", DataType.NVarChar, 30)
                    .Value = categoryId;
         if (!IsLanguageInvariant)
         {
            dataCommand.AddParameter("@langID", DataType.NVarChar, 15)
                       .Value = Language.Name;
         }

         using (var dr = Data.GetDataReader(dataCommand))
         {
            while (dr.Read()) subCats.Add(dr.GetString(1));
         }
      }

      return subCats.ToArray();
   }

   /// <summary>
   /// Category IDs anywhere in the publish set that have at least one option property marked
   /// IsCalcDefault. Used only as a membership test when building categories.
   /// </summary>
   private static HashSet<string> getCategoriesWithCalculatedDefaults(ModelIdentifier modelIdentifier)
   {
      var catIds = new HashSet<string>();

      using (var dataCommand = new DataCommand("SELECT DISTINCT CatID FROM CT_OptionProp WHERE PublishSetID = @publishSetID"
                                             + "   AND IsCalcDefault = 1"))
      {
         dataCommand.AddParameter("@publishSetID", modelIdentifier.PublishSetId);
         using (var dr = Data.GetDataReader(dataCommand))
         {
            while (dr.Read())
            {
               catIds.Add(dr.GetString(0));
            }
         }
      }

      return catIds;
   }

   /// <summary>
   /// Category IDs with a web upload definition whose DefinitionXml is present. Membership sets a
   /// flag on the built category.
   /// </summary>
   private static HashSet<string> getCategoriesWithWebUploadDefs(ModelIdentifier modelIdentifier)
   {
      var catIds = new HashSet<string>();

      using (var dataCommand = new DataCommand("SELECT CatID FROM dbo.CT_WebUploadDef WHERE PublishSetID = @publishSetID AND DefinitionXml IS NOT NULL"))
      {
         dataCommand.AddParameter("@publishSetID", modelIdentifier.PublishSetId);
         using (var dr = Data.GetDataReader(dataCommand))
         {
            while (dr.Read())
            {
               catIds.Add(dr.GetString(0));
            }
         }
      }

      return catIds;
   }

   /// <summary>
   /// Returns false both when deserialization throws, which is logged against the given ID, and
   /// when it yields null. result is always assigned, so callers can test the return value alone.
   /// </summary>
   private static bool tryDeserializeDisplaySettings<T>(string id, string displaySettings, out T result) where T : class
   {
      try
      {
         result = Serializer.FromJsonString<T>(displaySettings);
      }
      catch (Exception ex)
      {
         Log.WriteException(ex, $"Unable to deserialize display settings JSON for '{id}'.");
         result = null;
      }

      return result != null;
   }

   /// <summary>
   /// Links a joining category to the nearest earlier category that has the same SuperCategory
   /// (same reference) and whose JoinBehavior is None or Append.
   /// </summary>
   private void updateJoinedToCat(MasterCategory cat)
   {
      if (JoinBehavior.None != cat.JoinBehavior)
      {
         // Number of entries from the end of the list through this category. For example, 10
         // categories with this one at index 6 give 4, so the reversed walk skips indexes 9, 8, 7
         // and 6 and starts at 5.
         int index = _categories.Count - _categories.IndexOf(cat);
         // Because categories are processed in list order, an earlier category whose join was
         // reset to None by this method is already eligible as a target here.
         var candidate = _categories.EnumReverse().Skip(index).FirstOrDefault(x => (JoinBehavior.None == x.JoinBehavior || JoinBehavior.Append == x.JoinBehavior)
                                                       && ReferenceEquals(x.SuperCategory, cat.SuperCategory));

         if (candidate != null)
         {
            cat.JoinedToCat = candidate;
            candidate.AddJoinedCat(cat);
         }
         else
         {
            // The category stays in the list but behaves as unjoined from now on, and later
            // categories may join to it.
            cat.JoinBehavior = JoinBehavior.None;   // Data clean-up ... apparently some series specify JOIN PREV on the first category in the series/model leading to runtime errors ...
         }
      }
   }

   //
   // Property/value pairs defined in CT_CatProp target, by category
   //
   private IEnumerable<MasterCategoryProperty> getPropertiesForCategories(PriceListModelIdentifier modelIdentifier, IEnumerable<MasterCategory> cats)
   {
      // Category IDs are written into the IN list with quotes doubled, not passed as parameters.
      // The caller guarantees the list is non-empty.
      string sql = "SELECT cp.PropID, cp.CatID, cp.DisplaySettings, cp.Overridable, cp.Searchable"
                    + " FROM dbo.CT_CatProp cp"
                    + " WHERE cp.PublishSetID = @publishSetID"
                    + " AND cp.CatID  IN ( " + getCategoryIdsClause(cats) + " )";

      var rows = Data.GetDataRows(sql, ParameterList.Create(new Pair<string, object>("@publishSetID", modelIdentifier.PublishSetId)),
                                  (dr) =>
                                  {
                                     string propId = dr.GetString(0);
                                     string catId = dr.GetString(1);
                                     if (dr.IsDBNull(2) || !tryDeserializeDisplaySettings(propId, dr.GetString(2), out PropertyDisplaySettings displaySettings))
                                     {
                                        displaySettings = null;
                                     }

                                     // Property display settings become null when absent or
                                     // unparsable, unlike category settings, which fall back to
                                     // None.
                                     return new MasterCategoryProperty(propId, null, catId, displaySettings, (OverrideFlags)dr.GetInt32(3), dr.GetBoolean(4));
                                  });

      return rows;
   }

   /// <summary>
   /// Scans every preloaded property row for each category, so the cost grows with categories times
   /// rows.
   /// </summary>
   private void loadPropertiesForCategory(MasterCategory cat, IEnumerable<MasterCategoryProperty> catProps)
   {
      foreach (var row in catProps.Where(p => p.CatId.AreEqual(cat.Id)))
      {
         cat.AddProperty(row);
      }
   }

   /// <summary>
   /// Quotes and escapes each ID as a Unicode literal. For example, IDs A and O'B give
   /// N'A',N'O''B'.
   /// </summary>
   private string getCategoryIdsClause(IEnumerable<MasterCategory> cats) => string.Join(",", cats.Select(c => "N'" + escapeSqlString(c.Id) + "'"));

   /// <summary>
   /// Variant IDs of every model option in the built categories, filtered by the same start/end
   /// date clause that single-option loads use.
   /// </summary>
   private IEnumerable<(string catId, string optionId, string variantId)> getVariantsForCategories(PriceListModelIdentifier modelIdentifier, IEnumerable<MasterCategory> cats)
   {
      string sql = "SELECT o.CatID as CategoryId, o.OptionID AS OptionID, ModelVariantID"
                      + " FROM dbo.CT_ModelOption mo"
                      + " INNER JOIN dbo.CT_Option o ON o.PublishSetID = mo.PublishSetID AND o.OptionID = mo.OptionID"
                      + " INNER JOIN dbo.CT_ModelOptionVariant mov ON mov.PublishSetID = mo.PublishSetID AND mov.OptionID = mo.OptionID AND mov.SeriesID = mo.SeriesID AND mov.ModelID = mo.ModelID "
                      + $"WHERE mov.PublishSetID = @publishSetID AND mov.SeriesID = @seriesID AND mov.ModelID = @modelID AND o.CatID IN ( {getCategoryIdsClause(cats)} )"
                      + getOptionStartEndDateWhereClause();

      var variants = new List<(string catId, string optionId, string variantId)>();
      using (var dataCommand = new DataCommand(sql))
      {
         addModelParameters(dataCommand, modelIdentifier);
         using (var dr = Data.GetDataReader(dataCommand))
         {
            while (dr.Read())
            {
               variants.Add((catId: dr.GetString(0), optionId: dr.GetString(1), variantId: dr.GetString(2)));
            }
         }
      }

      return variants;
   }

   /// <summary>
   /// Runs one query per category and builds a MasterOption for each row that passes the date
   /// check. Popup and hidden-option categories read a shorter column set and skip the extension
   /// query lookups.
   /// </summary>
   private void loadOptionsForCategory(MasterCategory cat, PriceListModelIdentifier modelIdentifier, IList<(string catId, string optionId, string variantId)> variants)
   {
      List<string> priceListPropIds = cat.GetPriceListPropIds().ToList();
      bool hasPriceListProps = priceListPropIds.Any();

      string query = buildCategoryLoadOptionsQuery(cat, modelIdentifier, priceListPropIds, hasPriceListProps, IsLanguageInvariant, Language.Name, _configDate);
      var seriesInfo = cat.SeriesInfo;
      // Columns 0–13 are fixed. Categories that show their options get Description,
      // LongDescription and PictureFile at 14–16, so their price-list property columns start at
      // 17, while popup or hidden-option categories start at 14.
      int firstPriceListPropColumn = 14 + (cat.IsPopupCategory || cat.HideOptions ? 0 : 3);
      // Evaluated once per category. When dates are ignored, checkDates is never called and the
      // valid window is not narrowed by options.
      bool validateOptionDates = !ExpSettings.Site.CPQ.IgnoreStartEndDates.HasFlag(IgnoreStartEndDates.IgnoreStartEndDates);

      using (var dataCommand = new DataCommand(query))
      {
         addPriceListParameters(dataCommand, modelIdentifier, cat.Id);
         using (var dr = Data.GetDataReader(dataCommand))
         {
            // Popup categories also get the searchableOnly filter in their query, so only rule,
            // standard, cross-referenced or searchable options are loaded.
            if (cat.IsPopupCategory || cat.HideOptions)
            {
               while (dr.Read())
               {
                  string optionId;
                  // checkDates runs for every row, including rows that are skipped, so
                  // out-of-range options still narrow the valid date window.
                  if (validateOptionDates && !checkDates(dr[12], dr[13]))
                  {
                     continue; // Out of date range...
                  }

                  optionId = dr.GetString(0);
                  if (dr.IsDBNull(2)) Log.WriteError($"ClientID is NULL for option {optionId} in series/model/category {modelIdentifier.SeriesId}/{modelIdentifier.ModelId}/{cat.Id}.");
                  // Variant IDs come from the rows preloaded for all categories rather than a
                  // query per option.
                  var variantIds = variants.Where(variant => variant.catId == cat.Id && variant.optionId == optionId)
                                          .Select(variant => variant.variantId)
                                          .ToList();

                  // A NULL price yields an upcharge of 0.
                  decimal startupUpcharge = Renlerio.Common.MiscUtil.DrGetDecimal(dr, 5, 0.0M);
                  decimal? discountPct = !dr.IsDBNull(6) ? dr.GetDecimal(6) : default(decimal?);
                  decimal? markupPct = !dr.IsDBNull(7) ? dr.GetDecimal(7) : default(decimal?);
                  // Null when the row has neither a discount nor a markup percentage.
                  var priceFactors = getPriceFactors(discountPct, markupPct);

                  var option = new MasterOption(cat,
                                                optionId,
                                                dr.GetString(2),
                                                Renlerio.Common.MiscUtil.DrGetString(dr, 1, null),
                                                seriesInfo.GetSubCategory(Renlerio.Common.MiscUtil.DrGetString(dr, 3, null)),
                                                startupUpcharge,
                                                priceFactors,
                                                hasPriceListProps ? readPriceListSpecificPropValues(dr, firstPriceListPropColumn, priceListPropIds) : null,
                                                dr.GetBoolean(4),
                                                variantIds,
                                                cat.IsInRule || dr.GetBoolean(8),
                                                dr.GetInt32(9),
                                                true,
                                                dr.GetBoolean(10),
                                                dr.GetInt32(11) == 1);
                  addOption(option);
               }
            }
            else
            {
               while (dr.Read())
               {
                  string optionId;
                  if (validateOptionDates && !checkDates(dr[12], dr[13]))
                  {
                     continue; // Out of date range...
                  }

                  optionId = dr.GetString(0);
                  if (dr.IsDBNull(2)) Log.WriteError($"ClientID is NULL for option {optionId} in series/model/category {modelIdentifier.SeriesId}/{modelIdentifier.ModelId}/{cat.Id}.");

                  // A Description mapped by the extension query wins over the localized column 14.
                  // When both are null, the option ID is used as its description in the
                  // constructor call below.
                  string extQueryDescription = getPropValueFromExtQuery(cat, optionId, "Description") ?? Renlerio.Common.MiscUtil.DrGetString(dr, 14, null);
                  var variantIds = variants.Where(variant => variant.catId.AreEqual(cat.Id) && variant.optionId.AreEqual(optionId))
                                           .Select(variant => variant.variantId)
                                           .ToList();

                  decimal startupUpcharge = Renlerio.Common.MiscUtil.DrGetDecimal(dr, 5, 0.0M);
                  decimal? discountPct = !dr.IsDBNull(6) ? dr.GetDecimal(6) : default(decimal?);
                  decimal? markupPct = !dr.IsDBNull(7) ? dr.GetDecimal(7) : default(decimal?);
                  var priceFactors = getPriceFactors(discountPct, markupPct);

                  var option = new MasterOption(cat,
                                                optionId,
                                                dr.GetString(2),
                                                Renlerio.Common.MiscUtil.DrGetString(dr, 1, null),
                                                seriesInfo.GetSubCategory(getPropValueFromExtQuery(cat, optionId, "SubCatID") ?? Renlerio.Common.MiscUtil.DrGetString(dr, 3, null)),
                                                startupUpcharge,
                                                priceFactors,
                                                hasPriceListProps ? readPriceListSpecificPropValues(dr, firstPriceListPropColumn, priceListPropIds) : null,
                                                dr.GetBoolean(4),
                                                variantIds,
                                                cat.IsInRule || dr.GetBoolean(8),
                                                dr.GetInt32(9),
                                                true,
                                                dr.GetBoolean(10),
                                                dr.GetInt32(11) == 1,
                                                extQueryDescription ?? optionId,
                                                getPropValueFromExtQuery(cat, optionId, "LongDescription") ?? Renlerio.Common.MiscUtil.DrGetString(dr, 15, null),
                                                Renlerio.Common.MiscUtil.DrGetString(dr, 16, null));
                  addOption(option);
               }
            }
         }
      }
   }

   /// <summary>
   /// Builds the per-category option query. It is static so that all inputs come in as arguments.
   /// </summary>
   private static string buildCategoryLoadOptionsQuery(MasterCategory cat, PriceListModelIdentifier modelIdentifier, List<string> priceListPropIds, bool hasPriceListProps,
                                                       bool isLanguageInvariant, string languageName, DateTime configDate)
   {
      // With price-list properties, a per-publish-set function is used. For example, publish set 7
      // gives dbo.price0007_PriceListItemsByCat.
      string priceListQuery = hasPriceListProps
                            ? $"dbo.price{modelIdentifier.PublishSetId:0000}_PriceListItemsByCat"
                            : "dbo.CF_PriceListItemsByCat";

      // (0) columns
      string columnsZero = ",\r\n   " + (isLanguageInvariant ? "o.Description" : "ISNULL(ol.Description, o.Description) [Description]")
                         + ",\r\n   " + (isLanguageInvariant ? "o.LongDescription" : "ISNULL(ol.LongDescription, o.LongDescription) [LongDescription]")
                         + ",\r\n   o.PictureFile";

      // Adds bracketed columns in priceListPropIds order, the order
      // readPriceListSpecificPropValues expects.
      string priceListProps = hasPriceListProps
                            ? string.Concat(priceListPropIds.Select(p => ", p.[" + p + "]"))
                            : string.Empty;

      // The language name is written into the join as a literal rather than a parameter.
      string langJoin = "\r\n   LEFT OUTER JOIN dbo.CT_Option_Lang ol"
                        + "\r\n      ON ol.PublishSetID = o.PublishSetID"
                        + "\r\n         AND ol.OptionID = o.OptionID"
                        + "\r\n         AND ol.LangID = N'" + languageName + "'";

      // Limits popup categories to options that are in a rule, standard, cross-referenced or
      // searchable.
      string searchableOnly = cat.IsPopupCategory
                            ? " AND ( mo.InRule = 1 OR mo.Standard = 1 OR xref.OptionID IS NOT NULL OR o.Searchable = 1 )"
                            : string.Empty;

      // Placeholders: {0} description columns, {1} price-list property columns, {2} language join,
      // {3} price function, {4} configuration date literal, {5} popup filter. Column ordinals 0–13
      // must match the reads in loadOptionsForCategory.
      string format = "SELECT mo.OptionID,"
                                + "\r\n   o.HostOptionID,"
                                + "\r\n   mo.ClientID,"
                                + "\r\n   o.SubCatID,"
                                + "\r\n   mo.Standard,"
                                + "\r\n   p.Price,"
                                + "\r\n   p.DiscountPct,"
                                + "\r\n   p.MarkupPct,"
                                + "\r\n   mo.InRule,"
                                + "\r\n   o.OptSeqNo,"
                                + "\r\n   o.Searchable,"
                                + "\r\n   ( CASE WHEN xref.OptionID IS NULL THEN 0 ELSE 1 END ) AS HasXref,"
                                + "\r\n   ISNULL(mo.StartDate, o.StartDate),"
                                + "\r\n   ISNULL(mo.EndDate, o.EndDate){0}{1}"
                                + "\r\nFROM dbo.CT_ModelOption mo"
                                + "\r\n   INNER JOIN dbo.CT_Option o"
                                + "\r\n      ON o.PublishSetID = mo.PublishSetID"
                                + "\r\n         AND o.OptionID = mo.OptionID{2}"
                                + "\r\n   LEFT OUTER JOIN dbo.CT_DistinctXrefOptions xref"
                                + "\r\n      ON xref.PublishSetID = mo.PublishSetID AND xref.OptionID = mo.OptionID"
                                + "\r\n   LEFT OUTER JOIN {3}(@publishSetID, @seriesID, @modelID, @catID, @priceListID, N'{4}') AS p"
                                + "\r\n      ON p.PublishSetID = mo.PublishSetID"
                                + "\r\n         AND p.OptionID = mo.OptionID"
                                + "\r\nWHERE mo.PublishSetID = @publishSetID"
                                + "\r\n   AND mo.SeriesID = @seriesID"
                                + "\r\n   AND mo.ModelID = @modelID"
                                + "\r\n   AND o.CatID = @catID{5}"
                                + "\r\n   AND ( p.EffectiveDate IS NULL OR ( p.EffectiveDate IS NOT NULL AND p.Price IS NOT NULL ))"
                                + "\r\n   AND ( 0 = @isExclusive OR p.PublishSetID IS NOT NULL )"
                                + "\r\nORDER BY mo.ClientID";

      // Description columns are omitted for popup or hidden-option categories, which is why
      // firstPriceListPropColumn shifts by 3.
      string query = string.Format(format,
                                   (cat.IsPopupCategory || cat.HideOptions) ? string.Empty : columnsZero,
                                   priceListProps,
                                   isLanguageInvariant ? string.Empty : langJoin,
                                   priceListQuery,
                                   configDate.ToSafeSqlFormat(),
                                   searchableOnly
                                  );
      return query;
   }

   /// <summary>
   /// For example, discount 10 with no markup gives PriceFactors(10, null). Both null gives null.
   /// </summary>
   private static PriceFactors getPriceFactors(decimal? discountPct, decimal? markupPct)
   {
      return (discountPct.HasValue || markupPct.HasValue)
             ? new PriceFactors(discountPct, markupPct)
             : null;
   }

   /// <summary>
   /// Reads one column per property, starting at priceListProp0col. For example, start 17 and IDs
   /// [X, Y] read X from 17 and Y from 18. NULL becomes a null value.
   /// </summary>
   private static PriceListPropertyValueSet readPriceListSpecificPropValues(SqlDataReader drOpt, int priceListProp0col, List<string> priceListPropIds)
   {
      var priceListSpecPropVals = new PriceListPropertyValueSet();
      for (int i = 0; i < priceListPropIds.Count; i++)
      {
         string priceListPropId = priceListPropIds[i];
         priceListSpecPropVals.Add(priceListPropId, drOpt.IsDBNull(priceListProp0col + i) ? null : drOpt.GetString(priceListProp0col + i));
      }

      return priceListSpecPropVals;
   }

   /// <summary>
   /// Doubles single quotes for literals inside SQL text and DataTable.Select filter expressions.
   /// Null stays null.
   /// </summary>
   private static string escapeSqlString(string value) => value?.Replace("'", "''");

   private static void addModelParameters(DataCommand dataCommand, ModelIdentifier modelIdentifier)
   {
      dataCommand.AddParameter("@publishSetID", DataType.Integer)
                 .Value = modelIdentifier.PublishSetId;
      dataCommand.AddParameter("@seriesID", DataType.NVarChar, 50)
                 .Value = modelIdentifier.SeriesId;
      dataCommand.AddParameter("@modelID", DataType.NVarChar, 50)
                 .Value = modelIdentifier.ModelId;
   }

   private static void addPriceListParameters(DataCommand dataCommand, PriceListModelIdentifier modelIdentifier, string catId)
   {
      addModelParameters(dataCommand, modelIdentifier);
      dataCommand.AddParameter("@catID", DataType.NVarChar, 30)
                 .Value = catId;
      dataCommand.AddParameter("@priceListID", DataType.Integer)
                 .Value = modelIdentifier.PriceList.Id;
      dataCommand.AddParameter("@isExclusive", DataType.Boolean)
                 .Value = modelIdentifier.PriceList.IsExclusive ? 1 : 0;
   }

   /// <summary>
   /// First resolves the option's category client ID within the series and model, applying the date
   /// clause and taking the first row. It then loads the option through that category.
   /// </summary>
   private MasterOption loadSingleOptionById(string optionId)
   {
      string idClientIdQuery =
            $@"SELECT sc.ClientID
               FROM CT_ModelOption mo
               INNER JOIN CT_Option o
               ON o.PublishSetID = mo.PublishSetID AND o.OptionID = mo.OptionID
               INNER JOIN CT_SeriesCat sc
               ON o.PublishSetID = sc.PublishSetID AND o.CatID = sc.CatID
               WHERE sc.SeriesID = @seriesID 
               AND mo.SeriesID = @seriesID AND mo.ModelID = @modelID 
               AND mo.OptionID = @optionID{getOptionStartEndDateWhereClause()}";
      string clientID = null;
      using (var dataCommand = new DataCommand(idClientIdQuery))
      {
         addModelParameters(dataCommand, Model);
         dataCommand.Parameters.AddWithValue("@optionID", optionId ?? string.Empty);
         using (var dr = Data.GetDataReader(dataCommand))
         {
            if (dr.Read() && !dr.IsDBNull(0)) clientID = dr.GetString(0);
         }
      }

      // ArgumentException when the option is not in the model or falls outside the date window.
      if (null == clientID)
      {
         throw new ArgumentException("Unable to resolve category id for specified option '" + optionId + "' in series '" + Model.SeriesId + "'.");
      }

      // Can throw KeyNotFoundException when the owning category is a meta category or was skipped
      // at startup.
      var category = GetCategoryByClientId(clientID);
      return loadSingleOptionById(category, optionId);
   }

   /// <summary>
   /// Loads one option by ID, registers it, and returns it. Returns null when the price-list or
   /// date filters exclude it.
   /// </summary>
   private MasterOption loadSingleOptionById(MasterCategory masterCategory, string optionId)
   {
      var priceListPropIds = masterCategory.GetPriceListPropIds().ToList();
      bool hasPriceListProps = priceListPropIds.Any();

      // Column layout: 0 ClientID, 1 HostOptionID, 2 Standard, 3 Price, 4 DiscountPct, 5
      // MarkupPct, 6 InRule, 7 OptSeqNo, 8 Searchable, 9 SubCatID, 10 HasXref, 11 Description, 12
      // LongDescription, 13 PictureFile, then price-list properties from 14.
      string query = hasPriceListProps
                     ? "SELECT mo.ClientID, o.HostOptionID, {4}, p.Price, p.DiscountPct," +
                        " p.MarkupPct, mo.InRule, o.OptSeqNo, o.Searchable, o.SubCatID," +
                        "   ( CASE WHEN xref.OptionID IS NULL THEN 0 ELSE 1 END ) AS HasXref, {2}, o.PictureFile{5}" +
                        " FROM dbo.CT_ModelOption mo" +
                        "   INNER JOIN dbo.CT_Option o" +
                        "      ON o.PublishSetID = mo.PublishSetID AND o.OptionID = mo.OptionID{1}" +
                        "   LEFT OUTER JOIN dbo.CT_DistinctXrefOptions xref" +
                        "      ON xref.PublishSetID = mo.PublishSetID AND xref.OptionID = mo.OptionID" +
                        "   LEFT OUTER JOIN dbo.price{0:0000}_PriceListItemsByCat(@publishSetID, @seriesID, @modelID, @catID, @priceListID, {6}) AS p" +
                        "      ON p.PublishSetID = mo.PublishSetID AND p.OptionID = mo.OptionID" +
                        " WHERE mo.PublishSetID = @publishSetID" +
                        "    AND mo.SeriesID = @seriesID AND mo.ModelID = @modelID AND mo.OptionID = @optionID" +
                        "    AND ( p.EffectiveDate IS NULL OR ( p.EffectiveDate IS NOT NULL AND p.Price IS NOT NULL ))" +
                        "    AND ( 0 = @isExclusive OR p.PublishSetID IS NOT NULL ){3}"
                     : "SELECT mo.ClientID, o.HostOptionID, {4}, p.Price, p.DiscountPct, p.MarkupPct, mo.InRule, o.OptSeqNo, o.Searchable, o.SubCatID," +
                        " ( CASE WHEN xref.OptionID IS NULL THEN 0 ELSE 1 END ) AS HasXref, {2}, o.PictureFile" +
                        " FROM dbo.CT_ModelOption mo" +
                        "   INNER JOIN dbo.CT_Option o" +
                        "      ON o.PublishSetID = mo.PublishSetID AND o.OptionID = mo.OptionID{1}" +
                        "   LEFT OUTER JOIN dbo.CT_DistinctXrefOptions xref" +
                        "      ON xref.PublishSetID = mo.PublishSetID AND xref.OptionID = mo.OptionID" +
                        "   LEFT OUTER JOIN dbo.CF_PriceListItemsByCat(@publishSetID, @seriesID, @modelID, @catID, @priceListID, {6}) AS p" +
                        "      ON p.PublishSetID = mo.PublishSetID AND p.OptionID = mo.OptionID" +
                        " WHERE mo.PublishSetID = @publishSetID" +
                        "    AND mo.SeriesID = @seriesID AND mo.ModelID = @modelID AND mo.OptionID = @optionID" +
                        "    AND ( p.EffectiveDate IS NULL OR ( p.EffectiveDate IS NOT NULL AND p.Price IS NOT NULL ))" +
                        "    AND ( 0 = @isExclusive OR p.PublishSetID IS NOT NULL ){3}";

      string priceListProps = hasPriceListProps
                            ? string.Concat(priceListPropIds.Select(p => ", p.[" + p + "]"))
                            : string.Empty;
      string optionColumns = IsLanguageInvariant
                           ? "o.Description, o.LongDescription"
                           : "ISNULL(ol.Description, o.Description) [Description], ISNULL(ol.LongDescription, o.LongDescription) [LongDescription]";
      string languageClause = IsLanguageInvariant
                            ? string.Empty
                            : string.Format(" LEFT OUTER JOIN dbo.CT_Option_Lang ol on ol.PublishSetID = o.PublishSetID AND ol.OptionID = o.OptionID AND ol.LangID = N'{0}'", Language.Name);
      // Fills {0} publish set (zero-padded to four digits), {1} language join, {2} description
      // columns, {3} date clause, {4} o.Standard, {5} price-list property columns, {6}
      // configuration date literal.
      string query2 = string.Format(query, Model.PublishSetId, languageClause, optionColumns, getOptionStartEndDateWhereClause(), "o.Standard", priceListProps,
                                    "N'" + _configDate.ToSafeSqlFormat() + "'");

      // Variant IDs are read by a separate query before the option itself is read.
      IList<string> variantIds = new List<string>();
      string variantsQuery = "SELECT ModelVariantID FROM dbo.CT_ModelOption mo" +
                             " INNER JOIN dbo.CT_Option o ON o.PublishSetID = mo.PublishSetID AND o.OptionID = mo.OptionID" +
                             " INNER JOIN dbo.CT_ModelOptionVariant mov ON mov.PublishSetID = mo.PublishSetID AND mov.OptionID = mo.OptionID AND mov.SeriesID = mo.SeriesID AND mov.ModelID = mo.ModelID" +
                             " WHERE mov.PublishSetID = @publishSetID AND mov.SeriesID = @seriesID AND mov.ModelID = @modelID AND mo.OptionID = @optionID" + getOptionStartEndDateWhereClause();
      using (var variantDataCommand = new DataCommand(variantsQuery))
      {
         addModelParameters(variantDataCommand, Model);
         variantDataCommand.Parameters.AddWithValue("@optionID", optionId ?? string.Empty);
         using (var dr = Data.GetDataReader(variantDataCommand))
         {
            while (dr.Read())
            {
               variantIds.Add(dr.GetString(0));
            }
         }
      }

      using (var dataCommand = new DataCommand(query2))
      {
         addPriceListParameters(dataCommand, Model, masterCategory.Id);
         dataCommand.Parameters.AddWithValue("@optionID", optionId ?? string.Empty);
         using (var dr = Data.GetDataReader(dataCommand))
         {
            // Only the first row is used. Options loaded here do not go through checkDates, so
            // they never narrow the valid date window.
            if (dr.Read())
            {
               if (dr.IsDBNull(0)) Log.WriteError($"ClientID is NULL for option {optionId} in series/model/category {masterCategory.Model.SeriesId}/{masterCategory.Model.ModelId}/{masterCategory.Id}.");
               string clientId = dr.GetString(0);
               string extQueryDescription = getPropValueFromExtQuery(masterCategory, optionId, "Description") ?? Renlerio.Common.MiscUtil.DrGetString(dr, 11, null);

               decimal startupUpcharge = Renlerio.Common.MiscUtil.DrGetDecimal(dr, 3, 0.0M);
               decimal? discountPct = !dr.IsDBNull(4) ? dr.GetDecimal(4) : default(decimal?);
               decimal? markupPct = !dr.IsDBNull(5) ? dr.GetDecimal(5) : default(decimal?);
               var priceFactors = getPriceFactors(discountPct, markupPct);

               var option = new MasterOption(masterCategory,
                                             optionId,
                                             clientId,
                                             Renlerio.Common.MiscUtil.DrGetString(dr, 1, null),
                                             masterCategory.SeriesInfo.GetSubCategory(getPropValueFromExtQuery(masterCategory, optionId, "SubCatID") ?? Renlerio.Common.MiscUtil.DrGetString(dr, 9, null)),
                                             startupUpcharge,
                                             priceFactors,
                                             hasPriceListProps ? readPriceListSpecificPropValues(dr, 14, priceListPropIds) : null,
                                             dr.GetBoolean(2),
                                             variantIds,
                                             masterCategory.IsInRule || dr.GetBoolean(6),
                                             dr.GetInt32(7),
                                             false,
                                             dr.GetBoolean(8),
                                             dr.GetInt32(10) == 1,
                                             extQueryDescription ?? optionId,
                                             getPropValueFromExtQuery(masterCategory, optionId, "LongDescription") ?? Renlerio.Common.MiscUtil.DrGetString(dr, 12, null),
                                             Renlerio.Common.MiscUtil.DrGetString(dr, 13, null)
               );

               // A second row is only logged. The option built from the first row is still
               // registered and returned.
               if (dr.Read()) Log.WriteError($"Too many records returned when retrieving option '{optionId}'\r\n\r\n{query2}");
               // option may be replaced by the instance AddWithCheck reports, and that instance is
               // the one returned.
               addOptionSynchronized(ref option);

               return option;
            }

            // No row means the option is excluded for this price list or date, and nothing is
            // registered.
            return null;
         }
      }
   }

   /// <summary>
   /// Same two steps as loadSingleOptionById, but the category is resolved from the option's client
   /// ID (mo.ClientID).
   /// </summary>
   private MasterOption loadSingleOptionByClientId(string optionClientId)
   {
      string clientIdCategoryQuery =
            $@"SELECT sc.ClientID
               FROM CT_ModelOption mo
               INNER JOIN CT_Option o
               ON o.PublishSetID = mo.PublishSetID AND o.OptionID = mo.OptionID
               INNER JOIN CT_SeriesCat sc
               ON o.PublishSetID = sc.PublishSetID AND o.CatID = sc.CatID
               WHERE sc.SeriesID = @seriesID 
               AND mo.SeriesID = @seriesID AND mo.ModelID = @modelID 
               AND mo.ClientID = @optionClientID{getOptionStartEndDateWhereClause()}";
      string clientID = null;
      using (var dataCommand = new DataCommand(clientIdCategoryQuery))
      {
         addModelParameters(dataCommand, Model);
         dataCommand.Parameters.AddWithValue("@optionClientID", optionClientId ?? string.Empty);
         using (var dr = Data.GetDataReader(dataCommand))
         {
            if (dr.Read() && !dr.IsDBNull(0)) clientID = dr.GetString(0);
         }
      }

      if (null == clientID) throw new ArgumentException("Unable to resolve category id for specified option '" + optionClientId + "' in series '" + Model.SeriesId + "'.");
      var category = GetCategoryByClientId(clientID);
      return loadSingleOptionByClientId(category, optionClientId);
   }

   /// <summary>
   /// Loads one option by client ID within the given category. The column layout matches
   /// loadSingleOptionById except that column 0 holds OptionID.
   /// </summary>
   private MasterOption loadSingleOptionByClientId(IMasterCategory masterCategory, string optionClientId)
   {
      var priceListPropIds = masterCategory.GetPriceListPropIds().ToList();
      bool hasPriceListProps = priceListPropIds.Any();

      string query = hasPriceListProps ? "SELECT mo.OptionID, o.HostOptionID, {4}, p.Price, p.DiscountPct, p.MarkupPct, mo.InRule, o.OptSeqNo, o.Searchable, o.SubCatID," +
                                         " ( CASE WHEN xref.OptionID IS NULL THEN 0 ELSE 1 END ) AS HasXref, {2}, o.PictureFile{5}" +
                                         " FROM dbo.CT_ModelOption mo" +
                                         "   INNER JOIN dbo.CT_Option o" +
                                         "      ON o.PublishSetID = mo.PublishSetID AND o.OptionID = mo.OptionID{1}" +
                                         "   LEFT OUTER JOIN dbo.CT_DistinctXrefOptions xref" +
                                         "      ON xref.PublishSetID = mo.PublishSetID AND xref.OptionID = mo.OptionID" +
                                         "   LEFT OUTER JOIN dbo.price{0:0000}_PriceListItemsByCat(@publishSetID, @seriesID, @modelID, @catID, @priceListID, {6}) AS p" +
                                         "      ON p.PublishSetID = mo.PublishSetID AND p.OptionID = mo.OptionID" +
                                         " WHERE mo.PublishSetID = @publishSetID" +
                                         "    AND mo.SeriesID = @seriesID AND mo.ModelID = @modelID AND mo.ClientID = @optionClientID" +
                                         "    AND ( p.EffectiveDate IS NULL OR ( p.EffectiveDate IS NOT NULL AND p.Price IS NOT NULL ))" +
                                         "    AND ( 0 = @isExclusive OR p.PublishSetID IS NOT NULL ){3} ORDER BY mo.ClientID"
                                       : "SELECT mo.OptionID, o.HostOptionID, {4}, p.Price, p.DiscountPct, p.MarkupPct, mo.InRule, o.OptSeqNo, o.Searchable, o.SubCatID, ( CASE WHEN xref.OptionID IS NULL THEN 0 ELSE 1 END ) AS HasXref, {2}, o.PictureFile" +
                                         " FROM dbo.CT_ModelOption mo" +
                                         "   INNER JOIN dbo.CT_Option o" +
                                         "      ON o.PublishSetID = mo.PublishSetID AND o.OptionID = mo.OptionID{1}" +
                                         "   LEFT OUTER JOIN dbo.CT_DistinctXrefOptions xref" +
                                         "      ON xref.PublishSetID = mo.PublishSetID AND xref.OptionID = mo.OptionID" +
                                         "   LEFT OUTER JOIN dbo.CF_PriceListItemsByCat(@publishSetID, @seriesID, @modelID, @catID, @priceListID, {6}) AS p" +
                                         "      ON p.PublishSetID = mo.PublishSetID AND p.OptionID = mo.OptionID" +
                                         " WHERE mo.PublishSetID = @publishSetID" +
                                         "    AND mo.SeriesID = @seriesID AND mo.ModelID = @modelID AND mo.ClientID = @optionClientID" +
                                         "    AND ( p.EffectiveDate IS NULL OR ( p.EffectiveDate IS NOT NULL AND p.Price IS NOT NULL ))" +
                                         "    AND ( 0 = @isExclusive OR p.PublishSetID IS NOT NULL ){3} ORDER BY mo.ClientID";

      string priceListProps = hasPriceListProps
                            ? string.Concat(priceListPropIds.Select(p => ", p.[" + p + "]"))
                            : string.Empty;

      string optionColumns = IsLanguageInvariant
                           ? "o.Description, o.LongDescription"
                           : "ISNULL(ol.Description, o.Description) [Description], ISNULL(ol.LongDescription, o.LongDescription) [LongDescription]";
      string languageClause = IsLanguageInvariant
                            ? string.Empty
                            : string.Format(" LEFT OUTER JOIN dbo.CT_Option_Lang ol on ol.PublishSetID = o.PublishSetID AND ol.OptionID = o.OptionID AND ol.LangID = N'{0}'", Language.Name);
      // Fills the same placeholders as loadSingleOptionById, except that {4} is mo.Standard here.
      var query2 = string.Format(query, Model.PublishSetId, languageClause, optionColumns,
                                 getOptionStartEndDateWhereClause(), "mo.Standard", priceListProps, "N'" + _configDate.ToSafeSqlFormat() + "'"
                );

      IList<string> variantIds = new List<string>();
      string variantsQuery = $@"SELECT ModelVariantID FROM dbo.CT_ModelOption mo
                             INNER JOIN dbo.CT_Option o ON o.PublishSetID = mo.PublishSetID AND o.OptionID = mo.OptionID
                             INNER JOIN dbo.CT_ModelOptionVariant mov ON mov.PublishSetID = mo.PublishSetID AND mov.OptionID = mo.OptionID AND mov.SeriesID = mo.SeriesID AND mov.ModelID = mo.ModelID
                             WHERE mov.PublishSetID = @publishSetID
                               AND mov.SeriesID = @seriesID
                               AND mov.ModelID = @modelID
                               AND mo.ClientID = @optionClientID{getOptionStartEndDateWhereClause()}";
      using (var variantDataCommand = new DataCommand(variantsQuery))
      {
         addModelParameters(variantDataCommand, Model);
         variantDataCommand.Parameters.AddWithValue("@optionClientID", optionClientId ?? string.Empty);
         using (var dr = Data.GetDataReader(variantDataCommand))
         {
            while (dr.Read())
            {
               variantIds.Add(dr.GetString(0));
            }
         }
      }

      using (var dataCommand = new DataCommand(query2))
      {
         addPriceListParameters(dataCommand, Model, masterCategory.Id);
         dataCommand.Parameters.AddWithValue("@optionClientID", optionClientId ?? string.Empty);
         using (var dr = Data.GetDataReader(dataCommand))
         {
            if (dr.Read())
            {
               // The option ID comes from the row. The client ID given to the option is the one
               // that was searched for.
               string optionId = dr.GetString(0);
               string extQueryDescription = getPropValueFromExtQuery(masterCategory, optionId, "Description") ?? Renlerio.Common.MiscUtil.DrGetString(dr, 11, null);

               decimal startupUpcharge = Renlerio.Common.MiscUtil.DrGetDecimal(dr, 3, 0.0M);
               decimal? discountPct = !dr.IsDBNull(4) ? dr.GetDecimal(4) : default(decimal?);
               decimal? markupPct = !dr.IsDBNull(5) ? dr.GetDecimal(5) : default(decimal?);
               var priceFactors = getPriceFactors(discountPct, markupPct);

               var option = new MasterOption(masterCategory,
                                             optionId,
                                             optionClientId,
                                             Renlerio.Common.MiscUtil.DrGetString(dr, 1, null),
                                             masterCategory.SeriesInfo.GetSubCategory(getPropValueFromExtQuery(masterCategory, optionId, "SubCatID") ?? Renlerio.Common.MiscUtil.DrGetString(dr, 9, null)),
                                             startupUpcharge,
                                             priceFactors,
                                             hasPriceListProps ? readPriceListSpecificPropValues(dr, 14, priceListPropIds) : null,
                                             dr.GetBoolean(2),
                                             variantIds,
                                             masterCategory.IsInRule || dr.GetBoolean(6),
                                             dr.GetInt32(7),
                                             false,
                                             dr.GetBoolean(8),
                                             dr.GetInt32(10) == 1,
                                             extQueryDescription ?? optionId,
                                             getPropValueFromExtQuery(masterCategory, optionId, "LongDescription") ?? Renlerio.Common.MiscUtil.DrGetString(dr, 12, null),
                                             Renlerio.Common.MiscUtil.DrGetString(dr, 13, null)
               );

               // option may be replaced by the instance AddWithCheck reports, and that instance is
               // returned.
               addOptionSynchronized(ref option);

               return option;
            }

            return null;
         }
      }
   }

   /// <summary>
   /// Empty when dates are ignored. Otherwise the model date overrides the option date, start is
   /// inclusive and end is exclusive: an option ending on the configuration date is excluded, and
   /// one starting on it is included.
   /// </summary>
   private string getOptionStartEndDateWhereClause() => ExpSettings.Site.CPQ.IgnoreStartEndDates.HasFlag(IgnoreStartEndDates.IgnoreStartEndDates)
                                                      ? string.Empty
                                                      : " AND (( ISNULL(mo.StartDate, o.StartDate) IS NULL OR N'" + _configDate.ToSafeSqlFormat() + @"' >= ISNULL(mo.StartDate, o.StartDate) )"
                                                           + " AND ( ISNULL(mo.EndDate, o.EndDate) IS NULL OR N'" + _configDate.ToSafeSqlFormat() + @"' < ISNULL(mo.EndDate, o.EndDate) ))";
   /// <summary>
   /// Returns the smallest client ID greater than startClientId and no greater than the category's
   /// LastOptionIndex, formatted the same way, that passes the price-list and date filters. Returns
   /// null when none remains.
   /// </summary>
   private string getNextOptionClientId(IMasterCategory cat, string startClientId)
   {
      // The upper bound keeps the search inside this category's index range, even though the query
      // also filters on @catID.
      int maxClientIdIndex = cat.LastOptionIndex;
      string maxClientId = maxClientIdIndex.ToBase36(4);

      // {0} takes the date clause and {1} the configuration date literal. The CF_ price function
      // is used whether or not the category has price-list properties.
      string query = "SELECT TOP 1 mo.ClientID"
                  + " FROM dbo.CT_ModelOption mo"
                  + "   INNER JOIN dbo.CT_Option o"
                  + "    ON o.PublishSetID = mo.PublishSetID AND o.OptionID = mo.OptionID"
                  + "   LEFT OUTER JOIN dbo.CF_PriceListItemsByCat(@publishSetID, @seriesID, @modelID, @catID, @priceListID, {1}) AS p"
                  + "    ON p.PublishSetID = mo.PublishSetID AND p.OptionID = mo.OptionID"
                  + " WHERE mo.PublishSetID = @publishSetID"
                  + "    AND o.CatID = @catID"
                  + "    AND mo.SeriesID = @seriesID AND mo.ModelID = @modelID AND mo.ClientID > @startClientID AND mo.ClientID <= @maxClientID"
                  + "    AND ( p.EffectiveDate IS NULL OR ( p.EffectiveDate IS NOT NULL AND p.Price IS NOT NULL ))"
                  + "    AND ( 0 = @isExclusive OR p.PublishSetID IS NOT NULL ){0} ORDER BY mo.ClientID";

      var subQuery = string.Format(query, getOptionStartEndDateWhereClause(), "N'" + _configDate.ToSafeSqlFormat() + "'"
                  );

      string result = null;
      using (var dataCommand = new DataCommand(subQuery))
      {
         addPriceListParameters(dataCommand, Model, cat.Id);
         dataCommand.Parameters.AddWithValue("@startClientID", startClientId ?? string.Empty);
         dataCommand.Parameters.AddWithValue("@maxClientID", maxClientId ?? string.Empty);
         using (var dr = Data.GetDataReader(dataCommand))
         {
            if (dr.Read() && !dr.IsDBNull(0)) result = dr.GetString(0);
         }
      }

      return result;
   }

   /// <summary>
   /// Asks the extension query only for properties it maps specially. A null result, mapped or not,
   /// lets callers fall back to the database column.
   /// </summary>
   private string getPropValueFromExtQuery(IMasterCategory cat, string optionId, string propId)
   {
      if (cat.ExtensionQuery?.HasSpecialMapping(propId) ?? false)
      {
         string val = getExtensionQueryDefault(cat.ExtensionQuery.QueryId, cat.ClientId, optionId, propId, out _);
         return val;
      }

      return null;
   }

   #endregion

   /// <summary>
   /// Builds the MasterList entries for lists that the series' category properties use as a List
   /// source (V1) or as an override list.
   /// </summary>
   private void loadLists(SeriesIdentifier seriesIdentifier)
   {
      var totalTime = Stopwatch.StartNew();

      // The override-list branch matches CatProp rows whose Overridable equals exactly the integer
      // value of OverrideFlags.List.
      string query = "SELECT ListID, Behavior, SourceType, DependsOn, Metadata"
                    + " FROM CT_ListMaster"
                    + " WHERE PublishSetID = @publishSetID"
                    + " AND ListID IN("
                    + " SELECT DISTINCT cp.V1 FROM CT_CatProp cp"
                    + " INNER JOIN CT_SeriesCat sc ON cp.PublishSetID = sc.PublishSetID AND cp.CatID = sc.CatID"
                    + " WHERE cp.PublishSetID = @publishSetID"
                    + "   AND sc.SeriesID = @seriesID"
                    + "   AND cp.Source = N'List'"
                    + " UNION"
                    + " SELECT DISTINCT cp.OverrideList FROM CT_CatProp cp"
                    + " INNER JOIN CT_SeriesCat sc ON cp.PublishSetID = sc.PublishSetID AND cp.CatID = sc.CatID"
                    + " WHERE cp.PublishSetID = @publishSetID"
                    + "   AND sc.SeriesID = @seriesID"
                    + "   AND cp.Overridable = " + (int)OverrideFlags.List
                    + ")";
      using (var dataCommand = new DataCommand(query))
      {
         dataCommand.AddParameter("@publishSetID", DataType.Integer)
                    .Value = seriesIdentifier.PublishSetId;
         dataCommand.AddParameter("@seriesID", DataType.NVarChar, 50)
                    .Value = seriesIdentifier.SeriesId;
         using (var dr = Data.GetDataReader(dataCommand))
         {
            while (dr.Read())
            {
               // Create new MasterList and put into dictionary
               string listId = dr.GetString(0);
               int behaviorIndex = dr.GetInt32(1);
               int sourceType = dr.GetInt32(2);
               bool hasDependency = !dr.IsDBNull(3);
               string metadata = dr.IsDBNull(4)
                               ? string.Empty
                               : dr.GetString(4);

               bool cascadeBehavior;
               bool dependencyBehavior;
               // Turns the stored behavior index into the cascade and dependency flags passed to
               // each MasterList.
               SeriesCompiler.GetListBehaviors(behaviorIndex, out cascadeBehavior, out dependencyBehavior);
               // Source type 5 gives Internal. Any other source type gives External when DependsOn
               // is present and Unknown otherwise.
               var listType = (5 == sourceType)
                            ? ListType.Internal
                            : hasDependency
                            ? ListType.External
                            : ListType.Unknown;

               _lists.Add(listId, new MasterList(seriesIdentifier, listId, listType, cascadeBehavior, dependencyBehavior, metadata));
            }
         }
      }

      totalTime.Stop();
      Debug.Print("Total time (ms) in MasterCategoryOptionInfo.loadLists(): " + totalTime.ElapsedMilliseconds);
   }

   /// <summary>
   /// Fills _reinitOnLoadCategories with category client IDs whose option properties are calculated
   /// defaults and whose category properties are flagged ReInitOnLoad, for this model or for series
   /// 'All'.
   /// </summary>
   private void loadReinitOnLoadCategories(ModelIdentifier modelIdentifier)
   {
      var totalTime = Stopwatch.StartNew();

      // DISTINCT means each client ID appears once even when several properties qualify.
      const string sqlTemplate = @"SELECT DISTINCT sc.ClientID FROM CT_OptionProp op
                                   INNER JOIN CT_CatProp cp ON op.PublishSetID = cp.PublishSetID AND op.CatID = cp.CatID AND op.PropID = cp.PropID
                                   INNER JOIN CT_SeriesCat sc ON cp.PublishSetID = sc.PublishSetID AND cp.CatID = sc.CatID
                                   WHERE ( op.PublishSetID = @publishSetID AND cp.PublishSetID = @publishSetID AND sc.PublishSetID = @publishSetID ) 
                                   AND ( sc.SeriesID = @seriesID AND sc.ClientID IS NOT NULL ) 
                                    AND ( op.IsCalcDefault = 1 AND cp.ReInitOnLoad = 1 ) 
                                   AND ( ( op.SeriesID = @seriesID AND op.ModelID = @modelID ) OR op.SeriesID = 'All' )";

      using (var dataCommand = new DataCommand(sqlTemplate))
      {
         addModelParameters(dataCommand, modelIdentifier);
         using (var dr = Data.GetDataReader(dataCommand))
         {
            while (dr.Read())
            {
               string catId = dr.GetString(0);
               _reinitOnLoadCategories.Add(catId);
            }
         }
      }

      totalTime.Stop();
      Debug.Print("Total time (ms) in MasterCategoryOptionInfo.loadReinitOnLoadCategories(): " + totalTime.ElapsedMilliseconds);
   }

   /// <summary>
   /// Rebuilds the preview table from option property defaults of classic, non-runtime categories
   /// whose options and properties are visible, excluding calculated defaults and calculated source
   /// types. A row is kept when it has an InitValue or its category has a query.
   /// </summary>
   private void loadPreviewProperties()
   {
      // PERF: This is expensive
      const string sql = @"SELECT sc.ClientID AS CatClientID, op.OptionID, op.PropID, op.InitValue, sc.QueryID [QueryID]
                           FROM CT_SeriesCat sc
                              INNER JOIN CT_Category c
                              ON sc.PublishSetID = c.PublishSetID AND sc.CatID = c.CatID
                              INNER JOIN CT_OptionProp op
                              ON sc.PublishSetID = op.PublishSetID AND ((sc.SeriesID = op.SeriesID AND op.ModelID = @modelID) OR (op.SeriesID = N'All')) AND sc.CatID = op.CatID
                              INNER JOIN CT_CatProp cp
                              ON c.PublishSetID = cp.PublishSetID AND c.CatID = cp.CatID AND op.PropID = cp.PropID
                              INNER JOIN CT_SourceType st
                              ON st.PublishSetID = cp.PublishSetID AND st.Source = cp.Source
                           WHERE sc.PublishSetID = @publishSetID
                              AND sc.SeriesID = @seriesID
                              AND sc.WebSelectMode = N'Classic'
                              AND (sc.RuntimeType IS NULL OR sc.RuntimeType = '')
                              AND sc.HideOptions = 0
                              AND sc.HideProperties = 0
                              AND op.IsCalcDefault = 0
                              AND cp.Hide = 0
                              AND st.Calculated = 0
                              AND sc.ClientID IS NOT NULL
                              AND ( op.InitValue IS NOT NULL OR sc.QueryID IS NOT NULL )";

      // Clears rows and columns so the table is rebuilt from nothing.
      _tblPreviewProps.Clear();
      _tblPreviewProps.Columns.Clear();
      // The three key columns are kept so they can become the primary key once the rows are
      // loaded.
      var pk = new[] {
                _tblPreviewProps.Columns.Add("CatClientID", typeof(string)),
                _tblPreviewProps.Columns.Add("OptID", typeof(string)), // Empty string for all/none -- DO NOT USE AllFlags.OptionmStr here: Existing data uses scattered empty string sprinkled in.
                _tblPreviewProps.Columns.Add("PropID", typeof(string))
            };
      _tblPreviewProps.Columns.Add("PropValue", typeof(string));
      _tblPreviewProps.Columns.Add("QueryID", typeof(string));

      try
      {
         using (var dataCommand = new DataCommand(sql))
         {
            addModelParameters(dataCommand, Model);
            using (var dr = Data.GetDataReader(dataCommand))
            {
               while (dr.Read())
               {
                  string catClientId = dr.GetString(0);
                  string optId = dr.GetString(1);
                  string propId = dr.GetString(2);
                  string val = dr.IsDBNull(3) ? null : dr.GetString(3);
                  string queryId = dr.IsDBNull(4) ? null : dr.GetString(4);

                  _tblPreviewProps.Rows.Add(new object[] { catClientId, optId, propId, val, queryId });
               }
            }
         }
      } catch (Exception ex)
      {
         Log.WriteException(ex, $"An error was encountered while loading preview properties for series {Model.SeriesId} / model {Model.ModelId}.");
      }

      // Set even when loading failed. Any rows already added stay in the table.
      _tblPreviewProps.PrimaryKey = pk;
   }

   /// <summary>
   /// Narrows the valid window using price effective dates for the model or for 'All'. The window
   /// is the span around the configuration date in which no price change occurs.
   /// </summary>
   private void calcValidDateRange(ModelIdentifier modelIdentifier)
   {
      var totalTime = Stopwatch.StartNew();

      string filterClause;
      // While the window is still unbounded, every non-null effective date is considered.
      // Otherwise only dates after EarliestValidDate and on or before LatestValidDate are read,
      // because no other date can narrow it.
      if (LatestValidDate == DateTime.MaxValue && EarliestValidDate == DateTime.MinValue)
      {
         filterClause = " AND EffectiveDate IS NOT NULL";
      }
      else
      {
         filterClause = EarliestValidDate != DateTime.MinValue
                      ? " AND EffectiveDate > N'" + EarliestValidDate.ToSafeSqlFormat() + "'"
                      : string.Empty;
         if (LatestValidDate != DateTime.MaxValue) filterClause = filterClause + " AND EffectiveDate <= N'" + LatestValidDate.ToSafeSqlFormat() + "'";
      }

      string query = $@"
SELECT EffectiveDate
FROM CT_Price
WHERE PublishSetID = @publishSetID AND ( ModelID = @modelID OR ModelID = N'All' ){filterClause}";

      using (var dataCommand = new DataCommand(query))
      {
         addModelParameters(dataCommand, modelIdentifier);
         using (var dr = Data.GetDataReader(dataCommand))
         {
            // Rows are unordered, but each comparison only moves a bound inward, so the result
            // does not depend on row order.
            while (dr.Read())
            {
#pragma warning disable CS0618
               object val = dr.GetValue(0);
               if (DBNull.Value == val)
               {
                  continue;
               }
#pragma warning restore CS0618

               var effectiveDate = (DateTime) val;
               // Effective dates on or before the configuration date can only raise
               // EarliestValidDate.
               if (effectiveDate <= _configDate)
               {
                  if (effectiveDate > EarliestValidDate) EarliestValidDate = effectiveDate;
               }
               else
               {
                  // Later dates end the window the day before. For example, with the configuration
                  // day X and LatestValidDate X+60, dates X+20 and X+40 leave LatestValidDate at
                  // X+19.
                  if (effectiveDate <= LatestValidDate) LatestValidDate = effectiveDate.AddDays(-1);
               }
            }
         }
      }

      totalTime.Stop();
      Debug.Print("Total time (ms) in MasterCategoryOptionInfo.calcValidDateRange(): " + totalTime.ElapsedMilliseconds);
   }

   /// <summary>
   /// Loads min/max ranges of Number properties from option properties whose category property has
   /// source Range or Overridable 1, for this model or series 'All'.
   /// </summary>
   private void loadRanges(ModelIdentifier modelIdentifier)
   {
      var totalTime = Stopwatch.StartNew();

      // 'All' models and options become NULL keys. The range text joins Min and Max with ':' and
      // uses '*' when either is missing; for example, Min 1 with no Max gives "1:*".
      string query = $@"SELECT
( CASE WHEN op.ModelID = 'All' THEN NULL ELSE op.ModelID END ) AS F1,
op.CatID AS F2,
( CASE WHEN op.OptionID = 'All' THEN NULL ELSE op.OptionID END ) AS F3,
op.PropID AS F4,
ISNULL(op.[Min], '*') + ':' + ISNULL(op.[Max], '*') AS [Range]
FROM CT_OptionProp op
INNER JOIN CT_CatProp cp ON op.PublishSetID = cp.PublishSetID AND op.CatID = cp.CatID AND op.PropID = cp.PropID
WHERE op.PublishSetID = @publishSetID
AND ( ( op.SeriesID = @seriesID AND op.ModelID = @modelID ) OR op.SeriesID = N'All' )
AND ( cp.Source = N'Range' OR cp.Overridable = 1 )
AND ( op.[Min] IS NOT NULL OR op.[Max] IS NOT NULL )
ORDER BY F1, F2, F3, F4";

      using (var dataCommand = new DataCommand(query))
      {
         addModelParameters(dataCommand, modelIdentifier);
         using (var dr = Data.GetDataReader(dataCommand))
         {
            while (dr.Read())
            {
               string propId = dr.GetStringOrDefault(3);
               // Ranges on properties that are unknown or not numeric are logged as warnings and
               // not stored.
               if (_properties.TryGetProperty(propId, out var prop) && prop.DataType == PropertyDataType.Number)
               {
                  // The key's order is model, category, option, (none), property, matching the key
                  // TryGetRange builds.
                  var rangeKey = new RangeKey(dr.GetStringOrDefault(0), dr.GetStringOrDefault(1), dr.GetStringOrDefault(2), null, propId);
                  string rangeValue = dr.GetStringOrDefault(4);
                  _ranges.Add(rangeKey, new NumericRangeKeyPair<double>(rangeKey, NumericRange<double>.Parse(rangeValue)));
               }
               else
               {
                  Log.WriteWarning("Property '" + propId + "' not valid for a Range.");
               }
            }
         }
      }

      totalTime.Stop();
      Debug.Print("Total time (ms) in MasterCategoryOptionInfo.loadRanges(): " + totalTime.ElapsedMilliseconds);
   }

   /// <summary>
   /// The key uses the model ID only when resolveAssignLevelM is set, and null otherwise, which
   /// matches ranges stored for 'All' models. There is no fallback from one level to the other.
   /// </summary>
   internal bool TryGetRange(string catId, string optionId, string propId, bool resolveAssignLevelM, out NumericRange<double> result)
   {
      // Not "hyper" optimized: Expect the error/warning dictionary to be fairly small ... but..... Maybe consider some sort of context-based caching?

      var rangeKey = new RangeKey(resolveAssignLevelM ? Model.ModelId : null, catId, optionId, null, propId);
      // result is null whenever no range is stored under the exact key.
      bool returnValue = _ranges.TryGetValue(rangeKey, out var matchingRange);
      result = returnValue ? matchingRange.Range : null;
      return returnValue;
   }

   /// <summary>
   /// Looks for an option-specific row first and then the OptID 'All' row. A default produced by
   /// the row's extension query wins, even when that default is null. Otherwise the row's stored
   /// PropValue is returned, or null when there is no row.
   /// </summary>
   public string GetDefaultPropertyValue(string catClientId, string optId, string propId)
   {
      const string formatOptIdCatClientId = "CatClientID = '{0}' AND OptID = '{1}' AND PropID = '{2}'";

      // Values are escaped because DataTable.Select parses the criteria as an expression with
      // quoted literals.
      string criteria = string.Format(formatOptIdCatClientId, escapeSqlString(catClientId), escapeSqlString(optId), escapeSqlString(propId));
      var row = _tblPreviewProps.Select(criteria).FirstOrDefault();
      if (row == null)
      {
         // The fallback format does not use {1}, so the option ID is ignored and only the 'All'
         // row matches.
         const string formatAllCatClientId = "CatClientID = '{0}' AND OptID = 'All' AND PropID = '{2}'";

         criteria = string.Format(formatAllCatClientId, escapeSqlString(catClientId), escapeSqlString(optId), escapeSqlString(propId));
         row = _tblPreviewProps.Select(criteria).FirstOrDefault();
      }

      // When no row is found, the query ID is null, no extension query is consulted, and the
      // result is null.
      var defaultValue = getExtensionQueryDefault(row?[4] as string, catClientId, optId, propId, out bool hasDefault);
      return hasDefault ? defaultValue : (row?[3] as string);
   }

   /// <summary>
   /// Produces a default only when the category's query definition has a connection, matches
   /// queryId, and has mapped output, and when the property either has a DefaultFor mapping or
   /// matches a query column. hasDefault distinguishes "no default" from a default whose value is
   /// null.
   /// </summary>
   private string getExtensionQueryDefault(string queryId, string catClientId, string optId, string propId, out bool hasDefault)
   {
      // A blank query ID means the category has no query, so there is no default.
      if (!string.IsNullOrWhiteSpace(queryId))
      {
         var queryDef = GetCategoryExtensionQueryByClientId(catClientId);
         // The definition is found by category client ID and must carry the same query ID as the
         // preview row.
         if (queryDef?.Connection != null && queryDef.QueryId == queryId && (queryDef.ColumnInfo?.HasMappedOutput ?? false))
         {
            // NOTE: We do not support ExtensionQueryDefaultMap masks ([PropID]/Description/etc...) in start/end date mappings
            //       Since the dates are used at query time, 'here', applying these mappings leads to results that are
            //       different from compile time (filtering by date is part of the runtime query and cached results)

            var propertyDefault = queryDef.ColumnInfo.ColumnMappings.FirstOrDefault(mapping => mapping.DefaultFor != null && propId.IsEqualTo(mapping.DefaultFor.GetFormulaText()));
            // The first mapping whose DefaultFor formula text equals the property ID counts as the
            // property's explicit default column.
            if (propertyDefault != null || queryDef.ContainsColumnPropMatch(propId))
            {
               // NOTE: This will break if a query connection specifies both a mapping and an AutoMap'd column (both map to the same property).  Obviously, don't mix/match NULL values for default properties...
               int propColOrdinal = queryDef.GetColumnOrdinal(propId);
               // Finds an AutoMap column whose mapping ID is the property's ordinal written as
               // text.
               var defaultColumn = queryDef.ColumnInfo.ColumnMappings.FirstOrDefault(mapping => mapping.IsAutoMap && mapping.Id == propColOrdinal.ToString());
               if (propertyDefault != null || defaultColumn != null)
               {
                  // When the connection asks for it, impersonation is reverted for the duration of
                  // the query and restored in the finally block.
                  RevertImpersonator revertImpersonator = null;
                  if (queryDef.Connection?.RevertIdentity == true)
                  {
                     revertImpersonator = new RevertImpersonator();
                  }

                  try
                  {
                     // Results come from the master cache per model, query and option. Only the
                     // first row is read.
                     var results = MasterCache.GetExtensionQueryResults(Model, queryDef, optId);
                     if (results != null)
                     {
                        using (var reader = results.CreateDataReader())
                        {
                           // An empty result falls through to hasDefault false.
                           if (reader.Read())
                           {
                              if (propertyDefault != null)
                              {
                                 // The DefaultFor mapping's ID holds the result column ordinal. A
                                 // negative ordinal skips to the AutoMap column.
                                 int ordinal = int.Parse(propertyDefault.Id);
                                 if (ordinal >= 0)
                                 {
                                    // No way to error out if multiple DefaultFor mappings are setup (meaningless in that scenario) so just go with the first one...
                                    hasDefault = true;
                                    return reader.IsDBNull(ordinal) ? null : reader.GetValue(ordinal).ToString(); // No specific type information, ToString().
                                 }
                              }

                              if (defaultColumn != null)
                              {
                                 hasDefault = true;
                                 return reader.IsDBNull(propColOrdinal) ? null : reader.GetValue(propColOrdinal).ToString();
                              }
                           }
                        }
                     }
                  }
                  finally
                  {
                     revertImpersonator?.Dispose();
                  }
               }
            }
         }
      }

      hasDefault = false;
      return null;
   }

   /// <summary>
   /// Returns false when the configuration date is before the start date or on or after the end
   /// date. Either way, each non-NULL bound narrows the valid window. Only the date part of each
   /// bound is used.
   /// </summary>
   private bool checkDates(object startDateVal, object endDateVal)
   {
      bool validRange = true;
      // A NULL start date imposes no lower limit and leaves EarliestValidDate untouched.
      if (startDateVal != DBNull.Value)
      {
         var startDate = ((DateTime)startDateVal).Date;
         if (startDate <= _configDate)
         {
            if (startDate > EarliestValidDate)
            {
               EarliestValidDate = startDate;
            }
         }
         else
         {
            validRange = false; // Date not in range..
            // Start dates are inclusive, so an option that starts later makes the window end one
            // minute before its start date.
            if (startDate <= LatestValidDate)
            {
               LatestValidDate = startDate.AddMinutes(-1);
            }
         }
      }

      // An end date after the configuration date ends the window one minute earlier. An end on or
      // before it makes the row invalid and raises EarliestValidDate to that end date.
      if (endDateVal != DBNull.Value)
      {
         var endDate = ((DateTime)endDateVal).Date;
         if (endDate > _configDate)
         {
            if (endDate <= LatestValidDate)
            {
               LatestValidDate = endDate.AddMinutes(-1);
            }
         }
         else
         {
            validRange = false; // Date not in range..
            if (endDate > EarliestValidDate)
            {
               EarliestValidDate = endDate;
            }
         }
      }

      return validRange;
   }

   /// <summary>
   /// Loads combo price rules of this price list that are global (series and model 'All') or belong
   /// to this series and model. Rules outside the date window are dropped.
   /// </summary>
   private List<ComboPriceRule> loadComboPriceRules()
   {
      var totalTime = Stopwatch.StartNew();
      var comboPriceRules = new List<ComboPriceRule>();

      // Global rules must carry model 'All'. Series-specific rules must carry this model.
      string query = "SELECT PriceRuleID, TargetOptionID, [Priority], StartDate, EndDate, Price"
                    + " FROM dbo.CT_ComboPriceRule"
                    + " WHERE PublishSetID = @publishSetID"
                    + "   AND PriceListID = @priceListID"
                    + "   AND ( SeriesID = N'All' OR SeriesID = @seriesID )"
                    + "   AND ModelID = CASE WHEN SeriesID = N'All' THEN N'All' ELSE @modelID END";

      using (var dataCommand = new DataCommand(query))
      {
         addModelParameters(dataCommand, Model);
         dataCommand.AddParameter("@priceListID", DataType.Integer)
                    .Value = Model.PriceList.Id;
         using (var dr = Data.GetDataReader(dataCommand))
         {
            while (dr.Read())
            {
               // Also narrows the valid window, because this runs from the constructor before
               // categories and options are loaded.
               if (!checkDates(dr[3], dr[4])) continue; // Out of date range...

               int priceRuleId = dr.GetInt32(0);
               int priority = dr.GetInt32(2);
               string optionId = dr.GetString(1);
               decimal price = dr.GetDecimal(5);
               comboPriceRules.Add(new ComboPriceRule(priceRuleId, optionId, priority, price));
            }
         }
      }

      totalTime.Stop();
      Debug.Print("Total time (ms) in MasterCategoryOptionInfo.loadComboPriceRules(): " + totalTime.ElapsedMilliseconds);

      return comboPriceRules;
   }

   /// <summary>
   /// Loads the option items of the same rules matched by series, model and price list. Items are
   /// not date-checked, so items of rules dropped by loadComboPriceRules are still returned.
   /// </summary>
   private List<ComboPriceItem> loadComboPriceItems()
   {
      var totalTime = Stopwatch.StartNew();
      var comboPriceItems = new List<ComboPriceItem>();

      const string sql = @"SELECT ci.PriceRuleID, ci.OptionID
                           FROM dbo.CT_ComboItem ci
                           INNER JOIN dbo.CT_ComboPriceRule cpr
                              ON cpr.PublishSetID = ci.PublishSetID 
                              AND cpr.PriceRuleID = ci.PriceRuleID 
                              AND cpr.PriceListID = ci.PriceListID 
                              AND ( cpr.SeriesID = N'All' OR cpr.SeriesID = @seriesID ) 
                              AND cpr.ModelID = CASE WHEN cpr.SeriesID = N'All' THEN N'All' ELSE @modelID END
                           WHERE ci.PublishSetID = @publishSetID
                              AND ci.PriceListID = @priceListID";

      using (var dataCommand = new DataCommand(sql))
      {
         addModelParameters(dataCommand, Model);
         dataCommand.AddParameter("@priceListID", DataType.Integer)
                    .Value = Model.PriceList.Id;
         using (var dr = Data.GetDataReader(dataCommand))
         {
            while (dr.Read())
            {
               int priceRuleId = dr.GetInt32(0);
               string optionId = dr.GetString(1);
               comboPriceItems.Add(new ComboPriceItem(priceRuleId, optionId));
            }
         }
      }

      totalTime.Stop();
      Debug.Print("Total time (ms) in MasterCategoryOptionInfo.loadComboPriceItems(): " + totalTime.ElapsedMilliseconds);

      return comboPriceItems;
   }

   /// <summary>
   /// Rules are loaded before items, and both lists go to the engine together.
   /// </summary>
   private ComboPriceEngine initializeComboPriceEngine()
   {
      var comboPriceRules = loadComboPriceRules();
      var comboPriceItems = loadComboPriceItems();

      return new ComboPriceEngine(comboPriceRules, comboPriceItems);
   }


   public List<string> GetPriceListPropIds() => _properties.GetPriceListPropIds();


   public List<Pair<string>> GetPriceListPropAndCatIds() => _properties.GetPriceListPropAndCatIds();

   /// <summary>
   /// Loads the model's rules and derives extra ones: per-option rules for "R:" premises, default
   /// rules for compound conclusions, mirrors, and required dependencies.
   /// </summary>
   private void loadRules(ModelIdentifier modelIdentifier)
   {
      var totalTime = Stopwatch.StartNew();

      // Rules are limited to the current environment. A NULL or empty Environments applies
      // everywhere, and otherwise the pipe-separated list must contain the name; for example,
      // "Dev|Test" becomes "|Dev|Test|", which matches "%|Test|%".
      string query = "SELECT"
                      + " r.RuleID"
                      + ", r.Premise"
                      + ", r.Conclusion"
                      + ", r.AutoFix"
                      + ", r.DisplayMsg"
                      + ", r.Type"
                      + ", r.Behavior"
                      + ", r.ActivePremise"
                      + ", r.Priority"
                      + ", r.MirrorType"
                      + ", r.MirrorAutoFix"
                      + ", r.ConclusionHasOps"
                      + ", r.IncompatOptionBehavior"
                      + ", r.StartDate"
                      + ", r.EndDate"
                      + " FROM dbo.CT_Rule r"
                      + " INNER JOIN dbo.CT_ModelRule mr"
                      + " ON r.PublishSetID = mr.PublishSetID AND r.RuleID = mr.RuleID"
                      + " WHERE mr.PublishSetID = @PublishSetID"
                      + " AND mr.SeriesID = @SeriesID"
                      + " AND mr.ModelID = @ModelID"
                      + " AND  (Environments IS NULL OR Environments = '' OR ('|' + Environments + '|') LIKE ('%|' + @EnvironmentName + '|%'))"
                      + " ORDER BY r.TypeSeq, r.RuleID";

      using (var dataCommand = new DataCommand(query))
      {
         // All standards must be referenced in a model or will be excluded.
         dataCommand.AddParameter("@PublishSetID", DataType.Integer)
                    .Value = modelIdentifier.PublishSetId;
         dataCommand.AddParameter("@SeriesID", DataType.NVarChar, 50)
                    .Value = modelIdentifier.SeriesId;
         dataCommand.AddParameter("@ModelID", DataType.NVarChar, 50)
                    .Value = modelIdentifier.ModelId;
         dataCommand.AddParameter("@EnvironmentName", DataType.NVarChar, 255)
                    .Value = ExpSettings.Site.EnvironmentName;

         using (var dr = Data.GetDataReader(dataCommand))
         {
            while (dr.Read())
            {
               // Rules outside the date window are skipped. Every rule's dates also narrow the
               // valid window.
               if (!checkDates(dr[13], dr[14])) continue; // Out of date range...

               string ruleId = dr[0].ToString();
               string premise = dr[1].ToString();
               // The local named conclusion holds the rule type (column 5). The rule's actual
               // conclusion text is read later into origConclusion (column 2).
               string conclusion = dr[5].ToString();
               string mirrorType = dr[9].ToString();

               AutoFixBehavior autoFix = (AutoFixBehavior)dr[3];
               AutoFixBehavior mirrorAutoFix = (AutoFixBehavior)dr[10];
               RuleIncompatOptionBehavior incompatOptionBehavior = (RuleIncompatOptionBehavior)dr[12];
               ShowMessageBehavior message = (ShowMessageBehavior)dr[4];
               RuleBehavior ruleBehavior = (RuleBehavior)dr[6];
               short priority = (short)dr[8];

               // Only SET rules query their targets, with one query per SET rule.
               SetRuleTarget[] setRuleTargets = ("SET" == conclusion)
                                              ? getSetRuleTargets(modelIdentifier.PublishSetId, ruleId)
                                              : null;

               // The premise counts as active only when the flag is set and the type is neither
               // DEF nor AMO.
               bool isActivePremise = (bool)dr[7] && (!conclusion.IsEqualTo("DEF") && !conclusion.IsEqualTo("AMO"));

               // IndexOf returns -1 when "R:" is absent, giving 1, so rLoc >= 2 means found. For
               // example, premise "R:PAINT" gives rLoc 2 and, with no space after it, catId
               // "PAINT".
               int rLoc = premise.IndexOf("R:", StringComparison.InvariantCultureIgnoreCase) + 2;
               if (rLoc >= 2)
               {
                  // Replace R: with an option value for each option in a category...

                  int spaceLoc = premise.IndexOf(' ', rLoc);
                  string catId;
                  if (spaceLoc > 0)
                  {
                     catId = premise.Substring(rLoc, spaceLoc - rLoc);
                  }
                  else
                  {
                     catId = premise.Substring(rLoc);
                  }

                  // An unknown category ID drops the rule without any log entry.
                  var theCat = _categories.FirstOrDefault(cat => cat.Id.AreEqual(catId));
                  if (theCat != null)
                  {
                     using (var e = theCat.EnumOptions().GetEnumerator())
                     {
                        while (e.MoveNext())
                        {
                           var option = e.Current;

                           // New premise based on all options in category ...
                           string newPremise = premise.Replace("R:" + catId, " F:_RF_" + option.Id);
                           // For example, rule R1 on category PAINT with options RED and BLUE
                           // yields R1_RED and R1_BLUE, each a rule flag with conclusion "S:" plus
                           // the option ID and R1 as its source.
                           addRule(ruleId + "_" + option.Id, conclusion, ruleBehavior, isActivePremise, priority, newPremise, "S:" + option.Id, autoFix, incompatOptionBehavior,
                                   message, ruleId, true, false, setRuleTargets);
                        }
                     }
                  }
               }
               else if (premise.Length > 0)
               {
                  // Reached only for rules without "R:" and with a non-empty premise. A rule with
                  // an empty premise is dropped.
                  string origConclusion = dr[2].ToString();
                  bool conclusionHasOps = (bool)dr[11];

                  // Only conclusions with operators are simplified, and MSG, AMO and ERR types
                  // keep their conclusion text as written.
                  string simplified = (conclusionHasOps && ("MSG" != conclusion) && ("AMO" != conclusion) && ("ERR" != conclusion))
                                      ? simplifiedConclusion(ruleId, conclusion, origConclusion)
                                      : origConclusion;

                  // The original rule keeps its own ID and the premise as written.
                  addRule(ruleId, conclusion, ruleBehavior, isActivePremise, priority, premise, simplified, autoFix, incompatOptionBehavior, message, null, false, false, setRuleTargets);
                  // A mirror swaps premise and conclusion. Its ID gets "<" and the first letter of
                  // its type; for example, R5 with mirror type EXC yields R5<E.
                  if (!string.IsNullOrEmpty(mirrorType))
                  {
                     addMirror(ruleId, ruleBehavior, isActivePremise, priority, premise, origConclusion, mirrorAutoFix, incompatOptionBehavior, message, mirrorType, ruleId, conclusionHasOps);
                     // REQ mirrors are added by addMirror as ALW (R5<A), and two more rules
                     // follow: R5<R and its mirror R5<RA.
                     if ("REQ" == mirrorType)
                     {
                        // Add an additional rule to support (R)Required dependencies, which are similar to mirrors in structure

                        string reqId = ruleId + "<R";
                        // The original premise becomes the conclusion of the R5<R rule and is
                        // simplified as a REQ conclusion.
                        string transformedPremise = simplifiedConclusion(reqId, "REQ", premise);
                        addRule(reqId, "REQ", ruleBehavior, isActivePremise, priority, origConclusion, transformedPremise, autoFix, incompatOptionBehavior, message, ruleId, true, false, null);

                        // Add mirror rule...
                        addMirror(reqId, ruleBehavior, isActivePremise, priority, origConclusion, premise, mirrorAutoFix, incompatOptionBehavior, message, "ALW", ruleId, false);
                     }
                  }
               }
            }
         }
      }

      totalTime.Stop();
      Debug.WriteLine("Total time (ms) to load rules in MasterCategoryOptionInfo.loadRules(): " + totalTime.ElapsedMilliseconds);
   }

   /// <summary>
   /// Returns the targets of one SET rule. A NULL Value becomes an empty string.
   /// </summary>
   private static SetRuleTarget[] getSetRuleTargets(int pubSetId, string ruleId)
   {
      var setRuleTargets = new List<SetRuleTarget>();
      using (var dataCommand = new DataCommand(@"SELECT CatID, PropID, OptionID, Value FROM dbo.CT_SetRuleTarget WHERE PublishSetID = @PublishSetID AND RuleID = @RuleID"))
      {
         dataCommand.AddParameter("@PublishSetID", DataType.Integer)
                    .Value = pubSetId;
         dataCommand.AddParameter("@RuleID", DataType.NVarChar, 55)
                    .Value = ruleId;

         using (var dr = Data.GetDataReader(dataCommand))
         {
            while (dr.Read())
            {
               string catId = dr.GetString(0);
               string propId = dr.GetString(1);
               string optId = dr.GetString(2);
               string val = dr.IsDBNull(3) ? string.Empty : dr.GetString(3);

               setRuleTargets.Add(new SetRuleTarget(catId, propId, optId, val));
            }
         }
      }

      return setRuleTargets.ToArray();
   }

   /// <summary>
   /// Used to create rules for (D)efaults, and to simplify premises (to reduce the number of ERR txn injections).
   /// </summary>
   private string simplifiedConclusion(string id, string type, string conclusion)
   {
      // Conclusions without AND, OR or NOT are returned unchanged.
      bool hasOps = conclusionHasOperators(conclusion);
      if (!hasOps)
      {
         return conclusion;
      }

      // EXC and ALW conclusions that are pure OR lists are flattened into space-separated IDs; for
      // example, "(A OR B)" becomes "A B".
      if (("EXC" == type || "ALW" == type) && !conclusion.Contains(" AND ") && !(" " + conclusion).Contains(" NOT "))
      {
         return conclusion.Replace(" OR ", " ").Replace("(", "").Replace(")", "");
      }

      // REQ conclusions that are pure AND lists are flattened the same way; for example, "A AND B"
      // becomes "A B".
      if ("REQ" == type && !conclusion.Contains(" OR ") && !(" " + conclusion).Contains(" NOT "))
      {
         return conclusion.Replace(" AND ", " ").Replace("(", "").Replace(")", "");
      }

      // Any other expression becomes a DEF rule with ID id + "~D" whose premise is the expression.
      // The caller gets "D:" plus that ID; for example, R7 gives "D:R7~D".
      string id2 = id + "~D";
      addRule(id2, "DEF", RuleBehavior.Default, false, 1, conclusion, id2, AutoFixBehavior.None, RuleIncompatOptionBehavior.CatDefault, ShowMessageBehavior.None, null, false);
      return "D:" + id2;
   }

   /// <summary>
   /// Operators must be surrounded by spaces, so "ANDROID" does not match. A leading space is added
   /// so that a conclusion starting with "NOT " still counts.
   /// </summary>
   private bool conclusionHasOperators(string conclusion)
   {
      return conclusion.Contains(" AND ") || (" " + conclusion).Contains(" NOT ") || conclusion.Contains(" OR ");
   }

   /// <summary>
   /// Convenience overload that builds the MasterRule and adds it. It is used for derived default
   /// rules as well as loaded rules.
   /// </summary>
   private void addRule(string id, string type, RuleBehavior behavior, bool isActivePremise, short priority, string premise, string conclusion,
      AutoFixBehavior autoFixBehavior, RuleIncompatOptionBehavior incompatOptionBehavior, ShowMessageBehavior shouldDisplayMessage, string sourceId,
      bool isRuleFlag = false, bool isMirror = false, SetRuleTarget[] setRuleTargets = null)
   {
      var rule = new MasterRule(
                        id,
                        type,
                        behavior,
                        isActivePremise,
                        priority,
                        premise,
                        conclusion,
                        autoFixBehavior,
                        incompatOptionBehavior,
                        shouldDisplayMessage,
                        sourceId,
                        isRuleFlag,
                        isMirror,
                        setRuleTargets);
      addRule(rule);
   }

   private void addRule(MasterRule rule)
   {
      Rules.Add(rule);
   }

   /// <summary>
   /// Adds the mirror of a rule, with the conclusion as its premise and the premise as its
   /// conclusion. The mirror's ID ends with "&lt;" and the first letter of its type.
   /// </summary>
   private void addMirror(string id, RuleBehavior behavior, bool isActivePremise, short priority, string premise, string conclusion, AutoFixBehavior autoFixBehavior,
      RuleIncompatOptionBehavior incompatOptionBehavior, ShowMessageBehavior shouldDisplayMessage, string mirrorType, string sourceId, bool conclusionHasOps)
   {
      // A bare "D:id" conclusion stands for a generated default rule. Its premise is the full
      // expression, which is what gets mirrored.
      if (conclusion.StartsWith("D:") && !conclusion.Trim().Contains(" "))
      {
         // Check that we are trying to mirror an actual copy of a rule and if so use that content
         // instead of the rule ID (the actual content will have been updated by the 'AMO' rule)
         // This means that if a rule is a replacement for another then both rules are kept but do
         // not clash due to this change.

         if (Rules.TryGetValue(conclusion.Substring(2), out var equivalentRule) && equivalentRule != null)
         {
            // Revert to the actual conclusion, not the rule id
            conclusion = equivalentRule.Premise;
            conclusionHasOps = conclusionHasOperators(conclusion);
         }
         else
         {
            return; // No rule in the model to mirror ...
         }
      }

      // REQ dependency rules already end in "<R", so they get no second "<".
      if (!id.EndsWith("<R")) id += "<"; // "<": premise is the conclusion and the conclusion becomes the premise
      if (mirrorType == "REQ") mirrorType = "ALW"; // this prevents a stack overflow
      // Mirror premises are simplified like conclusions, which may add another DEF rule with ID id
      // + "~D".
      premise = simplifiedConclusion(id, mirrorType, premise);
      if (mirrorType == "REQ") mirrorType = "ALW";
      // An EXC mirror's conclusion without operators is a space-separated list, which is turned
      // into an OR list; for example, "A B" becomes "A OR B".
      if (mirrorType == "EXC" && !conclusionHasOps) conclusion = conclusion.Replace(" ", " OR ");

      // For example, ID "R5<" with type EXC becomes "R5<E", and "R5<R" with ALW becomes "R5<RA".
      addRule(new MasterRule(id + mirrorType.Substring(0, 1), mirrorType, behavior, isActivePremise, priority, conclusion, premise, autoFixBehavior, incompatOptionBehavior,
                                  shouldDisplayMessage, sourceId, false, true, null));
   }

   /// <summary>
   /// Returns null when the category has no sort fields, so callers can test for null alone.
   /// </summary>
   public List<MasterSortFieldInfo> GetMasterSortProperties(MasterCategory masterCategory)
   {
      _masterSortProperties.TryGetValue(masterCategory.Id, out var masterSortFieldInfo);
      return ((masterSortFieldInfo?.Count ?? 0) <= 0) ? null : masterSortFieldInfo;
   }

   /// <summary>
   /// Groups CatProp sort fields per category ID, ordered by SortPriority within each category. All
   /// fields are marked UserDefined.
   /// </summary>
   private CaseInsensitiveDictionary<List<MasterSortFieldInfo>> getMasterSortProperties(ModelIdentifier modelIdentifier)
   {
      var masterSortFields = new CaseInsensitiveDictionary<List<MasterSortFieldInfo>>();
      string curCatId = null;
      List<MasterSortFieldInfo> listForCurCat = null;

      // Rows are ordered by CatID, so all rows of a category are adjacent. The loop below depends
      // on that to start one list per category.
      const string commandText = "SELECT cp.CatID, cp.PropID, ISNULL(cp.SortDirection, 'A') AS SortDirection "
                              + " FROM dbo.CT_Series s INNER JOIN dbo.CT_SeriesCat sc ON s.PublishSetID = sc.PublishSetID AND s.SeriesID = sc.SeriesID "
                              + " INNER JOIN dbo.CT_CatProp cp ON sc.PublishSetID = cp.PublishSetID AND sc.CatID = cp.CatID "
                              + " WHERE sc.SeriesID = @seriesID AND cp.SortPriority IS NOT NULL ORDER BY sc.CatID, cp.SortPriority";

      using (var dataCommand = new DataCommand(commandText))
      {
         dataCommand.Parameters.AddWithValue("@publishSetID", modelIdentifier.PublishSetId);
         dataCommand.Parameters.AddWithValue("@seriesID", modelIdentifier.SeriesId);

         using (var dr = Data.GetDataReader(dataCommand))
         {
            while (dr.Read())
            {
               string catId = dr.GetString(0);

               // A new list starts only when the category ID changes, so each category gets
               // exactly one list.
               if (!catId.AreEqual(curCatId))
               {
                  listForCurCat = new List<MasterSortFieldInfo>();
                  masterSortFields.Add(catId, listForCurCat);
                  curCatId = catId;
               }
               
               string propId = dr.GetString(1);
               // Only "D" means descending. The default 'A' and any other value mean ascending.
               OptionSortDirection sortDirection = (dr.GetString(2) == "D") ? OptionSortDirection.Descending : OptionSortDirection.Ascending;
               listForCurCat.Add(new MasterSortFieldInfo(propId, sortDirection, OptionSortOrderProperty.UserDefined));
            }
         }
      }

      return masterSortFields;
   }

   /// <summary>
   /// Reads all formulas on first access and reuses the dictionary afterwards.
   /// </summary>
   private Dictionary<string, string> FormulaTextById => _formulaTextById ?? (_formulaTextById = readAllFormulas());

   /// <summary>
   /// Loads every formula of the publish set. The integer publish set ID is written into the SQL
   /// text, and NULL formula text is stored as null.
   /// </summary>
   private Dictionary<string, string> readAllFormulas()
   {
      var formulas = new Dictionary<string, string>();
      string query = string.Format("SELECT FormulaID, Formula FROM dbo.CT_Formula WHERE PublishSetID = {0}", Model.PublishSetId);
      using (var dataCommand = new DataCommand(query))
      {
         using (var dr = Data.GetDataReader(dataCommand))
         {
            while (dr.Read())
            {
               string formulaId = dr.GetString(0);
               string formulaText = (dr.IsDBNull(1) ? null : dr.GetString(1));
               formulas.Add(formulaId, formulaText);
            }
         }
      }

      return formulas;
   }

   /// <summary>
   /// Plain Dictionary lookup: IDs are case-sensitive, and an unknown ID throws
   /// KeyNotFoundException.
   /// </summary>
   public string GetFormulaText(string formulaId)
   {
      return FormulaTextById[formulaId];
   }
}
