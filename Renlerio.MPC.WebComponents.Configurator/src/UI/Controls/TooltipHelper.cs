/*
 * Prepares tooltip text for configurator options. It can store a custom tooltip in the publish
 * set's tooltip cache under a key built by the caller. It can also expand the tokens that
 * RegTooltipToken finds into an option image, a long description, a localized UI string, a
 * property label or a calculated property value. It builds the "not selected" tooltip, and it
 * reads an option's long description from CT_Option, falling back to its short description. Each
 * token kind is recognised by a named regex group whose name is one of the constants below.
 */
using System;
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Caching;
using System.Web.UI;
using System.Web.UI.WebControls;
using Renlerio.Common.Configuration;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Web;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Web;
using Renlerio.RegexLib.WebConfig;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
	public static class TooltipHelper
	{
		/// <summary>
		/// Group names in the RegTooltipToken pattern: most mark which kind of token a match is,
		/// while TOKEN, CATID, PROPID and PARAMS carry its arguments.
		/// </summary>
		private const string Group_OptionImage = "OPTIONIMAGE";
		private const string Group_OptionLongDesc = "OPTIONLONGDESC";
		private const string Group_UiString = "UISTRING";
		private const string Group_PropLabelOLD = "PROPLABELOLD";
		private const string Group_PropLabel = "PROPLABEL";
		private const string Group_PropCalcValue = "PROPCALCVALUE";
		private const string Group_Token = "TOKEN";
		private const string Group_CatId = "CATID";
		private const string Group_PropId = "PROPID";
		private const string Group_Parameters = "PARAMS";

		/// <summary>
		/// For a tooltip written into a script string, as option tooltips are.
		/// </summary>
		public static bool TryCache (Func<string> fnGetKey, WebControl control, out string key)
		{
			// The control's ToolTip is taken to be Base64-encoded.
			return TryCache (fnGetKey, control, CustomTooltipEncoding.Base64, out key);
		}

		public static bool TryCache (Func<string> fnGetKey, WebControl control, CustomTooltipEncoding encoding, out string key)
		{
			return TryCache (fnGetKey, control != null ? control.ToolTip : null, CustomTooltipSupport.UI, encoding, out key);
		}

		public static bool TryCache(Func<string> fnGetKey, string toolTipText, CustomTooltipSupport source, CustomTooltipEncoding encoding, out string key)
		{
			// Nothing is cached and key stays null for blank text, or when the configured
			// CustomTooltipSupport flags share no bit with source.
			if (string.IsNullOrWhiteSpace (toolTipText) || (WebConfiguratorSettings.CustomTooltipSupport & source) == CustomTooltipSupport.None)
			{
				key = null;
				return false;
			}

			// extract tooltip text...
			string text;
			switch (encoding)
			{
				// Any unrecognised encoding is treated as Base64, so only None skips
				// decoding.
				default:
				case CustomTooltipEncoding.Base64:
					text = StringExt.Base64Decode (toolTipText);
					break;

				case CustomTooltipEncoding.None:
					text = toolTipText;
					break;
			}

			// The cache belongs to the publish set of the current engine.
			IPublishSetIdentifier site = IdentifiersUtil.GetPublishSetFromCache (UserState.Util.GetEngineDirect(null).PublishSetId, false, null);
			TooltipCache tooltips = MasterCacheUtil.GetTooltips (site);

			// The key delegate runs only after both checks pass, so it is never invoked when
			// nothing is cached.
			key = fnGetKey.Invoke ();
			tooltips.Set (key, new TooltipInfo { Pattern = text });

			return true;
		}

		public static bool TryExtractImageToken(string tooltipText, out string tokenText)
		{
			tokenText = null;

			var matchFound = false;

			RegTooltipToken regExp = new RegTooltipToken();
			MatchCollection matches = regExp.Matches(tooltipText);

			foreach (Match match in matches)
			{
				// Only the first match that has the OPTIONIMAGE group counts, and its whole raw
				// token text is returned, not an image tag.
				if (match.Groups[Group_OptionImage].Success)
				{
					// we are done...
					tokenText = match.Value;
					matchFound = true;
					break;
				}
			}

			return matchFound;
		}

		/// <summary>
		/// Replaces tokens in the tooltip text.
		/// If isNoneOption is true, the "None" tooltip text is returned.
		/// If the tooltip contains a token of type "OptionImage" or "OptionLongDescription",
		/// a presentational element is added for the relevant token in the
		/// text returned by this function.
		/// </summary>
		/// <param name="tooltipText"></param>
		/// <param name="isNoneOption"></param>
		/// <returns></returns>
		public static string BuildTooltipForNonSelectedOption (string tooltipText, bool isNoneOption)
		{
			// A None option skips token scanning and returns only the localized TOOLTIP_NONE
			// string.
			if (isNoneOption)
				return StringCache.GetStrings(null, null)["TOOLTIP_NONE"];

			// - "Not Selected"
			// - Image
			// - Long Description

			string optImage = null;
			string optLongDesc = null;

			bool hasOptImage = false;
			bool hasOptLongDesc = false;

			RegTooltipToken regExp = new RegTooltipToken();
			MatchCollection matches = regExp.Matches(tooltipText);

			foreach (Match match in matches)
			{
				// Only the first image token and the first long-description token are kept; later
				// ones are ignored, and the kept ones are appended as raw token text.
				if (optImage == null && match.Groups[Group_OptionImage].Success)
				{
					optImage = match.Value;
					hasOptImage = true;
				}
				else if (optLongDesc == null && match.Groups[Group_OptionLongDesc].Success)
				{
					optLongDesc = match.Value;
					hasOptLongDesc = true;
				}
			}

			StringBuilder tooltipHTML = new StringBuilder ();
			tooltipHTML.Append(StringCache.GetStrings(null, null)["TOOLTIP_NOTSELECTED"]);

			// Example: text holding only a long-description token yields TOOLTIP_NOTSELECTED, then
			// an xNoSelContents div wrapping an inner div with that token.
			if (hasOptImage || hasOptLongDesc)
			{
				tooltipHTML.Append("<div class='xNoSelContents'>");
				if (hasOptImage) tooltipHTML.Append(optImage);
				if (hasOptLongDesc)
				{
					tooltipHTML.Append("<div>");
					tooltipHTML.Append(optLongDesc);
					tooltipHTML.Append("</div>");
				}
				tooltipHTML.Append("</div>");
			}

			return tooltipHTML.ToString();
		}

		public static string ReplaceTooltipTokens(string tooltipText, Selection sel)
		{
			// A null selection gives a null option as well.
			return replaceTooltipTokensImpl(tooltipText, sel?.Option, sel);
		}

		public static string ReplaceTooltipTokens(string tooltipText, UserOption option)
		{
			return replaceTooltipTokensImpl(tooltipText, option);
		}

		private static string replaceTooltipTokensImpl(string tooltipText, IUserOption option, Selection selection = null)
		{
			RegTooltipToken regExp = new RegTooltipToken();

			// Empty parameters select the user's UI culture; a name that CultureInfo rejects falls
			// back to StringCache.DefaultCulture.
			Func<string, CultureInfo> fnResolveCulture = (cultureName) =>
			{
				if (string.IsNullOrEmpty(cultureName))
				{
					return UserState.Get(true).UILanguageCulture;
				}

				try
				{
					return new CultureInfo(cultureName);
				}
				catch
				{
					return StringCache.DefaultCulture;
				}
			};

			Func<CompatEngine> fnResolveCompatEngine = () => UserState.Util.GetEngineDirect(null);

			Func<IUserOption, string, string> fnOptionImage = (opt, parameters) =>
			{
				if (string.IsNullOrEmpty(opt?.ImageUrl))
				{
					return string.Empty;
				}

				// The image name is prefixed with the category's PublishSetGuid and an underscore
				// before WebPath resolves it to a relative path.
				string imgUrl = WebPath.GetPath (WebPathEntry.Option, opt.Category.PublishSetGuid + "_" + opt.ImageUrl, WebPathType.Relative);
				return "<img src='" + imgUrl + "' />";
			};

			Func<IUserOption, string, string> fnOptionLongDesc = (opt, parameters) =>
			{
				if (string.IsNullOrEmpty(opt?.LongDescription))
				{
					return string.Empty;
				}

				return opt.LongDescription;
			};

			Func<string, string, string> fnUiString = (token, parameters) =>
			{
				CultureInfo culture = fnResolveCulture(parameters);
				return StringCache.GetStrings(culture, null)[token];
			};

			Func<IUserOption, string, string, string> fnPropLabel = (opt, propId, parameters) =>
			{
				if (opt == null)
				{
					return string.Empty;
				}

				// The label comes from the property set of the option's publish set; if the
				// property is not found, the property id itself is shown.
				var propSet = MasterCacheUtil.GetProperties (IdentifiersUtil.GetPublishSetFromCache (option.Category.PublishSetId, false, null));

				MasterProperty mp;

				string customLabel = (propSet != null && propSet.TryGetProperty (propId, out mp)) ? mp.Label : propId;

				return customLabel;
			};

			Func<Selection, IUserOption, string, string, string, string> fnPropCalcValue = (sel, opt, catId, propId, parameters) =>
			{
				// With no selection and no CATID there is no category to evaluate against.
				if (sel == null && string.IsNullOrEmpty (catId))
				{
					return string.Empty;
				}

				// A CATID naming a different category than the selection's drops the selection, so
				// the value is calculated for that category, looked up through the engine, without
				// a selection.
				if (sel != null && !string.IsNullOrEmpty (catId) && !catId.IsEqualTo (sel.Category.Id))
				{
					sel = null;
				}

				IUserCategory cat = sel?.Category ?? fnResolveCompatEngine().CategoryOptionInfo.GetCategoryById (catId);

				UserProperty prop = cat?.GetProperty (propId);

				if (prop == null)
				{
					return string.Empty;
				}

				object value = cat.GetPropCalculatedValue (prop, sel);

				// Properties with a price format are formatted using the category's PriceFormat.
				if (!prop.HasPriceFormat)
				{
					return prop.ApplyFormat (value);
				}

				return prop.ApplyFormat (value, cat.PriceFormat);
			};

			MatchEvaluator evaluator = (match) =>
			{
				string result;
				// PARAMS is handed to every handler, but only the UISTRING handler reads it, as a
				// culture name.
				string parameters = match.Groups[Group_Parameters].Success ? match.Groups[Group_Parameters].Value : null;

				if (match.Groups[Group_OptionImage].Success)
				{
					result = fnOptionImage(option, parameters);
				}
				else if (match.Groups[Group_OptionLongDesc].Success)
				{
					result = fnOptionLongDesc(option, parameters);
				}
				else if (match.Groups[Group_UiString].Success)
				{
					string token = match.Groups[Group_Token].Value;
					result = fnUiString(token, parameters);
				}
				else if (match.Groups[Group_PropLabel].Success || match.Groups[Group_PropLabelOLD].Success)
				{
					string propId = match.Groups[Group_Token].Value;
					result = fnPropLabel(option, propId, parameters);
				}
				else if (match.Groups[Group_PropCalcValue].Success)
				{
					string catId = match.Groups[Group_CatId].Value;
					string propId = match.Groups[Group_PropId].Value;
					result = fnPropCalcValue(selection, option, catId, propId, parameters);
				}
				else
				{
					// A match with none of the known kind groups is left unchanged.
					result = match.Value;
				}

				return result;
			};

			// Line breaks become BR elements only after all tokens have been replaced, so line
			// breaks inside replaced values are converted too.
			return WebCommon.ReplaceLineBreaksWithBR (regExp.Replace (tooltipText, evaluator));
		}

		public static string GetLongDescriptionForOption(int publishSetID, string optionID)
		{
			string longDesc = string.Empty;

			// sanity check...
			if (publishSetID > 0 && !string.IsNullOrEmpty(optionID))
			{
				 // Single quotes in the option id are doubled before it is placed inside the SQL
				 // literal.
				 string sql = string.Format(
					@"SELECT Description, LongDescription
                            FROM CT_Option
                            WHERE PublishSetID = {0}
                            AND OptionID = '{1}'"
					, publishSetID, optionID.Replace("'", "''"));

				DataTable dt = Data.GetDataTable(sql);

				if (dt.Rows.Count > 0)
				{
					// Only the first row is read; trimmed blank text counts as empty and triggers
					// the fallback to Description.
					longDesc = safeTrim(dt.Rows[0]["LongDescription"]);

					// if longDesc is empty, we will use the Regular Description for this...
					if (string.IsNullOrEmpty(longDesc))
						longDesc = safeTrim(dt.Rows[0]["Description"]);
				}
			}

			return longDesc;
		}

		private static string safeTrim (object obj)
		{
			// Null and DBNull both map to an empty string, so missing columns in the row never
			// produce the text of a null value.
			if (obj == null || obj == DBNull.Value) return string.Empty;
			return obj.ToString().Trim();
		}
	}
}
