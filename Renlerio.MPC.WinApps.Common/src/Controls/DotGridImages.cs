/*
 * Gathers string keys for dot-grid images: fill levels, check and deny marks, MS CRM entity types,
 * and user and group icons. Because they are const, their values are compiled into any calling
 * assembly, so changing one means rebuilding those callers. Each value has to match the name under
 * which the image is registered.
 */
namespace Renlerio.MPC.WinApps.Common.Controls
{
	public static class DotGridImages
	{
		/// <summary>
		/// Fill levels in steps of a quarter, from empty to full.
		/// </summary>
		public const string Dot_Empty   = "dgEmpty";
		public const string Dot_25Pct   = "dg25Pct";
		public const string Dot_50Pct   = "dg50Pct";
		public const string Dot_75Pct   = "dg75Pct";
		public const string Dot_Full    = "dgFull";
		public const string Dot_Full2   = "dgFull2";
		public const string Check		= "dgCheck";
		public const string Check_Green = "dgCheck";
		public const string X			= "dgX";
		public const string Deny		= "dgDeny";
		public const string Restrict	= "dgRestrict";
		public const string Permit		= "dgPermit";

		/// <summary>
		/// One key for each MS CRM entity or security object type.
		/// </summary>
		public const string MSCrm_Account			 = "dgMSCrmAccount";
		public const string MSCrm_Contact			 = "dgMSCrmContact";
		public const string MSCrm_Contract			 = "dgMSCrmContract";
		public const string MSCrm_Opportunity		 = "dgMSCrmOpportunity";
		public const string MSCrm_Order				 = "dgMSCrmOrder";
		public const string MSCrm_Quote				 = "dgMSCrmQuote";
		public const string MSCrm_RootRole			 = "dgMSCrmRootRole";
		public const string MSCrm_Role				 = "dgMSCrmRole";
		public const string MSCrm_Team				 = "dgMSCrmTeam";
		public const string MSCrm_User				 = "dgMSCrmUser";
		public const string MSCrm_BusinessUnit		 = "dgMSCrmBusinessUnit";
		public const string MSCrm_Site				 = "dgMSCrmSite";
		public const string MSCrm_Territory			 = "dgMSCrmTerritory";
		public const string MSCrm_Organization		 = "dgMSCrmOrganization";

		/// <summary>
		/// Keys for users and groups, plus custom variants of each.
		/// </summary>
		public const string User= "dgUser";
		public const string Group="dgGroup";

		public const string CustomUser= "dgCustomUser";
		public const string CustomGroup= "dgCustomGroup";
	}
}
