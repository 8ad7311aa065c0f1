/*
 * Names the design-center settings and the sections that group them, each member carrying the
 * XmlEnum string used for it in XML serialization. Organization is set to 0 and the rest count up
 * implicitly, so inserting a member renumbers every later one. The General_ members reuse the
 * numbers of earlier members, so a renumbering carries over to them too. Some members also carry a
 * LegacyDCRegistryInfo attribute with three strings.
 */
using System.Xml.Serialization;

namespace Renlerio.Common.Configuration.DesignCenter
{
	public enum Setting
	{
		[XmlEnum("org")]
		Organization = 0, 

		[XmlEnum("key")]
		SerialNumber, 

		[XmlEnum("usage")]
		LicenseUsage, 

		[XmlEnum("theme")]
		Theme,

        /// <summary>
        /// SqlServerTemplatesRoot is the first member with LegacyDCRegistryInfo; earlier members
        /// such as Theme carry only an XmlEnum string.
        /// </summary>
        [LegacyDCRegistryInfo("MPCPE", "Program Settings", "Root")]
        [XmlEnum("sqlServerTemplatesRoot")]
        SqlServerTemplatesRoot,

		[LegacyDCRegistryInfo("MPCPE", "Program Settings", "DB")]
		[XmlEnum("database")]
		Database,

        [LegacyDCRegistryInfo("MPCPE", "Program Settings", "DB Open")]
        [XmlEnum("openLastDatabase")]
		OpenLastDatabase,

		[XmlEnum("promptOnClose")]
		PromptOnClose,

		[LegacyDCRegistryInfo("MPCPE", "Program Settings", "DB Mode")]
		[XmlEnum("databaseMode")]
		DatabaseMode,

		[LegacyDCRegistryInfo("MPCPE", "ProductCatalog", "PriceList")]
		[XmlEnum("priceList")]
		PriceList,

		[LegacyDCRegistryInfo("MPCPE", "ProductCatalog", "PriceListID")]
		[XmlEnum("priceListId")]
		PriceListId,

		[LegacyDCRegistryInfo("MPCPE", "ProductCatalog", "UnitGroup")]
		[XmlEnum("unitGroup")]
		UnitGroup,

		[LegacyDCRegistryInfo("MPCPE", "ProductCatalog", "UnitGroupID")]
		[XmlEnum("unitGroupId")]
		UnitGroupId,

		[LegacyDCRegistryInfo("MPCPE", "ProductCatalog", "Unit")]
		[XmlEnum("unit")]
		Unit,

		[LegacyDCRegistryInfo("MPCPE", "ProductCatalog", "UnitID")]
		[XmlEnum("unitId")]
		UnitId,

		[LegacyDCRegistryInfo("MPCPE", "frmFormula", "Font")]
		[XmlEnum("fontName")]
		FormulaFont, 
		
		[LegacyDCRegistryInfo("MPCPE", "frmFormula", "Size")]
		[XmlEnum("fontSize")]
		FormulaFontSize,

		[XmlEnum("form")]
		Form,
		
		[XmlEnum("defaultTargetSite")]
		DefaultTargetSite,
		
		[XmlEnum("batchSize")]
		BatchSize,
		
		[XmlEnum("defaultBatchSize")]
		DefaultBatchSize,
		
		[XmlEnum("emailFrom")]
		EmailFrom,
		
		[XmlEnum("emailTo")]
		EmailTo,
		
		[XmlEnum("smtpPort")]
		SmtpPort,
		
		[XmlEnum("smtpServer")]
		SmtpServer,
		
		[XmlEnum("saveLocationInfo")]
		SaveLocationInfo,
		
		[XmlEnum("productVersion")]
		ProductVersion,

		[LegacyDCRegistryInfo("MPCPE", "frmRule", "showRuleCats")]
		[XmlEnum("showRuleCats")]
		ShowRuleCats,

		[XmlEnum("helpType")]
		HelpType,

		[XmlEnum("priceBook")]
		PriceBook,

		[XmlEnum("priceBookId")]
		PriceBookId,

		[XmlEnum("doNotShowRuntimeOnlyMessage")]
		DoNotShowRuntimeOnlyMessage,

		[XmlEnum("renlerioLicenseKey")]
		RenlerioLicenseKey,

		[XmlEnum("renlerioLicenseSerial")]
		RenlerioLicenseSerial,

		[XmlEnum("crmOptions")]
		CrmOptions,

		// The names the publish settings use for the General section's keys above; each carries
		// its key's XmlEnum string, so both names read and write the same entry.
		[XmlEnum("batchSize")]
		General_PublishBatchSize = BatchSize,

		/// <summary>
		/// This member shares its number with DefaultBatchSize, so Enum.ToString or Enum.GetName on
		/// that number may return either name.
		/// </summary>
		[XmlEnum("defaultBatchSize")]
		General_PublishBatchSizeDefault = DefaultBatchSize,

		[XmlEnum("emailFrom")]
		General_EmailFrom = EmailFrom,

		[XmlEnum("emailTo")]
		General_EmailTo = EmailTo,

		[XmlEnum("smtpPort")]
		General_EmailSmtpPort = SmtpPort,

		[XmlEnum("smtpServer")]
		General_EmailSmtpServer = SmtpServer
	}

	/// <summary>
	/// Sections for grouping settings; with no explicit values, Settings is 0 and each later member
	/// is one higher, so PublishSettings is 5.
	/// </summary>
	public enum SettingSection
	{
		[XmlEnum("settings")]
		Settings,

		[XmlEnum("general")]
		General,

		[XmlEnum("forms")]
		Forms,

		[XmlEnum("license")]
		License,

		[XmlEnum("productCatalog")]
		ProductCatalog,

		/// <summary>
		/// The C# name PublishSettings differs from its XmlEnum string "publish", which is what XML
		/// carries.
		/// </summary>
		[XmlEnum("publish")]
		PublishSettings,

		[XmlEnum("formulaPanel")]
		FormulaPanel, 
		
		[XmlEnum("rulePanel")]
		RulePanel,

		[XmlEnum("messagePrompts")]
		MessagePrompts,

		[XmlEnum("miscellaneous")]
		Miscellaneous
	}
}
