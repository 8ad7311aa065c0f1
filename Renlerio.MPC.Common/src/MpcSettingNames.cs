/*
 * Defines the text keys of global settings as string constants and lists them in two arrays.
 * AllSettings holds every constant declared here, and ConfiguratorSettings holds a subset of them.
 * The arrays can name constants declared further down because const values are fixed at compile
 * time and do not depend on the order in which static fields are initialized. The key text is the
 * constant's value, and its casing often differs from the constant's name.
 */
namespace Renlerio.MPC.Common
{
	public static class MpcSettingNames
	{
		/// <summary>
		/// Twelve keys, each also present in AllSettings, so this array is a strict subset of it.
		/// </summary>
		public static readonly string[] ConfiguratorSettings =
		{
			AutoFixDontAutoAddIfChoice,
			ConfigDateBehavior,
			ConfigDatePropId,
			ConvDefaultToRuntimeCurrency,
			ConvPriceListToDefaultCurrency,
			DefaultCurrency,
			InvertPriceListToDefaultCurrency,
			InvertDefaultToRuntimeCurrency,
			PriceCalculatorTypeName,
			QueryCacheType,
			RuntimeCurrency,
			SavedPriceDefault,
		};
        /// <summary>
        /// Lists every constant in this class exactly once. Its order is not strictly alphabetical
        /// (ImageDir comes before ImageCompositingDir), so code should not rely on a binary search
        /// over it.
        /// </summary>
        public static readonly string[] AllSettings =
        {
            AuditingEnabled,
            AutoFixDontAutoAddIfChoice,
            AxCompany,
            AxDomain,
            AxPassword,
            AxUrl,
            AxUserName,
            CatDefaultInit,
            CatReqInit,
            CatSeqBySeries,
            ConfigDateBehavior,
            ConfigDatePropId,
            ConfigReport,
            ConvDefaultToRuntimeCurrency,
            ConvPriceListToDefaultCurrency,
            CrmDatesAreText,
            CrmOrganization,
            CrmServer,
            CrmServiceRoot,
            CrmSync,
            CrmVersion,
            DefaultCurrency,
            ErpAllowBomQuote,
            ErpAutoBom,
            ErpCalcComm,
            ErpCreateBomParts,
            ErpCreateMoBase,
            ErpCreateMoQuote,
            ErpCreateMoSub,
            ErpCreateParts,
            ErpCreditCheck,
            ErpCreditProcessHold,
            ErpCurrency,
            ErpDatabase,
            ErpDoTax,
            ErpIntegratedSecurity,
            ErpMoHold,
            ErpPartModelSeq,
            ErpPassword,
            ErpPriceLevel,
            ErpRoutingId,
            ErpServer,
            ErpSubMoLeadtime,
            ErpUom,
            ErpUserId,
            ErpVer,
            ErpXmlUnc,
            HideStartEndDates,
            HostId,
            ImageDir,
            ImageCompositingDir,
            Import,
            ImportFileName,
            ImportMode,
            ImportTranslator,
            IntegrateTo,
            InvertDefaultToRuntimeCurrency,
            InvertPriceListToDefaultCurrency,
            LastDatabaseTemplateWriteDate,
            LegacyInterface,
            MetroImages,
            Mnm,
            MrpCreatePart,
            MrpImportEnable,
            MrpImportExe,
            MrpMultipleLines,
            MrpTestMasterType,
            MsAxSyncFlags,
            MsCrmSyncFlags,
            MsGpSyncFlags,
            MsNavSyncFlags,
            NavCompany,
            NavPassword,
            NavTargetSite,
            NavUrl,
            NavUsername,
            NetSuiteSyncFlags,
            NsSyncFlags,
            OdbcConnClose,
            OdbcDatabase,
            OdbcDsn,
            OdbcPassword,
            OdbcType,
            OdbcUserId,
            OptDesc,
            OptPrice,
            OptSalesCode,
            OptStd,
            OrganizationName,
            PickOrder,
            PickOrderAll,
            PriceCalculatorTypeName,
            ProgramVersion,
            PublishSetId,
            QueryCacheType,
            RequesterTrx,
            Ruc,
            RuntimeCurrency,
            SaveCalcValues,
            SavedPriceDefault,
            SfSyncFlags,
            Sku,
            SpecCat,
            SpecDesc,
            SpecPrice,
            SpecProp,
            SpecQty,
            SpecSalesCode,
            SpecStd,
            SpreadFile,
            SqlTimeout,
            SyncIntegrationType,
            TargetSite,
            TargetSqlVersion,
            TemplateDir,
            Trace,
            XrefTable,
            Xtra,
        };

		// If you add a new global setting, please do
		// so in the section for the appropriate group.
		// Please also add it to 'AllSettings' constant.
		// Please keep the list sorted.

        public const string AuditingEnabled = "AuditingEnabled";
        public const string AutoFixDontAutoAddIfChoice = "AutoFixDontAutoAddIfChoice";                // 'Auto Fix" action allowed to add a choice (not-default) if there are multiple.
		// AX:
		public const string AxCompany = "AXCompany";
		/// <summary>
		/// The AX keys carry an upper-case "AX" prefix in their values; for example, AxUrl is
		/// "AXURL" and AxUserName is "AXUsername".
		/// </summary>
		public const string AxDomain = "AXDomain";
		public const string AxPassword = "AXPassword";
		public const string AxUrl = "AXURL";
		public const string AxUserName = "AXUsername";
		/// <summary>
		/// CatDefaultInit, CatReqInit and CatSeqBySeries sit between the groups, and their values
		/// equal their names.
		/// </summary>
		public const string CatDefaultInit = "CatDefaultInit";
		public const string CatReqInit = "CatReqInit";
		public const string CatSeqBySeries = "CatSeqBySeries";
		// CRM:
		public const string CrmDatesAreText = "CRMDatesAreText";
		/// <summary>
		/// CRM values use an upper-case prefix; for example, CrmDatesAreText is "CRMDatesAreText".
		/// </summary>
		public const string CrmOrganization = "CRMOrganization";
		public const string CrmServer = "CRMServer";
		public const string CrmServiceRoot = "CRMServiceRoot";
		public const string CrmSync = "CRMSync";
		public const string CrmVersion = "CRMVersion";

		public const string ConfigDateBehavior = "ConfigDateBehavior"; // OPTIONAL, CONSTRAINED
		/// <summary>
		/// The only key in this class whose value starts with a lower-case letter:
		/// "configDatePropId".
		/// </summary>
		public const string ConfigDatePropId = "configDatePropId";
		//ERP
		public const string ErpAllowBomQuote = "ERPAllowBOMQuote";
		/// <summary>
		/// ERP values upper-case both the prefix and the acronyms inside the name; for example,
		/// ErpAllowBomQuote is "ERPAllowBOMQuote" and ErpUom is "ERPUOM".
		/// </summary>
		public const string ErpAutoBom = "ERPAutoBOM";
		public const string ErpCalcComm = "ERPCalcComm";
		public const string ErpCreateBomParts = "ERPCreateBOMParts";
		public const string ErpCreateMoBase = "ERPCreateMOBase";
		public const string ErpCreateMoQuote = "ERPCreateMOQuote";
		public const string ErpCreateMoSub = "ERPCreateMOSub";
		public const string ErpCreateParts = "ERPCreateParts";
		public const string ErpCreditCheck = "ERPCreditCheck";
		public const string ErpCreditProcessHold = "ERPCreditProcessHold";
		public const string ErpCurrency = "ERPCurrency";
		public const string ErpDatabase = "ERPDatabase";
		public const string ErpDoTax = "ERPDoTax";
		public const string ErpIntegratedSecurity = "ERPIntegratedSecurity";
		public const string ErpMoHold = "ERPMOHold";
		public const string ErpPartModelSeq = "ERPPartModelSeq";
		/// <summary>
		/// Like AxPassword, NavPassword and OdbcPassword, this is only the name of a key; the class
		/// holds no setting values.
		/// </summary>
		public const string ErpPassword = "ERPPassword";
		public const string ErpPriceLevel = "ERPPriceLevel";
		public const string ErpRoutingId = "ERPRoutingID";
		public const string ErpServer = "ERPServer";
		public const string ErpSubMoLeadtime = "ERPSubMOLeadtime";
		public const string ErpUom = "ERPUOM";
		public const string ErpUserId = "ERPUserID";
		public const string ErpVer = "ERPVer";
		public const string ErpXmlUnc = "ERPXMLUNC";

		/// <summary>
		/// ConvDefaultToRuntimeCurrency, ConvPriceListToDefaultCurrency, their Invert counterparts,
		/// DefaultCurrency and RuntimeCurrency are all in ConfiguratorSettings as well.
		/// </summary>
		public const string ConfigReport = "ConfigReport";
		public const string ConvDefaultToRuntimeCurrency = "ConvDefaultToRuntimeCurrency";
		public const string ConvPriceListToDefaultCurrency = "ConvPriceListToDefaultCurrency";
		public const string DefaultCurrency = "DefaultCurrency";
		public const string InvertDefaultToRuntimeCurrency = "InvertDefaultToRuntimeCurrency";
		public const string InvertPriceListToDefaultCurrency = "InvertPriceListToDefaultCurrency";
		public const string HideStartEndDates = "HideStartEndDates";
		/// <summary>
		/// Values ending in an id use "ID": this gives "HostID", and likewise PublishSetId gives
		/// "PublishSetID".
		/// </summary>
		public const string HostId = "HostID";
		public const string ImageCompositingDir = "ImageCompositingDir";
		public const string ImageDir = "ImageDir";
		public const string Import = "Import";
		public const string ImportFileName = "ImportFileName";
		public const string ImportMode = "ImportMode";
		public const string ImportTranslator = "ImportTranslator";
		public const string IntegrateTo = "IntegrateTo";
		/// <summary>
		/// Only the name of a key; no date value is stored here.
		/// </summary>
		public const string LastDatabaseTemplateWriteDate = "LastDatabaseTemplateWriteDate";
		public const string LegacyInterface = "LegacyInterface";
		public const string MetroImages = "MetroImages";
		/// <summary>
		/// Mnm's value is all upper case, "MNM", as are the values of Ruc and Sku.
		/// </summary>
		public const string Mnm = "MNM";

		// MRP:
		public const string MrpCreatePart = "MRPCreatePart";
		/// <summary>
		/// MRP values use an upper-case prefix, for example "MRPImportExe".
		/// </summary>
		public const string MrpImportEnable = "MRPImportEnable";
		public const string MrpImportExe = "MRPImportExe";
		public const string MrpMultipleLines = "MRPMultipleLines";
		public const string MrpTestMasterType = "MRPTestMasterType";
        // Sync Integrations:
		public const string MsAxSyncFlags = "MSAXSyncFlags";
        /// <summary>
        /// Sync flag keys for several integrations. NetSuiteSyncFlags and NsSyncFlags are separate
        /// keys with separate values. SyncIntegrationType sits in this group without the SyncFlags
        /// suffix.
        /// </summary>
        public const string MsCrmSyncFlags = "MSCRMSyncFlags";
        public const string MsGpSyncFlags = "MSGPSyncFlags";
        public const string MsNavSyncFlags = "MSNAVSyncFlags";
        public const string NetSuiteSyncFlags = "NetSuiteSyncFlags";
        public const string NsSyncFlags = "NSSyncFlags";
        public const string SyncIntegrationType = "SyncIntegrationType";
        public const string SfSyncFlags = "SFSyncFlags";
 
        // NAV:
		public const string NavCompany = "NavCompany";
		/// <summary>
		/// The NAV prefix is not uniform: NavCompany and NavUrl give "NavCompany" and "NavURL",
		/// while the other three give "NAV" followed by the rest of the name.
		/// </summary>
		public const string NavPassword = "NAVPassword";
		public const string NavTargetSite = "NAVTargetSite";
		public const string NavUrl = "NavURL";
		public const string NavUsername = "NAVUsername";
		// ODBC:
		public const string OdbcConnClose = "ODBCConnClose";
		/// <summary>
		/// ODBC values upper-case their acronyms in full; for example, OdbcDsn is "ODBCDSN" and
		/// OdbcUserId is "ODBCUserID".
		/// </summary>
		public const string OdbcDatabase = "ODBCDatabase";
		public const string OdbcDsn = "ODBCDSN";
		public const string OdbcPassword = "ODBCPassword";
		public const string OdbcType = "ODBCType";
		public const string OdbcUserId = "ODBCUserID";
		// OPT:
		public const string OptDesc = "OptDesc";
		public const string OptPrice = "OptPrice";
		/// <summary>
		/// The value is "OptSalescode", with a lower-case c, unlike the constant's name.
		/// </summary>
		public const string OptSalesCode = "OptSalescode";
		public const string OptStd = "OptStd";

		public const string OrganizationName = "OrganizationName";
		public const string PickOrder = "PickOrder";

		public const string PickOrderAll = "PickOrderAll";
		/// <summary>
		/// PriceCalculatorTypeName, QueryCacheType and SavedPriceDefault also appear in
		/// ConfiguratorSettings.
		/// </summary>
		public const string PriceCalculatorTypeName = "PriceCalculatorTypeName";
		public const string ProgramVersion = "ProgramVersion";
		public const string PublishSetId = "PublishSetID";
		public const string QueryCacheType = "QueryCacheType";  // NONE, ALL, XPATH
		public const string RequesterTrx = "RequesterTrx";
		public const string Ruc = "RUC";
		public const string RuntimeCurrency = "RuntimeCurrency";
		public const string SaveCalcValues = "SaveCalcValues";
		public const string SavedPriceDefault = "SavedPriceDefault";
		public const string Sku = "SKU";
		// SPEC:
		public const string SpecCat = "SpecCat";
		public const string SpecDesc = "SpecDesc";
		public const string SpecPrice = "SpecPrice";
		public const string SpecProp = "SpecProp";
		public const string SpecQty = "SpecQty";
		/// <summary>
		/// The value is "SpecSalescode", with the same lower-case c as OptSalescode.
		/// </summary>
		public const string SpecSalesCode = "SpecSalescode";
		public const string SpecStd = "SpecStd";
		public const string SpreadFile = "SpreadFile";
		/// <summary>
		/// The value is "SQLTimeOut", with a capital O, and TargetSqlVersion gives
		/// "TargetSQLVersion".
		/// </summary>
		public const string SqlTimeout = "SQLTimeOut";
		public const string TargetSite = "TargetSite";
		public const string TargetSqlVersion = "TargetSQLVersion";
		public const string TemplateDir = "TemplateDir";
		public const string Trace = "Trace";
		public const string XrefTable = "XrefTable";
		public const string Xtra = "Xtra";
	}
}
