/*
 * Reads an XmlV1 configuration document into a Configuration object tree, and can check the raw
 * XML against a schema first. ReadConfig sets a reference UTC time and starts a recursive parse
 * over the base reader. The parse walks nodes in document order and keeps the open category,
 * option and runtime-info block in local variables. Prices, quantities, properties and
 * descriptions attach to whichever of those is open at the time. Options carrying a childconfigid
 * are linked to nested lineitem elements under childconfigs, which are parsed recursively and
 * share one record counter across the whole tree.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using Renlerio.MPC.Common.Properties;
using Renlerio.Core.Utility;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.StateManagement;
using System.Globalization;

namespace Renlerio.MPC.Common.Sdk.ConfigModel.IO
{
  public sealed class ConfigurationReaderXmlV1 : ConfigurationReaderBase
  {
    /// <summary>
    /// Set once per ReadConfig call and used as the default creation and modification time for the
    /// root and every nested configuration read in that call.
    /// </summary>
    private DateTime _timestamp;

    internal ConfigurationReaderXmlV1(string xmlConfiguration, bool validate) : base(xmlConfiguration)
    {
      // Validation runs on the raw string before any parsing. Its messages are joined with CRLF
      // into the inner exception.
      if (validate && !validateImpl(xmlConfiguration, out var ignored))
      {
        throw new Exception("Configuration failed XmlV1 validation.",
          new Exception(String.Join("\r\n", ignored)));
      }
    }

    /// <summary>
    /// Readers built from an XmlReader are never schema-validated.
    /// </summary>
    internal ConfigurationReaderXmlV1(XmlReader xmlReader) : base(xmlReader)
    {
    }

    public override ConfigurationSpec Spec => ConfigurationSpec.XmlV1;

    public override Configuration ReadConfig(ReadConfigurationFlags flags = ReadConfigurationFlags.None)
    {
      if (BaseReader is null)
        return null;

      // The current UTC time is passed through Round with a one-second span, so every defaulted
      // timestamp in this read holds the same instant.
      _timestamp = DateTime.UtcNow.Round(new TimeSpan(0, 0, 1));
      // A single record counter is passed by reference into every nested parse, so RecordSeq
      // values keep counting across child configurations.
      var recordIndex = 0;
      var config = parse(BaseReader, flags, ref recordIndex);
      return config;
    }

    private static string attr(XmlReader r, string attribName, string defaultValue = null) => r.GetAttribute(attribName) ?? defaultValue;

    private static int attr(XmlReader r, string attribName, int defaultValue)
    {
      var s = r.GetAttribute(attribName);
      // Unparsable text such as "12a" falls back to the default, just as a missing attribute does.
      return (s != null && Int32.TryParse(s, out var intVal)) ? intVal : defaultValue;
    }

    private static bool attr(XmlReader r, string attribName, bool defaultValue)
    {
      var s = r.GetAttribute(attribName);
      // Only "1" or a value matching "true" through IsEqualTo counts as true, so "yes" gives
      // false. A missing attribute gives the default.
      return s == null ? defaultValue : "1" == s || s.IsEqualTo("true");
    }

    private static DateTime attr(XmlReader r, string attribName, DateTime defaultValue)
    {
      var s = r.GetAttribute(attribName);
      // Text is parsed with the current culture and converted to UTC. Unparsable text falls back
      // to the default, which is also rounded.
      var val = (s == null) ? defaultValue :
                DateTime.TryParse(s, out var dateVal) ? dateVal.ToUniversalTime() : defaultValue;

      return val.Round(new TimeSpan(0, 0, 1));
    }

    private static DateTime? attr(XmlReader r, string attribName, DateTime? defaultValue)
    {
      var s = r.GetAttribute(attribName);
      var val = (s == null) ? defaultValue :
                DateTime.TryParse(s, out var dateVal) ? dateVal.ToUniversalTime() : defaultValue;

      // A null default stays null rather than being rounded.
      return val.HasValue ? val.Value.Round(new TimeSpan(0, 0, 1)) : val;
    }

    /// <summary>
    /// For a non-empty element this advances to the first child node and returns its text. The
    /// reader stays on that node, so the main loop's next Read moves past it. Whitespace-only text,
    /// or a child element with no value, yields the default.
    /// </summary>
    private static string elem(XmlReader r, string defaultValue = null)
    {
      if (!r.IsEmptyElement)
        r.Read();

      return !String.IsNullOrWhiteSpace(r.Value) ? r.Value : defaultValue;
    }

    private static decimal elem(XmlReader r, decimal defaultValue)
    {
      if (r.IsEmptyElement)
        return defaultValue;

      r.Read();
      // Parsing uses the invariant culture with NumberStyles.Number, so "1,234.50" reads as
      // 1234.50.
      return (!String.IsNullOrWhiteSpace(r.Value) && Decimal.TryParse(r.Value, NumberStyles.Number, CultureInfo.InvariantCulture, out var decimalVal)) ? decimalVal : defaultValue;
    }

    private static void skip(XmlReader r)
    {
      // Skip moves past the whole element, children included, onto the next sibling. Callers
      // therefore `continue` instead of reaching the loop's trailing Read, which would step over a
      // node.
      r.Skip();
    }

    /// <summary>
    /// With no parentSelection this builds the root configuration. Otherwise it builds a child of
    /// that option. It returns as soon as the matching lineitem end is handled.
    /// </summary>
    private Configuration parse(XmlReader r, ReadConfigurationFlags flags,
      ref int recordIndex, Selection parentSelection = null)
    {
      bool isRoot;
      Configuration cfgRoot;
      if (parentSelection is null)
      {
        cfgRoot = new Configuration(Spec);
        isRoot = true;
      }
      else
      {
        cfgRoot = Configuration.CreateChildConfiguration(parentSelection);
        isRoot = false;
      }

      try
      {
        Category cat = null;
        Selection lastOption = null;
        var inLineItemHostHeader = false;
        var inSummaryHeader = false;
        RuntimeOptionData rod = null;
        var overallSeq = 0;
        // Header-only mode applies only when flags equals ReadConfigHeaderInfoOnly exactly.
        // Combined with another flag it is off.
        var readHeaderInfoOnly = ReadConfigurationFlags.ReadConfigHeaderInfoOnly == flags;
        // Maps a childconfigid to its option. A repeated id overwrites the earlier option.
        var childConfigs = new Dictionary<int, Selection>();
        // A nested parse is entered already positioned on its lineitem. The root steps forward
        // once unless it is already there.
        if (isRoot && r.Name != "lineitem")
          r.Read();

        while (!r.EOF)
        {
          if (XmlNodeType.Element == r.NodeType)
          {
            // Inside the host header, each element except summary becomes a header entry, and a
            // repeated name keeps its first value. After summary opens, later entries are flagged
            // as summary headers until summary or the header block closes.
            if (inLineItemHostHeader)
            {
              if (r.Name == "summary")
              {
                inSummaryHeader = true;
              }
              else
              {
                var name = r.Name;
                var value = attr(r, "isnull", false) ? null : elem(r);
                if (!cfgRoot.HasHostHeader(name))
                {
                  cfgRoot.AddHostHeader(name, value, inSummaryHeader);
                }
              }

              r.Read();
              continue;
            }

            switch (r.Name)
            {
              case "lineitem":
                cfgRoot.SeriesId = attr(r, "seriesid");
                cfgRoot.ModelId = attr(r, "modelid");
                cfgRoot.ModelVariantId = attr(r, "modelvariantid");
                cfgRoot.Id = attr(r, "id", -1);
                cfgRoot.PriceListId = attr(r, "pricelistid", 0);
                cfgRoot.Revision = attr(r, "revision", -1);
                cfgRoot.IsDraft = attr(r, "isdraft", false);
                // The numeric islocked value is cast directly to ConfigLockState, and a missing
                // value gives 0.
                cfgRoot.LockState = (ConfigLockState)attr(r, "islocked", 0);
                cfgRoot.ForwardState = attr(r, "forwardstate", "");
                cfgRoot.HasErrors = attr(r, "haserrors", false);
                cfgRoot.CreatedOn = attr(r, "createdon", _timestamp);
                cfgRoot.ModifiedOn = attr(r, "modifiedon", _timestamp);
                // ModifiedOn must be set first, because it is the fallback when
                // origconfigurationdate is absent or unparsable.
                cfgRoot.CalcConfigurationDate = attr(r, "origconfigurationdate", cfgRoot.ModifiedOn);
                cfgRoot.UserConfigurationDate = attr(r, "userconfigurationdate", (DateTime?)null);
                break;
              case "label":
                var labelName = attr(r, "id");
                // An empty label element uses its id as its value.
                var labelValue = elem(r, labelName);
                cfgRoot.AddLabel(labelName, labelValue);
                break;
              case "lineitemhostheader":
                inLineItemHostHeader = true;
                break;
              case "category":
                // Only one category can be open at a time. A nested category, or any category in
                // header-only mode, is skipped with all its content.
                if (cat != null | readHeaderInfoOnly)
                {
                  skip(r);
                  continue;
                }

                var catId = attr(r, "id");
                if (String.IsNullOrWhiteSpace(catId))
                {
                  skip(r);
                  continue;
                }

                // A category id already present in the configuration is skipped entirely, so the
                // first occurrence wins.
                if (cfgRoot.HasCategory(catId))
                {
                  skip(r);
                  continue;
                }

                cat = cfgRoot.AddCategory(catId);
                var bomUsage = attr(r, "usage");
                // The first character of usage is cast to CategoryUsage and must be a defined
                // member. Any other value, or a missing one, gives BomInfo.Empty.
                if (!String.IsNullOrWhiteSpace(bomUsage) && Enum.IsDefined(typeof(CategoryUsage), (CategoryUsage)bomUsage[0]))
                {
                  var usage = (CategoryUsage)bomUsage[0];
                  var asyName = attr(r, "assy");
                  var seqInBOM = attr(r, "bomseq", 0);
                  var tpo = attr(r, "linktoparentoption", false);
                  cat.BomInfo = BomInfo.Create(usage, asyName, seqInBOM, tpo);
                }
                else
                {
                  cat.BomInfo = BomInfo.Empty;
                }

                cat.Hide = attr(r, "hide", false);
                cat.Required = attr(r, "required", false);
                cat.IsConfigurable = attr(r, "isconfigurable", false);
                lastOption = null;
                break;
              case "option":
                // An option needs an open category and no open option. Nested options are skipped.
                if (cat == null || lastOption != null || readHeaderInfoOnly)
                {
                  skip(r);
                  continue;
                }

                var optId = attr(r, "id");
                var optRuntimeId = attr(r, "runtimeId");
                if (String.IsNullOrWhiteSpace(optId))
                {
                  skip(r);
                  continue;
                }

                lastOption = cat.AddSelection(optId, optRuntimeId);
                lastOption.Rid = attr(r, "rid");
                // OverallSeq counts every option in this configuration. RecordSeq draws from the
                // shared counter only in LineItem-usage categories. For options in LineItem, then
                // other, then LineItem categories, this gives OverallSeq 0, 1, 2 and RecordSeq 0,
                // -1, 1.
                lastOption.OverallSeq = overallSeq++;
                lastOption.RecordSeq = ((CategoryUsage.LineItem == cat.BomInfo.Usage) ? recordIndex++ : -1);
                int childConfigId;
                // A child link is recorded only in configurable categories, and only when
                // childconfigid parses as an integer.
                if (cat.IsConfigurable && Int32.TryParse(attr(r, "childconfigid"), out childConfigId))
                {
                  childConfigs[childConfigId] = lastOption;
                }

                break;
              case "description":
                if (readHeaderInfoOnly)
                {
                  skip(r);
                  continue;
                }

                // The description goes to the open option, or else to the open category. With
                // neither open it is dropped, and the loop simply reads into its content.
                if (lastOption != null)
                {
                  lastOption.Description = elem(r);
                }
                else if (cat != null)
                {
                  cat.Description = elem(r);
                }

                break;
              case "unitprice":
                // A unitprice outside any category sets the total price, even in header-only mode.
                // Inside a category it becomes a Price property stored as invariant text.
                if (cat == null)
                {
                  cfgRoot.TotalPrice = elem(r, 0M);
                }
                else
                {
                  if (readHeaderInfoOnly)
                  {
                    skip(r);
                    continue;
                  }

                  var hide = attr(r, "hide", false);
                  var price = elem(r, 0M);
                  var prop = cat.SetProperty("Price", price.ToString(CultureInfo.InvariantCulture), lastOption);
                  prop.Hide = hide;
                }

                break;
              case "quantity":
                if (cat == null | readHeaderInfoOnly)
                {
                  skip(r);
                  continue;
                }

                var qtyHide = attr(r, "hide", false);
                if (cat != null)
                {
                  // A missing or unparsable quantity is stored as "0".
                  var prop = cat.SetProperty("Quantity", elem(r, 0M).ToString(CultureInfo.InvariantCulture), lastOption);
                  prop.Hide = qtyHide;
                }

                break;
              case "property":
                if (cat == null | readHeaderInfoOnly)
                {
                  skip(r);
                  continue;
                }

                var propId = attr(r, "id");
                if (String.IsNullOrWhiteSpace(propId))
                {
                  skip(r);
                  continue;
                }

                var isnull = attr(r, "isnull", false);
                var isHidden = attr(r, "hide", false);
                var isTzi = attr(r, "isTzi", false);
                var isOverridden = attr(r, "isoverridden", false);
                // An element with no text gives an empty string, or null when isnull is set. So
                // `<property id="x"/>` yields "" and `<property id="x" isnull="1"/>` yields null.
                // Text that is present is still returned even when isnull is set.
                var propValue = elem(r, isnull ? null : string.Empty);
                {
                  var prop = cat.SetProperty(propId, propValue, lastOption);
                  prop.Hide = isHidden;
                  prop.IsOverridden = isOverridden;
                  prop.IsTimeZoneIndependent = isTzi;
                }
                break;
              case "childconfigs":
                if (readHeaderInfoOnly)
                {
                  skip(r);
                  continue;
                }

                // An empty childconfigs element has no children to walk.
                if (XmlNodeType.EndElement == r.NodeType || r.IsEmptyElement)
                  break;

                if (r.Read())
                {
                  // Walks the children of childconfigs. A lineitem whose id matches a recorded
                  // childconfigid is parsed recursively into that option; others are skipped. The
                  // loop stops at the childconfigs end tag or at any other unexpected node, and
                  // the outer loop then consumes that node.
                  while (true)
                  {
                    if (XmlNodeType.EndElement == r.NodeType)
                    {
                      // A non-empty nested parse returns while still on its lineitem end tag, so
                      // that tag is consumed here.
                      if (r.Name == "lineitem")
                        r.Read();
                      else if (r.Name == "childconfigs")
                        break;
                    }
                    else if (XmlNodeType.Whitespace == r.NodeType)
                    {
                      r.Read();
                    }
                    else if (r.Name == "lineitem" && XmlNodeType.Element == r.NodeType)
                    {
                      var childId = attr(r, "id");
                      if (Int32.TryParse(childId, out var childKey) && childConfigs.TryGetValue(childKey, out var childSelection))
                      {
                        childSelection.ChildConfig = parse(r, flags, ref recordIndex, childSelection);
                      }
                      else
                      {
                        skip(r);
                      }
                    }
                    else
                    {
                      break;
                    }
                  }
                }

                break;
              case "seriesdesc":
                // Series and model descriptions are read even in header-only mode.
                cfgRoot.SeriesDescription = elem(r);
                break;
              case "modeldesc":
                cfgRoot.ModelDescription = elem(r);
                break;
              case "runtimeInfo":
                if (flags.HasFlag(ReadConfigurationFlags.IgnoreRuntimeOptionData) || readHeaderInfoOnly)
                {
                  skip(r);
                  continue;
                }

                // Column and opt entries that follow are added to this block until runtimeInfo or
                // the category closes.
                rod = new RuntimeOptionData();
                cat.RuntimeOptionData = rod;
                break;
              case "column":
                rod?.AddColumn(attr(r, "id"));
                break;
              case "opt":
                rod?.AddDeletedOption(attr(r, "id"));
                break;
            }
          }

          // Empty elements have no separate end tag, so they are closed in the same iteration they
          // open. For example, `<option id="a"/>` clears lastOption immediately, and later
          // properties go to the category.
          if (XmlNodeType.EndElement == r.NodeType || r.IsEmptyElement)
          {
            switch (r.Name)
            {
              case "lineitem":
                // The root reads past its end tag. A non-empty nested lineitem leaves its end tag
                // for the childconfigs loop to consume.
                if (isRoot || (!isRoot && r.IsEmptyElement)) //The only LI element should have children
                  r.Read();
                return cfgRoot;
              case "category":
                // Closing a category also closes its option and runtime-info block, so later
                // elements cannot attach to it.
                cat = null;
                lastOption = null;
                rod = null;
                break;
              case "option":
                lastOption = null;
                break;
              case "runtimeInfo":
                rod = null;
                break;
              case "lineitemhostheader":
                inLineItemHostHeader = false;
                inSummaryHeader = false;
                break;
              case "summary":
                inSummaryHeader = false;
                break;
            }
          }

          r.Read();
        }
      }
      catch (Exception)
      {
        throw;
      }

      // Reached only if the input ends without a lineitem end tag.
      return cfgRoot;
    }

    public static bool IsValid(string xml, out List<string> validationWarnings)
    {
      return validateImpl(xml, out validationWarnings);
    }

    private static bool validateImpl(string xml, out List<string> validationWarnings)
    {
      // Empty input counts as invalid and yields no warning list.
      if (String.IsNullOrWhiteSpace(xml))
      {
        validationWarnings = null;
        return false;
      }

      var isValid = true;
      var warnings = new List<string>();
      var trimAt = 0;
      {//Ignore Xml declaration
        var r = new Regex(@"\s*\<\?xml.*\?>\s*", RegexOptions.IgnoreCase);
        var m = r.Match(xml);
        if (m.Success)
        {
          trimAt = m.Length;
        }
      }

      // A document whose root is lineitem is checked against the simple schema. Any other root
      // uses the full schema.
      var schema = (xml.StartsWith("<lineitem", trimAt) ? Resources.SimpleConfig_XmlV1_Schema : Resources.FullConfig_XmlV1_Schema);
      var schemas = new XmlSchemaSet();
      var reader = XmlReader.Create(new System.IO.StringReader(schema));
      // Problems in the embedded schema itself are ignored by this empty handler.
      var xmlSchema = XmlSchema.Read(reader, (o, e) =>
      {
        //unable to parse schema
      });
      schemas.Add(xmlSchema);
      try
      {
        // DTD processing is prohibited and no resolver is set, so a document containing a DTD
        // throws here and is reported through the catch below.
        var xdoc = XDocument.Load(new XmlTextReader(new System.IO.StringReader(xml))
        {
          DtdProcessing = DtdProcessing.Prohibit,
          XmlResolver = null
        });
        // Every validation callback, whether an error or a warning, marks the document invalid.
        xdoc.Validate(schemas, (o, e) =>
        {
          isValid = false;
          warnings.Add(e.Message);
        });
      }
      catch (Exception e)
      {
        warnings.Add(e.Message);
        isValid = false;
      }

      // The list is null rather than empty when there are no messages.
      validationWarnings = warnings.Count > 0 ? warnings : null;
      return isValid;
    }
  }
}
