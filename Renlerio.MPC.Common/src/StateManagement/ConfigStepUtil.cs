/*
 * Chooses the page type string for a configuration step from the user's access. A user without
 * view rights gets the access-denied page; otherwise the user gets either the step's own page or
 * the read-only page, depending on edit rights.
 */
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Security;

namespace Renlerio.MPC.Common.StateManagement
{
	/// <summary>
	/// Maps configuration steps to page types
	/// </summary>
	public static class ConfigStepUtil
	{
		public const string PageType_Invalid            = "INVALID";
		public const string PageType_SelectLineItem     = "LINEITEMSEL";
		public const string PageType_SelectSeries       = "SERIES";
		public const string PageType_SelectModel        = "MODEL";
		public const string PageType_Configure          = "CONFIG";
		public const string PageType_CustomModelSelector = "MODELSELECTOR";
		public const string PageType_ReadOnly           = "READONLY";
		public const string PageType_AccessDenied       = "ACCESSDENIED";

		/// <summary>
		/// Configure and SelectLineItem keep their own page even without edit rights, while other
		/// steps fall to READONLY when CanEdit is false. For example, SelectSeries with view-only
		/// access gives READONLY, but with edit access and UseCustomModelSelector on it gives
		/// MODELSELECTOR.
		/// </summary>
		public static string GetPageTypeForStep(ConfigStep step, UserAccess userAccess)
		{
			bool denyAccess         = !userAccess.CanView();
			bool allowEdit          = userAccess.CanEdit();
			bool isSeriesSelCustom  = ExpSettings.Site.CPQ.UseCustomModelSelector && step == ConfigStep.SelectSeries;

			return denyAccess ? PageType_AccessDenied
				 : ((step == ConfigStep.Configure || step == ConfigStep.SelectLineItem) | allowEdit)
					? isSeriesSelCustom ? PageType_CustomModelSelector : convStepToPageType(step)
					   : PageType_ReadOnly;
		}

		private static string convStepToPageType(ConfigStep step)
		{
			switch (step)
			{
				case ConfigStep.SelectLineItem: return PageType_SelectLineItem;
				case ConfigStep.SelectSeries:   return PageType_SelectSeries;
				case ConfigStep.SelectModel:    return PageType_SelectModel;
				case ConfigStep.Configure:      return PageType_Configure;

				default:
					return PageType_Invalid;
			}
		}
	}
}
