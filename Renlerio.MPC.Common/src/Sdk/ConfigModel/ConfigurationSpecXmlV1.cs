/*
 * Central list of the element and attribute names of version 1 configuration XML, kept as
 * constants so readers and writers spell them the same way. XML names are case-sensitive, so
 * mixed-case entries such as runtimeInfo, runtimeId and isTzi must be matched exactly.
 */
namespace Renlerio.MPC.Common.Sdk.ConfigModel
{
    /// <summary>
    /// Element and attribute names of the version 1 configuration XML
    /// </summary>
    internal static class ConfigurationSpecXmlV1
    {
        /// <summary>
        /// The line-item root and the outer root have separate constants: this one and
        /// ElemOuterRoot further down.
        /// </summary>
        internal const string ElemRoot = "lineitem";
        internal const string ElemLineItemHostHeader = "lineitemhostheader";
        internal const string ElemSummary = "summary";
        internal const string ElemSeriesDesc = "seriesdesc";
        internal const string ElemModelDesc = "modeldesc";
        internal const string ElemLabels = "labels";
        internal const string ElemLabel = "label";
        internal const string ElemCategory = "category";
        internal const string ElemOption = "option";
        internal const string ElemProperty = "property";
        internal const string ElemChildConfigs = "childconfigs";
        internal const string ElemDescription = "description";
        internal const string ElemUnitPrice = "unitprice";
        internal const string ElemQuantity = "quantity";
        /// <summary>
        /// These names cover runtime option data, whose model in IRuntimeOptionData has columns,
        /// per-option values and deleted options.
        /// </summary>
        internal const string ElemRuntimeInfo = "runtimeInfo";
        internal const string ElemColumns = "columns";
        internal const string ElemColumn = "column";
        internal const string ElemRuntimeValues = "runtimeValues";
        internal const string ElemValue = "value";
        internal const string ElemDeletedOptions = "deletedOptions";
        internal const string ElemOpt = "opt";
        internal const string ElemOuterRoot = "mpcconfiguration";
        internal const string ElemHostHeader = "hostheader";

        /// <summary>
        /// Attribute names; apart from runtimeId and isTzi, all are lower case.
        /// </summary>
        internal const string AttribId = "id";
        internal const string AttribSeriesId = "seriesid";
        internal const string AttribModelId = "modelid";
        internal const string AttribModelVariantId = "modelvariantid";
        internal const string AttribPriceListId = "pricelistid";
        internal const string AttribRevision = "revision";
        internal const string AttribHasErrors = "haserrors";
        internal const string AttribIsDraft = "isdraft";
        /// <summary>
        /// Named "islocked" even though IConfiguration exposes a ConfigLockState rather than a
        /// bool.
        /// </summary>
        internal const string AttribIsLocked = "islocked";
        internal const string AttribForwardState = "forwardstate";
        internal const string AttribCreatedOn = "createdon";
        internal const string AttribModifiedOn = "modifiedon";
        /// <summary>
        /// The constant's name and its value differ: CalcConfigurationDate is written under
        /// "origconfigurationdate", so search by the value when matching existing XML.
        /// </summary>
        internal const string AttribCalcConfigurationDate = "origconfigurationdate";
        internal const string AttribUserConfigurationDate = "userconfigurationdate";
        internal const string AttribRuntimeId = "runtimeId";
        internal const string AttribChildConfigId = "childconfigid";
        internal const string AttribRid = "rid";
        internal const string AttribBomUsage = "usage";
        internal const string AttribBomLinkToParentOption = "linktoparentoption";
        internal const string AttribBomAssy = "assy";
        internal const string AttribBomSeq = "bomseq";
        internal const string AttribIsNull = "isnull";
        internal const string AttribHide = "hide";
        internal const string AttribIsConfigurable = "isconfigurable";
        internal const string AttribIsOverridden = "isoverridden";
        internal const string AttribParentConfigId = "parentconfigid";
        internal const string AttribCatSeqNo = "catseqno";
        internal const string AttribRequired = "required";
        internal const string AttribIsTzi = "isTzi";
    }
}
