using Renlerio.Common.Security;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common.Web;

using System.Web.UI;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
	/// <summary>
	/// Helper tooling for rendering standard page configuration section headings.
	/// </summary>
	public static class PageSectionHeading
	{

		/// <summary>
		/// Renders a simple page section heading.
		/// </summary>
		/// <param name="writer">The text writer to emit this heading's HTML to.</param>
		/// <param name="sectionId">The DOM ID to use for the containing element.</param>
		/// <param name="caption">The heading's caption.</param>
		/// <param name="pss">Settings for this heading.</param>
		/// <param name="strings">Strings that will be used for localization.</param>
		public static void Render(HtmlTextWriter writer, string sectionId, string caption, PageSectionSettings pss, StringCacheEntry strings)
		{

			// if header is hidden, just render the containing element and its anchor without any content
			if (pss.HeaderVisible == PageSectionHeaderVisible.False)
			{
				writer.Write("<div class=xRgnHdrHid>");
				writer.Write("<a name=expH{0}></a>", sectionId);
				writer.Write("</div>");
				return;
			}

			// open containing element

			writer.Write("<div class='xRgnHdr");
			if (pss.FixedHeaders.HasFlag(PageSectionFixedHeaders.Header))
				writer.Write(" fixed' fixed-header>");
			else
				writer.Write("'>");
			if (pss.ExpandCollapseMode != CategoryExpandCollapseMode.None)
			{
				writer.Write("<div class=xRgnHdrBtns>");
				// render button, but only if the heading supports button expansion
				if ((pss.ExpandCollapseMode & CategoryExpandCollapseMode.HeaderButton) == CategoryExpandCollapseMode.HeaderButton)
					writer.Write("<a id=hs onclick='expTogCat(event)' title='{0}'></a>", strings["TT_HS"]);
				writer.Write("</div>");
			}

			// caption

			if ((pss.ExpandCollapseMode & CategoryExpandCollapseMode.HeaderText) == CategoryExpandCollapseMode.HeaderText)
			{
				writer.Write("<span onclick='expTogCat(event)' title='{0}'>{1}</span>", strings["TT_HS"], caption);
			}
			else
			{
				writer.Write("<span>{0}</span>", caption);
			}

			// close heading

			writer.Write("<a name=expH{0}></a>", sectionId);
			writer.Write("</div>");

		}

		/// <summary>
		/// Renders a page configuration section heading per spec.
		/// </summary>
		/// <param name="writer">The text writer to emit this heading's HTML to.</param>
		/// <param name="cat">The CategoryPageSection instance.</param>
		/// <param name="userAccess"> </param>
		/// <param name="sectionId">The DOM ID to use for the containing element.</param>
		/// <param name="isGhosted">Describes whether this heading is on a mostly-read-only area.</param>
		/// <param name="caption">The heading's caption.</param>
		/// <param name="allowPopup">Describes whether popups are allowed for this category instance.</param>
		/// <param name="pss">Settings for this heading.</param>
		/// <param name="cs">Category settings.</param>
		/// <param name="ps">Category settings for the popup portion of the screen.</param>
		/// <param name="csb">Settings for the search box of this category.</param>
		/// <param name="locData"></param>
		/// <param name="isEditable"></param>
		public static void Render(
			 HtmlTextWriter writer,
			 CategoryPageSection cat,
			 UserAccess userAccess,
			 string sectionId,
			 bool isGhosted,
			 string caption,
			 bool allowPopup,
			 PageSectionSettings pss,
			 CategorySettings cs,
			 PopupSettings ps,
			 CategorySearchBox csb,
			 LocalizableTokenStringData locData,
			 bool isEditable
		  )
		{

			// if header is hidden, just render the containing element and its anchor without any content
			if (pss.HeaderVisible == PageSectionHeaderVisible.False)
			{
				writer.Write("<div class=xRgnHdrHid>");
				writer.Write("<a name=expH{0}></a>", sectionId);
				writer.Write("</div>");
				return;
			}

			// open containing element

			writer.Write("<div class='xRgnHdr");
			if (pss.FixedHeaders.HasFlag(PageSectionFixedHeaders.Header))
				writer.Write(" fixed' fixed-header>");
			else
				writer.Write("'>");

			var strings = locData.Strings;

			// determine which buttons to emit

			bool emitExpandCollapseButton = (pss.ExpandCollapseMode & CategoryExpandCollapseMode.HeaderButton) == CategoryExpandCollapseMode.HeaderButton;
			bool captionActsAsExpandCollapse = (pss.ExpandCollapseMode & CategoryExpandCollapseMode.HeaderText) == CategoryExpandCollapseMode.HeaderText;
			bool emitCreateNewButton = userAccess.CanEdit() && allowPopup && ps.DisplayMode == WebPopupDisplayMode.Header;

			bool emitHelpButton = !isGhosted && cs.ShowHelpIcon;

			// suppress overflow menu for ghosted categories
			bool emitOverflowMenu = !isGhosted && pss.ShowActionMenu;
			bool emitInlineAction = !isGhosted && emitExpandCollapseButton;

			//Always show search box for editor mode, never show for publisher mode (always ghosted)
			bool emitSearchBox = userAccess.CanEdit()
				&& !isGhosted //this is for editor mode only (ghosted=publisher mode)
				&& csb.Placement == SearchBoxPlacement.Header
				&& csb.Visible;

			// action area

			bool emitActionArea = emitCreateNewButton || emitSearchBox || emitHelpButton || emitOverflowMenu || emitInlineAction || cat.PopOut == PopOutOption.Allow;

			// render action button area if required

			if (emitActionArea)
			{

				writer.Write("<div class=xRgnHdrBtns>");

				if (emitCreateNewButton)
				{
					writer.Write("<a onclick=\"return expInvokeCategoryPopup('{0}');\"><img src='{1}/btnNew.png' /><span>{2}</span></a>", sectionId, WebPath.GetPath(WebUserPathEntry.UserContentImages), locData.Resolve(ps.AddOptionText));
				}

				if (emitSearchBox)
				{
					csb.EmitHtml(writer, sectionId, locData);
				}

				// help button

				if (emitHelpButton)
				{
					writer.Write("<a id=help onclick='return expCatHelp(event);' title='{0}'></a>", strings["TT_HELP"]);
				}

				//pinning buttons logic
				if (cat.Pin == PinOption.Allow && !cat.IsForPopOutWindow)
				{
					if (cat.CurrentPinState == PinState.Unpinned)
					{
						writer.Write("<a id=btnPin onclick='expPinUnpin(event)' title='{0}' class=pinned></a>", strings["TT_UNPIN"]);
					}
					else
					{
						writer.Write("<a id=btnPin onclick='expPinUnpin(event)' title='{0}'></a>", strings["TT_PIN"]);
					}
				}

				// popout/dock button

				if (cat.PopOut == PopOutOption.Allow && cat.Pin != PinOption.Always)
				{
					if (cat.IsForPopOutWindow)
					{
						writer.Write("<a id=pd onclick='expPopOutOrDock(event)' title='{0}'></a>", strings["TT_PD"]);
					}
					else
					{
						writer.Write("<a id=po onclick='expPopOutOrDock(event)' title='{0}'></a>", strings["TT_PO"]);
					}
				}

				// actions menu

				if (emitOverflowMenu)
				{
					writer.Write("<div id='c" + sectionId + "-am' class=xAM style='display:inline;'>");
					writer.Write("<a id=am onclick='expShowActionMenu(event)' title='{0}'></a>", strings["TT_AM"]);
					writer.Write("<div id='c" + sectionId + "-am-Menu' class=xAMDropdown style='display:none;'>");
					writer.Write("<a onclick='return expActionMenuToggle(event);' type=hs display=button showimage=''>{0}</a>", strings["AM_HS"]);
					writer.Write("<a onclick='return expPopOutOrDock(event);' type=pd display=button showimage=''>{0}</a>", strings["AM_POPD"]);
					writer.Write("<a onclick='return expPopOutMergeWith(event);' type=mwtemplate style='display:none;' display=button showimage=''>{0}</a>", strings["AM_POMW"]);

					// these two options are not present when category is editable
					if (!isEditable)
					{
						writer.Write("<a onclick=\"return expActionMenuAddOption(event);\" type=ao display=button showimage=''>{0}</a>", locData.Resolve(ps.AddOptionText));
						writer.Write("<a onclick='return expResetCategoryPropertiesEv(event);' type=rp display=button showimage=''>{0}</a>", strings["AM_RESET"]);
					}
					writer.Write("</div>");
					writer.Write("</div>");
				}

				// the actual expand/collapse button goes last
				if (emitInlineAction)
				{
					writer.Write("<a id=hs onclick='expTogCat(event)' title='{0}'></a>", strings["TT_HS"]);
				}

				writer.Write("</div>");
			}

			// caption

			if (captionActsAsExpandCollapse)
			{
				writer.Write("<span onclick='expTogCat(event)' title='{0}'>{1}</span>", strings["TT_HS"], caption);
			}
			else
			{
				writer.Write("<span>{0}</span>", caption);
			}

			// close heading

			writer.Write("<a name=expH{0}></a>", sectionId);
			writer.Write("</div>");

		}
	}
}
