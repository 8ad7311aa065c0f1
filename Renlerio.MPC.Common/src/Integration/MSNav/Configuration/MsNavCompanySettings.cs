/*
 * Reads per-company integration settings from an XML fragment and answers lookups of configured
 * field defaults. `FromCompanySettingsXml` wraps the fragment in a `<companySettings>` root,
 * parses it and maps each `<company>` child through `FromXElement`. `FromXElement` reads the
 * boolean flags, the production order statuses and the `<default>` list into a private array.
 * `GetItemDefault_BaseUnitOfMeasure` and both `EnumDefaultValues` overloads filter that array by
 * an entity key such as "Item" or "Item/Child". They leave the choice of value to
 * `FieldDefaultInfo.SelectValue`. The lookups throw when the array was never filled, so an
 * instance is only usable for them once `FromXElement` has built it.
 */
using Renlerio.Common.Diagnostics;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc;
using Renlerio.Core.Utility.Diagnostics;
using Renlerio.Core.Utility.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Renlerio.MPC.Common.Integration.MSNav.Configuration
{
   public sealed class MSNavCompanySettings : IMSNavCompanySettings
   {
      #region Constants

      private static readonly XName NodeName_companySettings = XName.Get("companySettings");
      private static readonly XName NodeName_company = XName.Get("company");
      private static readonly XName NodeName_createItemsForSalesLines = XName.Get("createItemsForSalesLines");
      private static readonly XName NodeName_createItemVariantsForSalesLines = XName.Get("createItemVariantsForSalesLines");
      private static readonly XName NodeName_createItemsForBillOfMaterials = XName.Get("createItemsForBillOfMaterials");
      private static readonly XName NodeName_includeItemBomProdOrder = XName.Get("includeItemBomProdOrder");
      private static readonly XName NodeName_includeBomAsZeroItem = XName.Get("includeBomAsZeroItem");
      private static readonly XName NodeName_createProdBomForAutoGenItems = XName.Get("createProdBomAutoGenItems");
      private static readonly XName NodeName_suppressDefaultRoutingLine = XName.Get("suppressDefaultRoutingLine");
      private static readonly XName NodeName_useRenlerioLineSequencing = XName.Get("useRenlerioLineSequencing");
      private static readonly XName NodeName_initialProdOrderStatus = XName.Get("initialProdOrderStatus");
      private static readonly XName NodeName_ProtectedProdOrderStatuses = XName.Get("protectedProdOrderStatuses");
      private static readonly XName NodeName_ProtectedProdOrderStatus = XName.Get("protectedProdOrderStatus");
      private static readonly XName NodeName_defaults = XName.Get("defaults");
      private static readonly XName NodeName_default = XName.Get("default");

      private static readonly XName AttrName_name = XName.Get("name");

      /// <summary>
      /// Passed to `ProductionOrderStatus.FromElement` as the fallback for
      /// `InitialProdOrderStatus`.
      /// </summary>
      private static readonly ProductionOrderStatus DefaultInitialProdOrderStatus = new ProductionOrderStatus(NavProductionOrderStatus.Planned);

      /// <summary>
      /// Matched against the fieldId attribute of a `&lt;default&gt;` whose entityType is exactly
      /// "Item".
      /// </summary>
      private const string FieldName_Item_BaseUnitOfMeasure = "Base_Unit_of_Measure";

      #endregion Constants

      #region Static Properties

      private static DiagLog _diagLog;
      /// <summary>
      /// Created on first access and then shared by every instance; `FromCompanySettingsXml` writes
      /// its trace output here.
      /// </summary>
      private static DiagLog DiagLog
      {
         get
         {
            return _diagLog ?? (_diagLog = new DiagLog());
         }
      }

      #endregion Static Properties

      #region Instance Properties

      /// <summary>
      /// `FromXElement` sets this to an empty array when the company has no `&lt;defaults&gt;`
      /// element, so it stays null only for instances created some other way.
      /// </summary>
      private FieldDefaultInfo[] _defaults; // null until loaded from XML

      public string CompanyName { get; private set; }
      public bool CreateItemsForSalesLines { get; private set; }
      public bool CreateItemVariantsForDetailLines { get; private set; }
      public bool CreateItemsForBillOfMaterials { get; private set; }
      public bool CreateProdBomForAutoGenItems { get; private set; }
      public bool IncludeItemBomProdOrder { get; private set; }
      public bool IncludeBomAsZeroItem { get; private set; }
      public bool SuppressDefaultRoutingLine { get; private set; }
      public bool UseRenlerioLineSequencing { get; private set; }
      public ProductionOrderStatus InitialProdOrderStatus { get; private set; }
      public ProductionOrderStatus[] ProtectedProdOrderStatuses { get; private set; }

      #endregion Instance Properties

      #region Public Methods

      /// <summary>
      /// Returns the value text of the matching default, or null when there is no Item default for
      /// this field or it has no value for the posting type.
      /// </summary>
      public string GetItemDefault_BaseUnitOfMeasure(MSNavItemPostingType postingType)
      {
         if (_defaults == null)
            throw new Exception(string.Format("Unable to get {0} default for Base Unit of Measure because _defaults hasn't been initialized for company \"{1}\".",
               postingType, CompanyName));

         string result = null;

         string fieldName = FieldName_Item_BaseUnitOfMeasure;

         // Matches only the plain "Item" key, not "Item/Child"; two defaults with this key and
         // field make `SingleOrDefault` throw.
         var fieldDefault = _defaults.SingleOrDefault(d => d.EntityTypeWithHeir == "Item" && d.FieldName == fieldName);
         if (fieldDefault != null)
         {
            var defaultVal = fieldDefault.SelectValue(postingType);
            if (defaultVal != null)
               result = defaultVal.Value;
         }

         return result;
      }
      public string GetItemDefault_BaseUnitOfMeasure(ProductItemType productItemType)
      {
         // `ProductionOrderMaterial` maps to `Material`, so the lookup tries "material" and then
         // "finished"; every other item type goes straight to "finished".
         return GetItemDefault_BaseUnitOfMeasure(getPostingTypeFromItemType(productItemType));
      }

      /// <summary>
      /// The result is deferred, so the key filter and criteria run only when the caller
      /// enumerates. Each matching default contributes its first value, or null if it has none, so
      /// the sequence can contain null items.
      /// </summary>
      public IEnumerable<FieldDefaultValue> EnumDefaultValues(MSNavEntityType entityType, EntityDetailLevel entityDetailLevel, Func<FieldDefaultInfo, bool> criteria)
      {
         if (_defaults == null)
            throw new Exception(string.Format("Unable to enumerate default values for {0}({1}) because _defaults hasn't been initialized for company \"{2}\".",
               entityType, entityDetailLevel, CompanyName));

         string entityTypeWithHeir = getEntityTypeWithDetailLevel(entityType, entityDetailLevel);

         var queriedDefs = _defaults.Where(d => d.EntityTypeWithHeir == entityTypeWithHeir)
            .Where(criteria);

         var result = queriedDefs.Select(d => d.SelectValue());

         return result;
      }

      // Materials use the posting-type Material default if available,
      // otherwise the posting-type Finished default if available

      public IEnumerable<FieldDefaultValue> EnumDefaultValues(MSNavEntityType entityType, EntityDetailLevel entityDetailLevel, ProductItemType itemType, Func<FieldDefaultInfo, bool> criteria)
      {
         if (_defaults == null)
            throw new Exception(string.Format("Unable to enumerate default values for {0}({1})/{2} because _defaults hasn't been initialized for company \"{3}\".",
               entityType, entityDetailLevel, itemType, CompanyName));

         string entityTypeWithHeir = getEntityTypeWithDetailLevel(entityType, entityDetailLevel);

         var queriedDefs = _defaults.Where(d => d.EntityTypeWithHeir == entityTypeWithHeir)
            .Where(criteria);

         // The item type is mapped anew for each matching default; a default with no value for
         // that posting type contributes null.
         var result = queriedDefs.Select(d => d.SelectValue(getPostingTypeFromItemType(itemType)));

         return result;
      }

      private static string getEntityTypeWithDetailLevel(MSNavEntityType entityType, EntityDetailLevel entityDetailLevel)
      {
         // For example, the detail level `Detail` on an entity type named Item yields
         // "Item/Child", and any other level yields just "Item".
         return entityType.ToString() + (entityDetailLevel == EntityDetailLevel.Detail ? "/Child" : string.Empty);
      }

      private static MSNavItemPostingType getPostingTypeFromItemType(ProductItemType productItemType)
      {
         // Only `ProductionOrderMaterial` maps to `Material`; every other item type maps to
         // `Finished`.
         return productItemType == ProductItemType.ProductionOrderMaterial ? MSNavItemPostingType.Material : MSNavItemPostingType.Finished;
      }

      /// <summary>
      /// Expects the content of the settings element without its root. Null or empty input yields
      /// an empty sequence. Malformed XML is logged and then rethrown.
      /// </summary>
      internal static IEnumerable<MSNavCompanySettings> FromCompanySettingsXml(string companySettingsInnerXml)
      {
         IEnumerable<MSNavCompanySettings> result;

         XElement rootElem = null;

         if (!string.IsNullOrEmpty(companySettingsInnerXml))
         {
            // The wrapper gives the fragment a single root, so sibling elements parse as one
            // document; "<company name="A"/><company name="B"/>" becomes a root with two children.
            string companySettingsXml = "<companySettings>" + companySettingsInnerXml + "</companySettings>";
            try
            {
               DiagLog.WriteIf(DiagCategory.Item, () => "Parsing Company Settings XML:\r\n" + Renlerio.Core.Utility.Xml.XmlCommon.FormatXml(companySettingsXml, false));
               rootElem = XElement.Parse(companySettingsXml);
            }
            catch (Exception ex)
            {
               Log.WriteException(ex, "Unable to parse company settings XML:\r\n\r\n" + Renlerio.Core.Utility.Xml.XmlCommon.FormatXml(companySettingsXml, false));
               // A bare `throw` keeps the original stack trace, so callers still receive the parse
               // error after it has been logged.
               throw;
            }
         }

         // A root that parsed but has no child elements, such as one holding only text, yields an
         // empty sequence.
         if (rootElem != null && rootElem.HasElements)
         {
            DiagLog.WriteIf(DiagCategory.Item, () => string.Format("Getting <{0}> elements", NodeName_company));
            var companyElems = rootElem.Elements(NodeName_company);
            DiagLog.WriteIf(DiagCategory.Item, () => string.Format("Got <{0}> elements: {1}", NodeName_company, companyElems.Count()));

            DiagLog.WriteIf(DiagCategory.Item, "Creating MSNavCompanySettings objects");
            // `Select` is deferred, so each enumeration of the result runs `FromXElement` again
            // and produces distinct settings objects.
            result = companyElems.Select(companyElem => FromXElement(companyElem));
         }
         else
         {
            result = Enumerable.Empty<MSNavCompanySettings>();
         }

         // If this lambda runs, `ToList` builds its own set of settings objects from the elements,
         // separate from any a caller gets by enumerating the result later.
         DiagLog.WriteIf(DiagCategory.Attention, () => "Company Settings:\r\n" + Diag.ObjectListInfo(result.ToList(), "   ", o => o.ToDebugString("          ")));

         return result;
      }

      /// <summary>
      /// `linePrefix` starts each top-level line and is added to the indentation of nested list
      /// entries, so the text can sit inside a larger listing; it begins with an empty line.
      /// </summary>
      public string ToDebugString(string linePrefix = "")
      {
         var text = new StringBuilder();
         text.AppendLine();
         text.AppendFormat("{0}CompanyName                     : {1}\r\n", linePrefix, Diag.StringInfo(CompanyName));
         text.AppendFormat("{0}CreateItemsForSalesLines        : {1}\r\n", linePrefix, Diag.ObjectInfo(CreateItemsForSalesLines));
         text.AppendFormat("{0}CreateItemVariantsForSalesLines : {1}\r\n", linePrefix, Diag.ObjectInfo(CreateItemVariantsForDetailLines));
         text.AppendFormat("{0}CreateItemsForBillOfMaterials   : {1}\r\n", linePrefix, Diag.ObjectInfo(CreateItemsForBillOfMaterials));
         text.AppendFormat("{0}IncludeItemBomProdOrder         : {1}\r\n", linePrefix, Diag.ObjectInfo(IncludeItemBomProdOrder));
         text.AppendFormat("{0}IncludeBomAsZeroItem            : {1}\r\n", linePrefix, Diag.ObjectInfo(IncludeBomAsZeroItem));
         text.AppendFormat("{0}CreateProdBomForAutoGenItems    : {1}\r\n", linePrefix, Diag.ObjectInfo(CreateProdBomForAutoGenItems));
         text.AppendFormat("{0}SuppressDefaultRoutingLine      : {1}\r\n", linePrefix, Diag.ObjectInfo(SuppressDefaultRoutingLine));
         text.AppendFormat("{0}InitialProdOrderStatus          : {1}\r\n", linePrefix, Diag.ObjectInfo(InitialProdOrderStatus, s => s.GetLogText()));
         text.AppendFormat("{0}ProtectedProdOrderStatuses      : {1}\r\n", linePrefix, Diag.ObjectListInfo(ProtectedProdOrderStatuses, linePrefix + "                              ", s => s.GetLogText()));
         text.AppendFormat("{0}_defaults                       : {1}", linePrefix, Diag.ObjectListInfo(_defaults, linePrefix + "                              ", d => d.ToDebugString()));
         return text.ToString();
      }

      internal static MSNavCompanySettings FromXElement(XElement companyElem)
      {
         var result = new MSNavCompanySettings();

         result.CompanyName = companyElem.Attr(AttrName_name);

         // Each flag becomes true only when its element exists and its text is "true" in any
         // letter case; a missing element leaves false, and text such as "1", "yes" or " true "
         // gives false.
         var createItemsForSalesLinesElem = companyElem.Element(NodeName_createItemsForSalesLines);
         if (createItemsForSalesLinesElem != null)
            result.CreateItemsForSalesLines = createItemsForSalesLinesElem.Value.ToLowerInvariant() == "true";

         // The element named createItemVariantsForSalesLines sets the property
         // `CreateItemVariantsForDetailLines`.
         var createItemVariantsForSalesLinesElem = companyElem.Element(NodeName_createItemVariantsForSalesLines);
         if (createItemVariantsForSalesLinesElem != null)
            result.CreateItemVariantsForDetailLines = createItemVariantsForSalesLinesElem.Value.ToLowerInvariant() == "true";

         var createItemsForBillOfMaterialsElem = companyElem.Element(NodeName_createItemsForBillOfMaterials);
         if (createItemsForBillOfMaterialsElem != null)
            result.CreateItemsForBillOfMaterials = createItemsForBillOfMaterialsElem.Value.ToLowerInvariant() == "true";

         var includeItemBomProdOrderElem = companyElem.Element(NodeName_includeItemBomProdOrder);
         if (includeItemBomProdOrderElem != null)
            result.IncludeItemBomProdOrder = includeItemBomProdOrderElem.Value.ToLowerInvariant() == "true";

         var includeBomAsZeroItemElem = companyElem.Element(NodeName_includeBomAsZeroItem);
         if (includeBomAsZeroItemElem != null)
            result.IncludeBomAsZeroItem = includeBomAsZeroItemElem.Value.ToLowerInvariant() == "true";

         var createProdBomForAutoGenItemsElem = companyElem.Element(NodeName_createProdBomForAutoGenItems);
         if (createProdBomForAutoGenItemsElem != null)
            result.CreateProdBomForAutoGenItems = createProdBomForAutoGenItemsElem.Value.ToLowerInvariant() == "true";

         var suppressDefaultRoutingLineElem = companyElem.Element(NodeName_suppressDefaultRoutingLine);
         if (suppressDefaultRoutingLineElem != null)
            result.SuppressDefaultRoutingLine = suppressDefaultRoutingLineElem.Value.ToLowerInvariant() == "true";

         var useRenlerioLineSequencingElem = companyElem.Element(NodeName_useRenlerioLineSequencing);
         if (useRenlerioLineSequencingElem != null)
            result.UseRenlerioLineSequencing = useRenlerioLineSequencingElem.Value.ToLowerInvariant() == "true";

         var initialProdOrderStatusElem = companyElem.Element(NodeName_initialProdOrderStatus);
         // The Planned status defined above is passed as the fallback when the company element has
         // no `initialProdOrderStatus` child.
         result.InitialProdOrderStatus = ProductionOrderStatus.FromElement(initialProdOrderStatusElem, DefaultInitialProdOrderStatus);

         var protectedProdOrderStatusesElem = companyElem.Element(NodeName_ProtectedProdOrderStatuses);
         // The statuses are read from `protectedProdOrderStatus` children of the
         // `protectedProdOrderStatuses` container.
         result.ProtectedProdOrderStatuses = ProductionOrderStatus.FromElementArray(protectedProdOrderStatusesElem, NodeName_ProtectedProdOrderStatus);

         var defaultsElem = companyElem.Element(NodeName_defaults);
         if (defaultsElem != null)
         {
            var defaultElems = defaultsElem.Elements(NodeName_default);
            // Each `<default>` becomes one `FieldDefaultInfo` in document order, and `ToArray`
            // evaluates them once.
            result._defaults = defaultElems.Select(d => FieldDefaultInfo.FromXElement(d)).ToArray();
         }
         else
            result._defaults = Array.Empty<FieldDefaultInfo>();
         
         return result;
      }

      #endregion Public Methods
   }
}
