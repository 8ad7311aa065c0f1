/*
 * Builds the HTML fragment of object links shown beside one configurator option. It looks the
 * option up in the current engine and collects its category's links: category-wide defaults plus
 * links mapped to this exact option. Each link becomes an icon, a text span and/or a placeholder,
 * depending on its style flags. Any exception is logged and turns into a null result.
 */
using Renlerio.Common.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Configurator;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;
using Renlerio.Core.Utility;

using System;
using System.Linq;
using System.Text;
namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
	/// <summary>
	/// Helper class with methods to construct the html for
	/// Object Links on different parts of the UI 
	/// </summary>
	static class ObjectLinkHelper
	{

		/// <summary>
		/// Add the Object Link HTML for the given option.  Returns null if no links are defined.
		/// </summary>
		/// <param name="optionId"></param>
		/// <param name="layoutType"></param>
		/// <returns></returns>
		public static string BuildObjectLink(string optionId, DisplayLayoutType layoutType)
		{
			// The "_NOSEL" id short-circuits to null before the engine is touched.
			if (string.Equals(optionId, "_NOSEL"))
				return null;

			try
			{
				var objText = new StringBuilder();
				var engine = UserState.Util.GetEngineDirect();
				var opt = engine.CategoryOptionInfo.GetOptionById(optionId);
				var cat = opt.Category;
				// A category-default link is kept only when its style is not Omit, while an
				// option-mapped link is kept only when its ObjectId matches optionId, whatever its
				// style.
				var objectLinks = cat.EnumObjectLinks().
					Where(x => ( x.Style != ObjectLinkStyle.Omit && x.MapType == ObjectLink.ObjectLinkMapType.CategoryOptionDefault ) || ( x.MapType == ObjectLink.ObjectLinkMapType.Option && x.ObjectId.AreEqual(optionId) ) ).ToList();
				if (objectLinks.Count > 0)
				{
					//span padding around each link
					if (layoutType == DisplayLayoutType.Grid)
						objText.Append("<span style='margin-left:15px; margin-right:30px'>");

					//iterate through the found links
					foreach (var objectLink in objectLinks)
					{
						// An option-mapped link overrides a category default with the same LinkId,
						// so the default is skipped and that link renders only once.
						if (!(objectLink.MapType == ObjectLink.ObjectLinkMapType.CategoryOptionDefault && objectLinks.Any(x => x.MapType == ObjectLink.ObjectLinkMapType.Option && x.LinkId.AreEqual(objectLink.LinkId))))
						{
							string onClickFuncText = null;
							string disabledClassText = null;
							// A disabled link gets the extra " disabled" class and no onclick, so
							// it renders but cannot fire handleObjectLink.
							if (objectLink.StyleOptions.HasFlag(ObjectLinkStyle.Disabled))
							{
								disabledClassText = " disabled";
							}
							else
							{
								onClickFuncText = $"onclick=\"handleObjectLink('{System.Web.HttpUtility.JavaScriptStringEncode(System.Convert.ToString(objectLink.LinkId))}', '{System.Web.HttpUtility.JavaScriptStringEncode(optionId)}')\"";
							}
							// A link with no Url produces no markup at all, even if it has an
							// image or text.
							if (!string.IsNullOrEmpty(objectLink.Url))
							{
								if (!string.IsNullOrEmpty(objectLink.ImageUrl))
								{
									// Auto shows the image when one is set, so a link flagged Auto
									// with both ImageUrl and Text emits an icon followed by a text
									// span.
									if (objectLink.StyleOptions.HasFlag(ObjectLinkStyle.Auto) || objectLink.StyleOptions.HasFlag(ObjectLinkStyle.ImageOnly))
									{
										// The publish set guid plus "_" is passed along with the
										// image path when building the icon URL.
										string iconSource = ControlHelper.GetImageUrl(objectLink.ImageUrl, engine.PublishSetGuid.ToString() + "_", null);

										objText.Append("<img src='" + System.Web.HttpUtility.HtmlEncode(iconSource) + "' class='xObjectLinkIcon" + disabledClassText + "' title='" + System.Web.HttpUtility.HtmlEncode(objectLink.ToolTip) + "' " + onClickFuncText + ">");
									}
								}
								if (!string.IsNullOrEmpty(objectLink.Text))
								{
									if (objectLink.StyleOptions.HasFlag(ObjectLinkStyle.Auto) || objectLink.StyleOptions.HasFlag(ObjectLinkStyle.TextOnly))
									{
										objText.Append("<span class='xObjectLinkText" + disabledClassText + "' title='" + System.Web.HttpUtility.HtmlEncode(objectLink.ToolTip) + "' " + onClickFuncText + ">" + System.Web.HttpUtility.HtmlEncode(objectLink.Text) + "</span>");
									}

								}
								// Placeholder adds an empty icon-class span, independent of the
								// Url's image and text.
								if (objectLink.StyleOptions.HasFlag(ObjectLinkStyle.Placeholder))
								{
									objText.Append("<span class='xObjectLinkIcon" + disabledClassText + "'></span>");
								}

							}
						}
					}
					if (layoutType == DisplayLayoutType.Grid)
						objText.Append("</span>");
				}
				// When no link survives the filter, this returns an empty string rather than null.
				return objText.ToString();
			}
			catch (Exception ex)
			{
				// The error is swallowed after logging, and execution falls through to the null
				// return.
				Log.WriteException(ex, "Error rendering Object Links for Option ID: '" + optionId + "'");
			}
			return null;
		}

		/// <summary>
		/// Add the Object Link HTML for the given option.  Returns null if no links are defined.
		/// </summary> 
		public static string BuildObjectLinks(UIOptionBase option, DisplayLayoutType layoutType)
		{
			return BuildObjectLink(option.Id, layoutType);
		}

	}
}
