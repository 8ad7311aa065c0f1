/*
 * Gathers a long list of named string constants, each holding an upper-case token such as
 * "BT_OP_SV" that usually differs in spelling from the C# name that refers to it. The constants
 * are grouped by screen or feature, and within most groups the values share a prefix. Button
 * entries mostly come in pairs: a text token and a tooltip token with matching endings. No method
 * or state lives here; the class only supplies names for these values.
 */
#pragma warning disable 219, 162

using System.Diagnostics.CodeAnalysis;

using Renlerio.Core.Utility;


namespace Renlerio.MPC.Common.Web
{
    /// <summary>
    /// Being static with only const members, the class has no instances and no runtime state. Each
    /// constant is a compile-time value, so it can appear in switch case labels and attribute
    /// arguments. An assembly that references one keeps its own copy of the value until that
    /// assembly is rebuilt.
    /// </summary>
    public static class ClientStrings
    {
        /// <summary>
        /// Both window title values start WINDOWTITLE_ followed by the upper-cased last word of the
        /// name.
        /// </summary>
        public const string WindowTitle_Config = "WINDOWTITLE_CONFIG";
        public const string WindowTitle_Copy = "WINDOWTITLE_COPY";

        /// <summary>
        /// Each of the four About_ values is simply its name upper-cased, so About_Licensed_To
        /// gives ABOUT_LICENSED_TO and About_IPAddress gives ABOUT_IPADDRESS.
        /// </summary>
        public const string About_Licensed_To = "ABOUT_LICENSED_TO";
        public const string About_Version = "ABOUT_VERSION";
        public const string About_User = "ABOUT_USER";
        public const string About_IPAddress = "ABOUT_IPADDRESS";

        /// <summary>
        /// Dialog title tokens share the DLG_TITLE_ prefix. Their endings QV and BV here, and RC
        /// just below, are the same endings used by the BT_OP_QV, BT_OP_BV and BT_RC_ button
        /// tokens.
        /// </summary>
        public const string QuickView_Title = "DLG_TITLE_QV";
        public const string BomView_Title = "DLG_TITLE_BV";

        public const string Recalculate_Title = "DLG_TITLE_RC";

        /// <summary>
        /// Button tokens come in pairs: the text value starts BT_ and its tooltip partner starts
        /// TT_ with the rest identical, so BT_RC_CL pairs with TT_RC_CL.
        /// </summary>
        public const string BtnText_Recalculate = "BT_RC_RC";
        public const string BtnToolTip_Recalculate = "TT_RC_RC";
        public const string BtnText_CloseRecalculate = "BT_RC_CL";
        public const string BtnToolTip_CloseRecalculate = "TT_RC_CL";

        /// <summary>
        /// The heading and description use RC_ directly, without the BT_/TT_ form. The move,
        /// auto-fix and ignore buttons after them keep the paired BT_RC_/TT_RC_ scheme.
        /// </summary>
        public const string Recalculate_Heading = "RC_TITLE";
        public const string Recalculate_Description = "RC_DESC";
        public const string BtnText_MoveUp = "BT_RC_MU";
        public const string BtnToolTip_MoveUp = "TT_RC_MU";
        /// <summary>
        /// The text constant for moving down is named BtnText_Move_Down while its tooltip partner
        /// is BtnToolTip_MoveDown, so references must use each name exactly as declared.
        /// </summary>
        public const string BtnText_Move_Down = "BT_RC_MD";
        public const string BtnToolTip_MoveDown = "TT_RC_MD";
        public const string BtnText_AutoFix = "BT_RC_AF";
        public const string BtnToolTip_AutoFix = "TT_RC_AF";
        public const string BtnText_IgnoreMissing = "BT_RC_IM";
        public const string BtnToolTip_IgnoreMissing = "TT_RC_IM";
        
        /// <summary>
        /// Error tokens here all begin RC_ERR_. The five in this block add CRM_ and then the rest
        /// of the name, split at word breaks and upper-cased, as in RC_ERR_CRM_USER_ID for
        /// RecalculateError_CrmUserId.
        /// </summary>
        public const string RecalculateError_CrmCredentials = "RC_ERR_CRM_CREDS";
        public const string RecalculateError_CrmOrgName = "RC_ERR_CRM_ORG_NAME";
        public const string RecalculateError_CrmUserId = "RC_ERR_CRM_USER_ID";
        public const string RecalculateError_CrmEntityName = "RC_ERR_CRM_ENTITY_NAME";
        public const string RecalculateError_CrmEntityId = "RC_ERR_CRM_ENTITY_ID";

        /// <summary>
        /// The Nav block mirrors the Crm one but has no user-id entry. InvalidLineId sits in this
        /// block, yet its value carries no NAV_ part.
        /// </summary>
        public const string RecalculateError_NavCredentials = "RC_ERR_NAV_CREDS";
        public const string RecalculateError_NavOrgName = "RC_ERR_NAV_ORG_NAME";
        public const string RecalculateError_NavEntityName = "RC_ERR_NAV_ENTITY_NAME";
        public const string RecalculateError_NavEntityId = "RC_ERR_NAV_ENTITY_ID";
        public const string RecalculateError_InvalidLineId = "RC_ERR_LINE_ID";

        /// <summary>
        /// Connection, integration-target, general and compatibility-fix failures, all still under
        /// RC_ERR_.
        /// </summary>
        public const string RecalculateError_CannotConnect = "RC_ERR_CANNOT_CONNECT";
        public const string RecalculateError_IntegrationTarget = "RC_ERR_INTEGRATIONTARGET";
        public const string RecalculateError_General = "RC_ERR_GENERAL";
        public const string RecalculateError_FixCompatFail = "RC_ERR_FIX_COMPAT_FAIL";

        /// <summary>
        /// Saving, request, price-list and service-communication failures continue the RC_ERR_
        /// prefix.
        /// </summary>
        public const string RecalculateError_ErrorSaving = "RC_ERR_SAVE";
        public const string RecalculateError_RequestGeneral = "RC_ERR_REQUEST_GENERAL";
        public const string RecalculateError_UnresolvedPriceList = "RC_ERR_UNRESOVED_PRICELIST";
        public const string RecalculateError_SvcCommunication = "RC_ERR_SVC_COMM";


        /// <summary>
        /// These three values start RC_, but they don't always track their names word for word.
        /// Recalculate_ResetPromptMessage holds RC_WRN_UNLOAD, so search by value when tracing
        /// where a token is used.
        /// </summary>
        public const string Recalculate_NoConfig = "RC_NOCONFIG";
        public const string Recalculate_ResetPromptMessage = "RC_WRN_UNLOAD";
        public const string Recalculate_ErrorsNotFixed = "RC_ERR_NOT_FIXED";

        /// <summary>
        /// The access-denied title and body are named with Recalculate_, yet their values carry no
        /// RC_ part. The read-only entry after them does carry RC_.
        /// </summary>
        public const string Recalculate_AccessDeniedTitle = "ACCESSDENIED_TITLE";
        public const string Recalculate_AccessDeniedBody = "ACCESSDENIED_BODY";
        public const string Recalculate_ConfigReadOnly = "RC_CONFIGREADONLY";

        /// <summary>
        /// Licensing tokens share LIC_, and each value is that prefix plus the upper-cased last
        /// word of the name.
        /// </summary>
        public const string Licensing_Edition = "LIC_EDITION";
        public const string Licensing_Count = "LIC_COUNT";
        public const string Licensing_Actual = "LIC_ACTUAL";
        public const string Licensing_Violation = "LIC_VIOLATION";

        /// <summary>
        /// These general tooltip values are their names upper-cased, as in TOOLTIP_NOTSELECTED.
        /// </summary>
        public const string ToolTip_NotSelected = "TOOLTIP_NOTSELECTED";
        public const string ToolTip_None = "TOOLTIP_NONE";
        public const string ToolTip_Error = "TOOLTIP_ERROR";
        
        /// <summary>
        /// The back button uses BT_BACK/TT_BACK with no area segment. The add-config, close and
        /// compare buttons after it use the BT_LI_/TT_LI_ form.
        /// </summary>
        public const string BtnText_Back = "BT_BACK";
        public const string BtnToolTip_Back = "TT_BACK";
        public const string BtnText_AddConfig = "BT_LI_AC";
        public const string BtnToolTip_AddConfig = "TT_LI_AC";
        public const string BtnText_Close = "BT_LI_CL";
        public const string BtnToolTip_Close = "TT_LI_CL";
        public const string BtnText_Compare = "BT_LI_CA";
        public const string BtnToolTip_Compare = "TT_LI_CP";

        /// <summary>
        /// The largest button block uses BT_OP_/TT_OP_ pairs, and some longer endings build on
        /// shorter ones. The return-to-parent and return-to-root tokens extend the CloseNoSave
        /// value BT_OP_CL with _CH and _CH1.
        /// </summary>
        public const string BtnText_CloseNoSave = "BT_OP_CL";
        public const string BtnToolTip_CloseNoSave = "TT_OP_CL";
        public const string BtnText_ReturnToParent = "BT_OP_CL_CH";
        public const string BtnToolTip_ReturnToParent = "TT_OP_CL_CH";
        public const string BtnText_ReturnToRoot = "BT_OP_CL_CH1";
        public const string BtnToolTip_ReturnToRoot = "TT_OP_CL_CH1";
        /// <summary>
        /// Several entries in this block are tooltips with no BtnText_ counterpart in this class:
        /// this one and the draft-lock, back-line-item, compare-to-saved and settings tooltips.
        /// </summary>
        public const string BtnToolTip_DisplayMessages = "TT_OP_MS";
        public const string BtnText_FixErrors = "BT_OP_FE";
        public const string BtnToolTip_FixErrors = "TT_OP_FE";

        public const string BtnText_Print = "BT_OP_PR";
        public const string BtnToolTip_Print = "TT_OP_PR";
        public const string BtnText_QuickView = "BT_OP_QV";
        public const string BtnText_BomView = "BT_OP_BV";
        public const string BtnToolTip_QuickView = "TT_OP_QV";
        public const string BtnToolTip_BomView = "TT_OP_BV";
        public const string BtnText_Undo = "BT_OP_UN";
        public const string BtnToolTip_Undo = "TT_OP_UN";
        public const string BtnText_Reset = "BT_OP_RS";
        public const string BtnToolTip_Reset = "TT_OP_RS";
        public const string BtnText_Draft = "BT_OP_DF";
        public const string BtnToolTip_Draft = "TT_OP_DF";
        public const string BtnToolTip_DraftLock = "TT_OP_DL";
        public const string BtnText_Save = "BT_OP_SV";
        public const string BtnToolTip_Save = "TT_OP_SV";
		public const string BtnText_SaveAndHome = "BT_OP_SH";
        public const string BtnToolTip_SaveAndHome = "TT_OP_SH";
        public const string BtnText_SaveAndClose = "BT_OP_SC";
        public const string BtnToolTip_SaveAndClose = "TT_OP_SC";
        public const string BtnText_SaveAndDuplicate = "BT_OP_SD";
        public const string BtnToolTip_SaveAndDuplicate = "TT_OP_SD";
        public const string BtnText_SaveFromChild = "BT_OP_SFC";
        public const string BtnToolTip_SaveFromChild = "TT_OP_SFC";
        public const string BtnText_Sort = "BT_OP_SO";
        public const string BtnToolTip_Sort = "TT_OP_SO";
        public const string BtnText_GlobalPopup = "BT_OP_GP";
        public const string BtnToolTip_GlobalPopup = "TT_OP_GP";
        public const string BtnText_Validate = "BT_OP_VAL";
        public const string BtnToolTip_Validate = "TT_OP_VAL";
        /// <summary>
        /// TT_BACK_LI extends the plain TT_BACK token above rather than following the TT_OP_ form.
        /// </summary>
        public const string BtnToolTip_Back_LineItem = "TT_BACK_LI";
        public const string BtnToolTip_CompareToSaved = "TT_OP_CP";
        public const string BtnText_Feedback = "BT_OP_FB";
        public const string BtnToolTip_Feedback = "TT_OP_FB";
        public const string BtnText_Home = "BT_OP_HM";
        public const string BtnToolTip_Home = "TT_OP_HM";
        public const string BtnText_ConfigHierarchy = "BT_OP_CH";
        public const string BtnToolTip_ConfigHierarchy = "TT_OP_CH";
        public const string BtnText_ConfigImport = "BT_OP_CI";
        public const string BtnToolTip_ConfigImport = "TT_OP_CI";
        public const string BtnToolTip_Settings = "TT_OP_ST";

        /// <summary>
        /// Category tooltips use a bare TT_ prefix with short endings. Pop-out and pop-out-dock
        /// differ only in their last letter, TT_PO versus TT_PD.
        /// </summary>
        public const string CatToolTip_Help = "TT_HELP";
        public const string CatToolTip_HideShow = "TT_HS";
        public const string CatToolTip_PopOut = "TT_PO";
        public const string CatToolTip_PopOutDock = "TT_PD";
        public const string CatToolTip_Pin = "TT_PIN";
        public const string CatToolTip_Unpin = "TT_UNPIN";
        public const string CatToolTip_ActionMenu = "TT_AM";
        
        /// <summary>
        /// The action-menu tokens use AM_, and reset-props is the only one whose ending is a whole
        /// word, AM_RESET.
        /// </summary>
        public const string CatActMenu_HideShow = "AM_HS";
        public const string CatActMenu_PopOutPopDock = "AM_POPD";
        public const string CatActMenu_PopOutMergeWith = "AM_POMW";
        public const string CatActMenu_ResetProps = "AM_RESET";
        
        /// <summary>
        /// The web upload button pairs BT_CT_ with TT_CT_ rather than using the BT_OP_ form. The
        /// saving transition token that follows it uses TRANS_.
        /// </summary>
        public const string BtnText_WebUpload = "BT_CT_WUP";
        public const string BtnToolTip_WebUpload = "TT_CT_WUP";
        public const string Transition_Saving = "TRANS_SAVE";
        /// <summary>
        /// Uploader tokens start WUP_ and then MSG_, WRN_ or ERR_, matching the Msg, Wrn or Err
        /// part of each constant's name.
        /// </summary>
        public const string WebUploader_Msg_DefaultOption = "WUP_MSG_DEFOPT";
        public const string WebUploader_Wrn_SpreadSizeMismatch = "WUP_WRN_BADFILESIZE";
        public const string WebUploader_Wrn_ColNotMapped = "WUP_WRN_COLNOTMAPPED";
        public const string WebUploader_Wrn_BadSourceType = "WUP_WRN_BADSRCTYPE";
        public const string WebUploader_Wrn_PropNotFound = "WUP_WRN_PROPNOTFOUND";

        /// <summary>
        /// Uploader error tokens. The bad-option-spec entry at the end of this block is a warning
        /// by both name and value, although it sits among the errors.
        /// </summary>
        public const string WebUploader_Err_NoDefinition = "WUP_ERR_NODEF";
        public const string WebUploader_Err_NoIdMapping = "WUP_ERR_NOIDMAP";
        public const string WebUploader_Err_CannotImportData = "WUP_ERR_CANNOTIMPORT";
        public const string WebUploader_Wrn_BadOptionSpec = "WUP_WRN_BADOPTSPEC";

        /// <summary>
        /// Compare labels use CP_, the same ending the compare tooltips carry in TT_LI_CP and
        /// TT_OP_CP.
        /// </summary>
        public const string Compare_Text_InitConfig = "CP_INITCONFIG";
        public const string Compare_Text_CurrentConfig = "CP_CURRCONFIG";

        /// <summary>
        /// Its name calls this a link, yet its value takes the BT_ form used by button texts, with
        /// an SS_ segment.
        /// </summary>
        public const string Snapshot_Link_Discard = "BT_SS_DS";
		
		public const string NoneOption = "NONE_OPTION";

		/// <summary>
		/// Toolbar and state captions end in _CAP. The series-model separator has its own
		/// SERIES_MODEL_SEP token alongside the two captions.
		/// </summary>
		public const string SeriesToolbarCaption = "SERIES_CAP";
		public const string ModelToolbarCaption = "MODEL_CAP";
		public const string SeriesModelToolbarSeparator = "SERIES_MODEL_SEP";
		public const string ReadOnlyCaption = "READONLY_CAP";
		public const string LockedCaption = "LOCKED_CAP";
		public const string AccessDeniedCaption = "ACCESSDENIED_CAP";
		public const string GhostedPrompt = "GHOSTPROMPT";
		/// <summary>
		/// General messages use GEN_MSG_ and warnings use GEN_WRN_. Locking has four separate
		/// warning tokens: locked, locked by, pending lock and locked by another user.
		/// </summary>
		public const string CannotViewConfigMessage = "GEN_MSG_CANNOTVIEWCONFIG";
		public const string PublishRequiredMessage = "GEN_MSG_PUBREQUIRED";
		public const string GenericPublishRequiredMessage = "GEN_MSG_GENPUBREQUIRED";
        public const string UnresolvedPriceListMessage = "GEN_MSG_LINOPRICELIST";
		public const string DraftWarningMessage = "GEN_WRN_DRAFT";
		public const string LockedWarningMessage = "GEN_WRN_LOCKED";
		public const string LockedByWarningMessage = "GEN_WRN_LOCKEDBY";
		public const string CannotConfigure = "GEN_WRN_CANNOTCONFIGURE";
		public const string ModelUnavailableByDate = "GEN_WRN_MODELUNAVAILBYDATE";
		public const string PendingLockWarningMessage = "GEN_WRN_PENDINGLOCK";
		public const string LockedByAnotherUserWarningMessage = "GEN_WRN_LOCKEDBYOTHER";
		public const string SnapshotExistsMessage = "GEN_MSG_SNAPSHOT";
		public const string CategoryNotFound = "GET_ERR_CAT_NOT_FOUND";
		public const string OverviewTooltip = "GEN_MSG_OVERVIEW";

		/// <summary>
		/// Picker tokens start PK_, and the navigation tooltips add TT_NAV. The items and pages
		/// counts each have an _UNK variant, and items also has a no-records variant.
		/// </summary>
		public const string Picker_Tooltip_NavLast = "PK_TT_NAVLAST";
		public const string Picker_Tooltip_NavNext = "PK_TT_NAVNEXT";
		public const string Picker_Tooltip_NavPrev = "PK_TT_NAVPREV";
		public const string Picker_Tooltip_NavFirst = "PK_TT_NAVFIRST";
		public const string Picker_Tooltip_NavPage = "PK_TT_NAVPAGE";
		public const string Picker_Filtered = "PK_FILTERED";
		public const string Picker_Items = "PK_ITEMS";
		public const string Picker_Items_Unknown = "PK_ITEMS_UNK";
		public const string Picker_Items_NoRecords = "PK_ITEMS_NOREC";
		public const string Picker_Pages = "PK_PAGES";
		public const string Picker_Pages_Unknown = "PK_PAGES_UNK";
		public const string Picker_EmptyDesc = "PK_EMPTY_DESC";

		/// <summary>
		/// Config line selector tokens use CLS_; the third value shortens its name to
		/// CLS_NO_SEL_OVR.
		/// </summary>
		public const string ConfigLineSelector_Invalid = "CLS_INVALID";
		public const string ConfigLineSelector_NotFound = "CLS_NOTFOUND";
		public const string ConfigLineSelector_Cannot_Select_Overwritten = "CLS_NO_SEL_OVR";

		/// <summary>
		/// These two stand alone. The action-message value starts ACTION_MESSAGES_ even though its
		/// constant is named Message_NoMessages.
		/// </summary>
		public const string Search_NoResults = "SEARCH_NO_RESULTS";

		public const string Message_NoMessages = "ACTION_MESSAGES_NOMESSAGES";

		/// <summary>
		/// Error tokens mostly use ERROR_, but the standard-message and the two browser entries use
		/// the shorter ER_. The browser-agent value extends the browser one with _AGENT.
		/// </summary>
		public const string Error_Offline = "ERROR_OFFLINE";
		public const string Error_Maintenance = "ERROR_MAINTENANCE";
        public const string Error_Svc_Disabled = "ERROR_SVC_DISABLED";
		public const string Error_StandardMessage = "ER_STANDARD";
        public const string Error_UnsupportedBrowser = "ER_BROWSER";
        public const string Error_UnsupportedBrowser_Agent = "ER_BROWSER_AGENT";
		public const string Error_ContactAdmin = "ERROR_ADMIN_ASSIST";
		public const string Error_NotAvailable = "ERROR_NOT_AVAILABLE";
		/// <summary>
		/// Most tokens from here to the import-config entry begin ERROR_FAIL_. The empty-picker and
		/// diagnostic-banner entries between them use ERROR_ alone, and ModelVariantPicker becomes
		/// VARIANTPICKER.
		/// </summary>
		public const string Error_UnableToDisplayCompare = "ERROR_FAIL_COMPARE";
		public const string Error_UnableToDisplayOptPicker = "ERROR_FAIL_OPTPICKER";
		public const string Error_UnableToDisplayListPicker = "ERROR_FAIL_LISTPICKER";
		public const string Error_UnableToDisplayInputHelper = "ERROR_FAIL_INPUTHELPER";
		public const string Error_UnableToDisplayModelVariantPicker = "ERROR_FAIL_VARIANTPICKER";
		public const string Error_UnableToDisplayConfigPicker = "ERROR_FAIL_CONFIGPICKER";
		public const string Error_UnableToProcessSelections = "ERROR_FAIL_SELECTIONS";
		public const string Error_EmptyPicker = "ERROR_EMPTY_PICKER";
		public const string Error_DiagErrorBanner = "ERROR_DIAGERROR_BANNER";
		public const string Error_FailSave = "ERROR_FAIL_SAVE";
		public const string Error_FailLoadConfig = "ERROR_FAIL_LOADCONFIG";
		public const string Error_FailImportConfig = "ERROR_FAIL_IMPORTCONFIG";
		/// <summary>
		/// The remaining error tokens use ERROR_ with the condition spelled out in words, such as
		/// ERROR_NO_LOAD_NO_CREATE.
		/// </summary>
		public const string Error_Import_Too_Deep = "ERROR_IMPORT_TOO_DEEP";
		public const string Error_CannotAddLineItem = "ERROR_CANNOT_ADD_LINEITEM";
		public const string Error_CannotChangeDate = "ERROR_CANNOT_CHANGE_DATE";
		public const string Error_InvalidState = "ERROR_INVALID_STATE";
		public const string Error_NoLoadedConfigAndCannotCreate = "ERROR_NO_LOAD_NO_CREATE";


		/// <summary>
		/// Parse messages come as a header token and two with-category variants; the second variant
		/// adds OPT to match CategoryOption in its name.
		/// </summary>
		public const string Message_MissingOptions = "GEN_MSG_MISSINGOPT";
		public const string Message_BadParseHeader = "GEN_MSG_BADPARSEHEADER";
		public const string Message_BadParseWithCategory = "GEN_MSG_BADPARSEWITHCAT";
		public const string Message_BadParseWithCategoryOption  = "GEN_MSG_BADPARSEWITHCATOPT";

		public const string QuickView_CannotLoad = "QV_CANNOTLOAD";

		public const string Caption_ErrorDesc = "GEN_CAP_ERRORDESC";

		/// <summary>
		/// Rule header tokens are RUL_HDR_ plus a three-letter code that repeats the end of the
		/// constant name exactly, so Rule_Header_DLK holds RUL_HDR_DLK. There are twelve codes.
		/// </summary>
		public const string Rule_Header_ADD = "RUL_HDR_ADD";
		public const string Rule_Header_DEL = "RUL_HDR_DEL";
		public const string Rule_Header_EXC = "RUL_HDR_EXC";
		public const string Rule_Header_REQ = "RUL_HDR_REQ";
		public const string Rule_Header_ERR = "RUL_HDR_ERR";
		public const string Rule_Header_INF = "RUL_HDR_INF";
		public const string Rule_Header_DLK = "RUL_HDR_DLK";
		public const string Rule_Header_SUG = "RUL_HDR_SUG";
		public const string Rule_Header_UNK = "RUL_HDR_UNK";
		public const string Rule_Header_DEF = "RUL_HDR_DEF";
		public const string Rule_Header_SET = "RUL_HDR_SET";
		public const string Rule_Header_PAR = "RUL_HDR_PAR";

		/// <summary>
		/// Rule text tokens use RUL_TXT_ with the same codes, but only ten of the twelve header
		/// codes appear here; SET and PAR have no text token.
		/// </summary>
		public const string Rule_Text_ADD = "RUL_TXT_ADD";
		public const string Rule_Text_DEL = "RUL_TXT_DEL";
		public const string Rule_Text_EXC = "RUL_TXT_EXC";
		public const string Rule_Text_REQ = "RUL_TXT_REQ";
		public const string Rule_Text_ERR = "RUL_TXT_ERR";
		public const string Rule_Text_INF = "RUL_TXT_INF";
		public const string Rule_Text_DLK = "RUL_TXT_DLK";
		public const string Rule_Text_SUG = "RUL_TXT_SUG";
		public const string Rule_Text_UNK = "RUL_TXT_UNK";
		public const string Rule_Text_DEF = "RUL_TXT_DEF";
		
		/// <summary>
		/// Recommendation messages come in three counts for each direction. The Zero, One and Mult
		/// names end their values in 00, 01 and 02, and the unrecommended set inserts UN before
		/// REC.
		/// </summary>
		public const string Rule_Msg_RecommendedZero = "RUL_MSG_REC00";
		public const string Rule_Msg_RecommendedOne = "RUL_MSG_REC01";
		public const string Rule_Msg_RecommendedMult = "RUL_MSG_REC02";
		public const string Rule_Msg_UnrecommendedZero = "RUL_MSG_UNREC00";
		public const string Rule_Msg_UnrecommendedOne = "RUL_MSG_UNREC01";
		public const string Rule_Msg_UnrecommendedMult = "RUL_MSG_UNREC02";

		/// <summary>
		/// Rule set tokens reuse the REC00, REC01 and REC02 endings for the zero, one and multi
		/// cases. Reset, new-value and default-value use word endings instead.
		/// </summary>
		public const string Rule_Set_ResetToDefault = "RUL_SET_RESET";
		public const string Rule_Set_SetZero = "RUL_SET_REC00";
		public const string Rule_Set_SetOne = "RUL_SET_REC01";
		public const string Rule_Set_SetMulti = "RUL_SET_REC02";
		public const string Rule_Set_NewValue = "RUL_SET_NEWVAL";
		public const string Rule_Set_DefaultVal = "RUL_SET_DEFAULTVAL";

		/// <summary>
		/// Category suggestion and removal tokens use RUL_CAT_, while the matching suggest-add and
		/// suggest-remove messages use RUL_MSG_SUG_.
		/// </summary>
		public const string Rule_CategorySuggestion = "RUL_CAT_SUG";
		public const string Rule_CategoryRemoval = "RUL_CAT_REM";
		public const string Rule_Msg_SuggestAdd = "RUL_MSG_SUG_ADD";
		public const string Rule_Msg_SuggestRem = "RUL_MSG_SUG_REM";

		/// <summary>
		/// The two required-rule messages differ only by their numeric suffix, 01 and 02.
		/// </summary>
		public const string Rule_Msg_Required01 = "RUL_MSG_REQ01";
		public const string Rule_Msg_Required02 = "RUL_MSG_REQ02";
				
		/// <summary>
		/// Line-item control tokens use CTL_. Each of the nine actions has a tooltip constant whose
		/// value is the action's value plus _TT, so CTL_QVLINEITEM pairs with CTL_QVLINEITEM_TT.
		/// </summary>
		public const string Control_EditLineItem = "CTL_EDITLINEITEM";
		public const string Control_ViewLineItem = "CTL_VIEWLINEITEM";
		public const string Control_DeleteLineItem = "CTL_DELLINEITEM";
		public const string Control_DuplicateLineItem = "CTL_DUPLINEITEM";
		public const string Control_DuplicateLineItemEdit = "CTL_DUPLINEITEMEDIT";
		public const string Control_QuickViewLineItem = "CTL_QVLINEITEM";
		public const string Control_ImportLineItem = "CTL_IMPORTLINEITEM";
		public const string Control_BomViewLineItem = "CTL_BVLINEITEM";
		public const string Control_ModelVariants = "CTL_MODELVARIANTS";
		public const string Control_EditLineItem_Tooltip = "CTL_EDITLINEITEM_TT";
		public const string Control_ViewLineItem_Tooltip = "CTL_VIEWLINEITEM_TT";
		public const string Control_DeleteLineItem_Tooltip = "CTL_DELLINEITEM_TT";
		public const string Control_DuplicateLineItem_Tooltip = "CTL_DUPLINEITEM_TT";
		public const string Control_DuplicateLineItemEdit_Tooltip = "CTL_DUPLINEITEMEDIT_TT";
		public const string Control_QuickViewLineItem_Tooltip = "CTL_QVLINEITEM_TT";
		public const string Control_ImportLineItem_Tooltip = "CTL_IMPORTLINEITEM_TT";
		public const string Control_BomViewLineItem_Tooltip = "CTL_BVLINEITEM_TT";
		public const string Control_ModelVariants_Tooltip = "CTL_MODELVARIANTS_TT";

		/// <summary>
		/// Option and combo-box control tokens, also under CTL_. The combo-box entries add CBO_,
		/// and the line-item selector tooltip ends in _TT like the pairs above.
		/// </summary>
		public const string Control_CMSSelect = "CTL_CMSSELECT";
		public const string Control_AddOption = "CTL_ADDOPTION";
		public const string Control_NoSubCatHeading = "CTL_NOSUBCATHEADING";
		public const string Control_ComboBox_NoSel =  "CTL_CBO_NOSEL";
		public const string Control_ComboBox_AllSubCategories = "CTL_CBO_ALLSUBCATS";
		public const string Control_OptionInfo = "CTL_OPTIONINFO";
		public const string Control_CloneOption = "CTL_CLONEOPTION";
		public const string Control_AddNewOption = "CTL_ADDNEWOPTION";
		public const string Control_LineItemNotSelected = "CTL_LINENOTSLCTD";
		public const string Control_LineItemSelector_Tooltip = "CTL_LINEITEMSLCTR_TT";

		/// <summary>
		/// Child-control values are mostly CTL_OPT_CFG_ plus the action word in upper case, as in
		/// CTL_OPT_CFG_RECALC.
		/// </summary>
		public const string Control_ChildControl_New = "CTL_OPT_CFG_NEW";
		public const string Control_ChildControl_Edit = "CTL_OPT_CFG_EDIT";
		public const string Control_ChildControl_View = "CTL_OTP_CFG_VIEW";
		public const string Control_ChildControl_Delete = "CTL_OPT_CFG_DELETE";
		public const string Control_ChildControl_Error = "CTL_OPT_CFG_ERROR";
		public const string Control_ChildControl_More = "CTL_OPT_CFG_MORE";
		public const string Control_ChildControl_QuickView = "CTL_OPT_CFG_QUICKVIEW";
		public const string Control_ChildControl_Import = "CTL_OPT_CFG_IMPORT";
		public const string Control_ChildControl_BomView = "CTL_OPT_CFG_BOMVIEW";
		public const string Control_ChildControl_Fix = "CTL_OPT_CFG_FIX";
		public const string Control_ChildControl_Recalc = "CTL_OPT_CFG_RECALC";

		/// <summary>
		/// Category grid column tokens use CG_ plus the upper-cased remainder of the name.
		/// </summary>
		public const string CatGrid_OptionId = "CG_OPTIONID";
		public const string CatGrid_OptionDesc = "CG_OPTIONDESC";
		public const string CatGrid_OptionLongDesc = "CG_OPTIONLONGDESC";
		public const string CatGrid_OptionImage = "CG_OPTIONIMAGE";
		public const string CatGrid_OptionPrice = "CG_OPTIONPRICE";

		/// <summary>
		/// Rule diagnostics use two column tokens under DIAG_RULES_COL_, then one DIAG_RULES_CONCL_
		/// token for each conclusion kind.
		/// </summary>
		public const string Diag_Rules_Col_Concl = "DIAG_RULES_COL_CONCL";
		public const string Diag_Rules_Col_Premise = "DIAG_RULES_COL_PREMISE";
		public const string Diag_Rules_Concl_Allow = "DIAG_RULES_CONCL_ALLOW";
		public const string Diag_Rules_Concl_Req = "DIAG_RULES_CONCL_REQ";
		public const string Diag_Rules_Concl_Link = "DIAG_RULES_CONCL_LINK";
		public const string Diag_Rules_Concl_Excl = "DIAG_RULES_CONCL_EXCL";
		public const string Diag_Rules_Concl_Sug = "DIAG_RULES_CONCL_SUG";
		public const string Diag_Rules_Concl_SugRem = "DIAG_RULES_CONCL_SUGREM";
		public const string Diag_Rules_Concl_Def = "DIAG_RULES_CONCL_DEF";
		public const string Diag_Rules_Concl_Err = "DIAG_RULES_CONCL_ERR";
		public const string Diag_Rules_Concl_Inv = "DIAG_RULES_CONCL_INV";
		public const string Diag_Rules_Concl_Msg = "DIAG_RULES_CONCL_MSG";
        /// <summary>
        /// Reordering tooltips come in a retain form and a revert form, plus an unsaved variant of
        /// retain.
        /// </summary>
        public const string ToolTip_Reordering_Retain = "TT_REORDER_RETAIN";
        public const string ToolTip_Reordering_Revert = "TT_REORDER_REVERT";
        public const string ToolTip_Reordering_Retain_Unsaved = "TT_REORDER_RETAIN_UNSAVED";
        /// <summary>
        /// Forwarding messages use GEN_MSG_, links and prompts use CONFIGFORWARDING_, and the two
        /// forwarding errors use ERROR_. A search on any single prefix therefore won't find the
        /// whole group.
        /// </summary>
        public const string ConfigForwarding_ExplicitForwardMessage = "GEN_MSG_EXPLICITFORWARD";
		public const string ConfigForwarding_ExplicitHoldMessage = "GEN_MSG_EXPLICITHOLD";
		public const string ConfigForwarding_ImplicitForwardMessage = "GEN_MSG_IMPLICITFORWARD";
		public const string ConfigForwarding_ForwardLink = "CONFIGFORWARDING_FWDLINK";
        public const string ConfigForwarding_ForwardLink_Default = "CONFIGFORWARDING_FWDLINK_DEFAULT";
        public const string ConfigForwarding_ForwardLink_ExactlyX = "CONFIGFORWARDING_FWDLINK_EXACTLYX";
        public const string ConfigForwarding_HoldLink = "CONFIGFORWARDING_HOLDLINK";
		public const string ConfigForwarding_Prompt_Hold = "CONFIGFORWARDING_PROMPT_HOLD";
		public const string ConfigForwarding_Prompt_Forward_ExactlyX = "CONFIGFORWARDING_PROMPT_FORWARD_EXACTLYX";
        public const string ConfigForwarding_Err_Enforcement = "ERROR_FORWARDPOLICY_ENFORCEMENT";
        public const string ConfigForwarding_ExactlyX_Err_DeleteOutOfOrder = "ERROR_EXACTLYX_DELETEOUTOFORDER";
		/// <summary>
		/// The duplication error follows the same ERROR_ form as the two forwarding errors above
		/// it.
		/// </summary>
		public const string ConfigDuplication_Err_MutipleConfigDisallowed = "ERROR_MULTIPLECONFIG_DISALLOWED";
		/// <summary>
		/// Publishing maintenance tokens each append the upper-cased rest of the name to
		/// MAINT_PUBLISH_, as in MAINT_PUBLISH_START_TIME.
		/// </summary>
		public const string Maint_Publish_Operations = "MAINT_PUBLISH_OPERATIONS";
		public const string Maint_Publish_Status = "MAINT_PUBLISH_STATUS";
		public const string Maint_Publish_Name = "MAINT_PUBLISH_NAME";
		public const string Maint_Publish_Start_Time = "MAINT_PUBLISH_START_TIME";
		public const string Maint_Publish_In_Queue = "MAINT_PUBLISH_IN_QUEUE";
		public const string Maint_Publish_Publishing = "MAINT_PUBLISH_PUBLISHING";
		public const string Maint_Publish_Administrator = "MAINT_PUBLISH_ADMINISTRATOR";
		public const string Maint_Publish_Processing = "MAINT_PUBLISH_PROCESSING";
	}
}

#pragma warning restore 219, 162
