/*
 * Defines the string IDs of the standard option properties, grouped into general, CRM and ERP
 * values, and answers two questions about an ID: whether it may be assigned and whether it may be
 * localized. The two answers come from separate lists with different matching rules. Assignment is
 * refused for a short list compared exactly. Localization is refused for a longer list held in a
 * case-insensitive hash set built from the public array.
 */
#nullable enable
using System;
using System.Collections.Generic;

namespace Renlerio.MPC.Common
{
    /// <summary>
    /// All members are const strings, so their values are copied into each referencing assembly at
    /// compile time; changing a value here reaches other assemblies only once they are rebuilt.
    /// </summary>
    public static class KnownProperty
    {
        public const string CatID = "CatID";
        public const string CatDesc = "CatDesc";
        public const string CatSeqNo = "CatSeqNo";
        public const string ChildBehavior = "ChildBehavior";
        public const string ChildSeriesModelList = "ChildSeriesModelList";
        public const string Description = "Description";
        public const string ExtPrice = "ExtPrice";
        public const string FilterFlag = "FilterFlag";
        public const string HostOptionID = "HostOptionID";
        public const string HasErrors = "HasErrors";

        public const string OptionIndex = "OptionIndex";
        public const string OptionDisplayState = "OptionDisplayState"; // DisplayState
        public const string ChildControlDisplayState = "ChildControlDisplayState";

        public const string Price = "Price";
        public const string Quantity = "Quantity";
        public const string RecordID = "RecordID";
        public const string RuleFlag = "RuleFlag";
        public const string SalesCode = "SalesCode";
        public const string SavedPrice = "SavedPrice";
        public const string SubCatID = "SubCatID";
        public const string SubCatDesc = "SubCatDesc";
        public const string SuperCatID = "SuperCatID";
        public const string SuperCatDesc = "SuperCatDesc";
        public const string ChildConfigID = "ChildConfigID";

        public const string RuntimeId = "RuntimeId";

        // CRM Information
        public const string CRM_Comment = "CRM_Comment";
        public const string CRM_CurrentCost = "CRM_CurrentCost";
        public const string CRM_Discount = "CRM_Discount";
        public const string CRM_Price = "CRM_Price";
        public const string CRM_ProductDesc = "CRM_ProductDesc";
        public const string CRM_ShipToLine1 = "CRM_ShipToLine1";
        public const string CRM_ShipToName = "CRM_ShipToName";
        public const string CRM_StdCost = "CRM_StdCost";
        public const string CRM_UOM = "CRM_UOM";

        // ERP Information
        public const string ERP_BOMAssy = "ERP_BOMAssy";
        public const string ERP_BOMCategory = "ERP_BOMCategory";
        public const string ERP_BOMConfigNo = "ERP_BOMConfigNo";
        public const string ERP_BOMGroup = "ERP_BOMGroup";
        public const string ERP_BOMId = "ERP_BOMId";
        public const string ERP_CategoryID = "ERP_CategoryID";
        public const string ERP_ConfigColor = "ERP_ConfigColor";
        public const string ERP_ConfigID = "ERP_ConfigID";
        public const string ERP_ConfigSiteID = "ERP_ConfigSiteID";
        public const string ERP_ConfigSize = "ERP_ConfigSize";
        public const string ERP_ConfigStyle = "ERP_ConfigStyle";
        public const string ERP_ConfigType = "ERP_ConfigType";
        public const string ERP_ConfigTypeBom = "ERP_ConfigTypeBom";
        public const string ERP_ConfigTypeRoute = "ERP_ConfigTypeRoute";
        public const string ERP_CostTemplate = "ERP_CostTemplate";
        public const string ERP_Depth = "ERP_Depth";
        public const string ERP_DueDate = "ERP_DueDate";
        public const string ERP_ExistsCheck = "ERP_ExistsCheck";
        public const string ERP_ExternalID = "ERP_ExternalID";
        public const string ERP_InternalID = "ERP_InternalID";
        public const string ERP_InventDimId = "ERP_InventDimId";
        public const string ERP_ItemNo = "ERP_ItemNo";
        public const string ERP_ItemNo2 = "ERP_ItemNo2";
        public const string ERP_LeanAllocKey = "ERP_LeanAllocKey";
        public const string ERP_LeanSchedGroupName = "ERP_LeanSchedGroupName";
        public const string ERP_LeanThroughput = "ERP_LeanThroughput";
        public const string ERP_LeanWorkCell = "ERP_LeanWorkCell";
        public const string ERP_Length = "ERP_Length";
        public const string ERP_MachineTime = "ERP_MachineTime";
        public const string ERP_MoveTime = "ERP_MoveTime";
        public const string ERP_Note = "ERP_Note";
        public const string ERP_ProductType = "ERP_ProductType";
        public const string ERP_RouteId = "ERP_RouteId";
        public const string ERP_RoutingName = "ERP_RoutingName";
        public const string ERP_RunRate = "ERP_RunRate";
        public const string ERP_ScrapPct = "ERP_ScrapPct";
        public const string ERP_SetupTime = "ERP_SetupTime";
        public const string ERP_SiteID = "ERP_SiteID";
        public const string ERP_Size = "ERP_Size";
        public const string ERP_Style = "ERP_Style";
        public const string ERP_TransType = "ERP_TransType";
        public const string ERP_Type = "ERP_Type";
        public const string ERP_UOM = "ERP_UOM";
        public const string ERP_VariantTechnology = "ERP_VariantTechnology";
        public const string ERP_Weight = "ERP_Weight";
        public const string ERP_Width = "ERP_Width";
        public const string ERP_WorkCenter = "ERP_WorkCenter";
        public const string ERP_BOMExistsCheck = "ERP_BOMExistsCheck";
        public const string ERP_RouteExistsCheck = "ERP_RouteExistsCheck";
        public const string ERP_AssemblyExistsCheck = "ERP_AssemblyExistsCheck";

        /// <summary>
        /// These two are absent from the no-localization list below, like Description, CatDesc,
        /// SubCatDesc, SuperCatDesc, CRM_Comment, CRM_ProductDesc and ERP_Note, so
        /// AllowsLocalization returns true for them.
        /// </summary>
        public const string LongDescription = "LongDescription";
        public const string OptionImage = "OptionImage";

        /// <summary>
        /// Returns false for the twelve IDs listed below, which are category, record, flag and
        /// computed price fields, and true for every other string, including IDs not declared in
        /// this class and null.
        /// </summary>
        internal static bool AllowsAssignment(string propId)
        {
            // The == operator compares ordinally and case-sensitively, so "CatID" is refused while
            // "catid" is allowed; AllowsLocalization ignores case instead, so there "catid" is
            // treated as CatID.
            if (propId == CatID ||
                propId == CatDesc ||
                propId == CatSeqNo ||
                propId == SubCatDesc ||
                propId == SuperCatID ||
                propId == SuperCatDesc ||
                propId == RecordID ||
                propId == RuleFlag ||
                propId == SavedPrice ||
                propId == HasErrors ||
                propId == FilterFlag ||
                propId == ExtPrice)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Some of the common props that came from runtime config data (especially those that aren't normally seen be end users).
        /// Note that this is needed _primarily_ to help our UI app determine which of these to mark as those that shouldn't be able to be localized
        /// </summary>
        private static readonly string[] _shouldNotBeLocalized = new[] {
            CatID,
            CatSeqNo,
            ChildBehavior,
            ChildSeriesModelList,
            ExtPrice,
            FilterFlag,
            HostOptionID,
            HasErrors,
            OptionIndex,
            OptionDisplayState,
            ChildControlDisplayState,
            Price,
            Quantity,
            RecordID,
            RuleFlag,
            SalesCode,
            SavedPrice,
            SubCatID,
            SuperCatID,
            ChildConfigID,
            RuntimeId,
            CRM_CurrentCost,
            CRM_Discount,
            CRM_Price,
            CRM_ShipToLine1,
            CRM_ShipToName,
            CRM_StdCost,
            CRM_UOM,
            ERP_BOMAssy,
            ERP_BOMCategory,
            ERP_BOMConfigNo,
            ERP_BOMGroup,
            ERP_BOMId,
            ERP_CategoryID,
            ERP_ConfigColor,
            ERP_ConfigID,
            ERP_ConfigSiteID,
            ERP_ConfigSize,
            ERP_ConfigStyle,
            ERP_ConfigType,
            ERP_ConfigTypeBom,
            ERP_ConfigTypeRoute,
            ERP_CostTemplate,
            ERP_Depth,
            ERP_DueDate,
            ERP_ExistsCheck,
            ERP_ExternalID,
            ERP_InternalID,
            ERP_InventDimId,
            ERP_ItemNo,
            ERP_ItemNo2,
            ERP_LeanAllocKey,
            ERP_LeanSchedGroupName,
            ERP_LeanThroughput,
            ERP_LeanWorkCell,
            ERP_Length,
            ERP_MachineTime,
            ERP_MoveTime,
            ERP_ProductType,
            ERP_RouteId,
            ERP_RoutingName,
            ERP_RunRate,
            ERP_ScrapPct,
            ERP_SetupTime,
            ERP_SiteID,
            ERP_Size,
            ERP_Style,
            ERP_TransType,
            ERP_Type,
            ERP_UOM,
            ERP_VariantTechnology,
            ERP_Weight,
            ERP_Width,
            ERP_WorkCenter,
            ERP_BOMExistsCheck,
            ERP_RouteExistsCheck,
            ERP_AssemblyExistsCheck,
        };

        /// <summary>
        /// Static field initializers run in textual order, so this set sees the filled array
        /// declared above; placing it before _shouldNotBeLocalized would pass null to the HashSet
        /// constructor and fail type initialization. OrdinalIgnoreCase makes lookups match
        /// regardless of letter case.
        /// </summary>
        private static readonly HashSet<string> _shouldNotBeLocalizedHashSet = new HashSet<string>(_shouldNotBeLocalized, StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Returns the backing array itself rather than a copy, so a caller can change its
        /// elements; the hash set was filled once at type initialization and does not follow such
        /// changes.
        /// </summary>
        public static string[] ShouldNotBeLocalized => _shouldNotBeLocalized;

        /// <summary>
        /// Returns false only when propId matches a no-localization entry ignoring case, so
        /// "erp_itemno" matches ERP_ItemNo; an ID not in the list, such as Description or a custom
        /// property name, is localizable.
        /// </summary>
        internal static bool AllowsLocalization(string propId)
        {
            return !_shouldNotBeLocalizedHashSet.Contains(propId);
        }
    }
}
