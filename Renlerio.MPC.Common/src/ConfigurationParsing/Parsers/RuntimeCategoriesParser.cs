/*
 * Rebuilds runtime category options from the configuration XML with XPath, as a second pass after
 * streaming. For each runtime category the engine lists, it finds that category's node under the
 * lineitem root, collects column ids and records deleted options. It then turns each option's
 * runtime values into a row keyed by option id. All rows of a category go to the engine in one
 * import in initialization mode; a category with no node, no columns or no options imports
 * nothing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Renlerio.Common;
using Renlerio.Common.Utility;
using System.Xml.XPath;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Picker;
using Renlerio.Core.Utility.Xml;

namespace Renlerio.MPC.Common.ConfigurationParsing.Parsers
{
  /// <summary> Parses runtime category nodes in configurator state XML (because runtime options are not in the option collection).</summary>
  public class RuntimeCategoriesParser
  {
    private readonly IConfigParserEngineProxy _engineProxy;

    public RuntimeCategoriesParser(IConfigParserEngineProxy engineProxy)
    {
      _engineProxy = engineProxy;
    }

    public void Parse(string lineItemXml)
    {
      var runtimeNavigator = lineItemXml.GetNavigator();

      foreach (var cat in _engineProxy.EnumRuntimeCategories())
      {
        // read the XML node for this category
        var catNavigator = runtimeNavigator.SelectSingleNode("/lineitem/category[@id='" + cat.Id + "']");
        // Categories absent from the XML are left unchanged.
        if (catNavigator == null)
        {
          continue;
        }

        var runtimeColumns = parseRuntimeInfo(catNavigator, cat);
        // Each option's row is sized by the column count and keyed by its first value, so a
        // category without columns imports nothing.
        if (runtimeColumns.Count > 0)
        {
          parseOptions(catNavigator, runtimeColumns, cat);
        }
      }
    }

    private void parseOptions(XPathNavigator categoryNavigator, IReadOnlyList<string> runtimeColumns, IUserCategory cat)
    {
      var optionIterator = categoryNavigator.Select("option");
      var runtimeOptionIds = new List<string>();
      var runtimeOptionValues = new CaseInsensitiveDictionary<string[]>();

      var catId = cat.Id; // needed for lambda use
      while (optionIterator.MoveNext())
      {
        parseRuntimeValues(runtimeColumns, optionIterator, catId, runtimeOptionValues, runtimeOptionIds);
      }

      // No option rows means no import for this category.
      if (runtimeOptionIds.Count <= 0) return;

      // Each column id becomes a column definition with null and false for its other arguments;
      // option ids keep the document order of their first appearance.
      RuntimeListColumnDefn[] columns = runtimeColumns.Select(x => new RuntimeListColumnDefn(x, null, false)).ToArray();
      var cacheItem = new RuntimeListCacheItemBase(columns, runtimeOptionValues,
        runtimeOptionIds.ToArray());

      _engineProxy.ImportOptions(cat, cacheItem, RuntimeCategoryOptionSet.ImportOptionMode.Initialization);
    }

    private static void parseRuntimeValues(IReadOnlyList<string> runtimeColumns,
      XPathNodeIterator optionIterator, string catId, CaseInsensitiveDictionary<string []> runtimeOptionValues,
      List<string> runtimeOptionIds)
    {
      var valueIterator = optionIterator.Current.Select("runtimeValues/value");
      var values = new string[runtimeColumns.Count];

      var valueIndex = 0;
      // Values beyond the column count are ignored and missing ones stay null; with 3 columns and
      // values a, b the row is [a, b, null].
      while (valueIndex < values.Length && valueIterator.MoveNext())
      {
        values[valueIndex] = valueIterator.Current.Value;
        valueIndex++;
      }

      // The first column is the option key; when its value is empty the option's runtimeId
      // attribute replaces it in the row too.
      values[0] = getOptionId(optionIterator, values[0], catId);
      var runtimeOptionId = values[0];

      // Keys are case-insensitive, so ids differing only in case count as duplicates; the first
      // occurrence is kept and later ones are only logged.
      if (!runtimeOptionValues.ContainsKey(runtimeOptionId))
      {
        runtimeOptionIds.Add(runtimeOptionId);
        runtimeOptionValues.Add(runtimeOptionId, values);
      }
      else
      {
        Log.WriteDiagIf(LogVerbosity.Normal, () =>
          "Unexpected state; the same runtime option (" + runtimeOptionId +
          ") is represented in the configuration multiple times for the same category (" + catId + ").");
      }
    }

    /// <summary>
    /// Prefers the first runtime value, then the runtimeId attribute; if both are empty it logs an
    /// error and returns an empty string, so all such options share one key and only the first is
    /// imported.
    /// </summary>
    private static string getOptionId(XPathNodeIterator optionIterator, string firstRuntimeValue, string catId)
    {
      if (!string.IsNullOrEmpty(firstRuntimeValue))
      {
        return firstRuntimeValue;
      }

      var id = optionIterator.Current.GetAttributeValue("runtimeId", null);
      if (!string.IsNullOrEmpty(id))
      {
        return id;
      }

      Log.WriteError("Missing ID for runtime option: " +
        optionIterator.Current.GetAttributeValue("id", "[NULL]") + ", Category: " + catId);

      return firstRuntimeValue ?? string.Empty;
    }

    private static IReadOnlyList<string> parseRuntimeInfo(XPathNavigator runtimeCategoryNavigator,
      IUserCategory cat)
    {
      var runtimeColumns = new List<string>();

      // Two layouts are read: runtimeInfo with column ids as attributes plus a deleted-options
      // list, or runtimeColumns whose column text gives the ids and which has no deleted list.
      if (runtimeCategoryNavigator.SelectSingleNode("runtimeInfo") != null)
      {
        var columnIterator = runtimeCategoryNavigator.Select("runtimeInfo/columns/column/@id");
        while (columnIterator.MoveNext())
        {
          runtimeColumns.Add(columnIterator.Current.Value);
        }

        var deletedOptionIterator = runtimeCategoryNavigator.Select("runtimeInfo/deletedOptions/opt/@id");
        while (deletedOptionIterator.MoveNext())
        {
          // Deleted ids are tracked on the category even if it later imports no options.
          cat.RuntimeOptions.DeletedOptions.Track(deletedOptionIterator.Current.Value);
        }
      }
      else
      {
        var columnIterator = runtimeCategoryNavigator.Select("runtimeColumns/column");
        while (columnIterator.MoveNext())
        {
          runtimeColumns.Add(columnIterator.Current.Value);
        }
      }

      return runtimeColumns;
    }
  }
}
