/*
 * Writes the category bar's buttons as HTML into the supplied writer, either in one flat container
 * or in collapsible group containers. The constructor keeps the writer, the string cache and the
 * grouping flag, and builds a sorted view of the categories. Render then picks the flat or the
 * grouped path, and both paths write each button through writeCategory. The grouped path opens a
 * header and a container whenever the group Id changes, and closes the last one at the end.
 */
#region

using Renlerio.Common.Configuration.Settings;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using static Renlerio.MPC.Common.UI.UICategoryBar;
using Renlerio.MPC.Common.Web;
using Renlerio.MPC.WebComponents.Configurator.Handlers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;

#endregion

namespace Renlerio.MPC.WebComponents.Configurator.Controls
{
	/// <summary>
	///		Helper enumerable class for constructing a set of category bar buttons.
	/// </summary>
	internal sealed class CategoryList
	{
		private readonly HtmlTextWriter _output;
		private readonly IEnumerable<ICategory> _categories;
		private readonly StringCacheEntry _strings;
		private readonly bool _useGrouping;
		/// <summary>
		/// Theme folder name read from the site settings when the instance is created, used in the
		/// path of each info.svg icon.
		/// </summary>
		private string _siteTheme = ExpSettings.Site.UserInterface.Theme;

		// set in the constructor from the site settings
		private readonly bool _indicateSelectedCategories;

		/// <summary>
		///		Constructs a new instance of this class using the specified output items.
		/// </summary>
		internal CategoryList(HtmlTextWriter output, IEnumerable<ICategory> categories, StringCacheEntry strings, bool useGrouping)
		{
			_output = output;
			// Deferred query that puts PinClosed categories first, then PinOpen, then the rest,
			// because descending order on a bool puts true first. The sort is stable, so source
			// order is kept within each band, and a null source stays null, which Render treats as
			// nothing to write.
			_categories = categories?.OrderByDescending(x => x.InitialPinState == InitialPinState.PinClosed).ThenByDescending(x => x.InitialPinState == InitialPinState.PinOpen);
			_strings = strings;
			_useGrouping = useGrouping;
			_indicateSelectedCategories = ExpSettings.Site.UserInterface.CategoryBar.IndicateSelections;
		}

		/// <summary>
		///		Writes the category buttons to the <see cref="HtmlTextWriter"/> provided
		///		when this class was constructed.
		/// </summary>
		internal void Render()
		{
			if (_categories != null)
			{
				if (_useGrouping)
				    writeGrouped();
                else
                    write();
            }
		}

		private void write()
		{
		    _output.Write("<div class=xCbBtns>");

            foreach (var category in _categories)
                writeCategory(category);

            _output.Write("</div>");
        }

        private void writeGrouped()
		{
			// Id of the group whose container is open; a new header starts when the next grouped
			// category's Id differs.
			string prevGroupId = null;
			// Stays true until the first header is written, so each close, before a later header
			// or after the loop, runs only when a container is open.
			var isFirstGroup = true;
			var idx = 0;

		    foreach (var category in _categories)  // the iterator does a sort of group, by InitialPinState and examining category.InitialPinState
            {
                var group = category.Group;
                if (group != null)
                {
                    // Opens a group on the first grouped category, or when a non-null Id differs
                    // from the previous one; a later null Id joins the open container. Grouping is
                    // by adjacency, so Ids A, A, B, A give three containers: A, B, A.
                    if (idx == 0 || (group.Id != null && prevGroupId != group.Id))
                    {
                        if (!isFirstGroup)
                            closeGroupHeader();

                        // Each header gets its own open or closed state, so
                        // CollapsedWithFirstExpanded opens only the first header.
                        var catBarGrpHdrState = getCategoryGroupState(true, isFirstGroup);   // the catBarGroupHeaderInitialState is relevant for each group, not just the first using barstate=

                        // Counts errored categories with this group Id across the whole list, not
                        // just the adjacent run, by enumerating the query again; a null Id yields
                        // 0.
                        int errorCount = _categories.Count(c => c.Group?.Id != null && c.Group.Id.Equals(group.Id) && c.Error.Equals(true));
                        writeGroupHeader(group, catBarGrpHdrState, errorCount);

                        isFirstGroup = false;
                    }

                    writeCategory(category);

                    prevGroupId = group.Id;
                    idx++;
                }
            }

            // Closes the last container; skipped when no category had a group, in which case
            // nothing at all is written.
            if (!isFirstGroup)
                closeGroupHeader();
        }

        private void writeGroupHeader(ICategoryGroup group, string catBarState, int errorCount)
        {
            // Null Ids share the literal _other, which ends both the header id expCGH and the
            // container id expCG passed to expCatGrpHdr.
            string grpId = group.Id ?? "_other";

            bool hasDesc = !String.IsNullOrEmpty(group.Description);
            string catBarStyle = Renlerio.Common.Configuration.Settings.ExpSettings.Site.UserInterface.CategoryBar.Style.ToString();

            // all items for catBarStyleContinereMenu (aka stackedContainerMenu)
            // insert a group header and show full width divider(s) on the first entry for the group only, only when
            //   there is a group description available
            if (hasDesc)
            {
                string overviewImgIcon = string.Empty;
                if (!string.IsNullOrEmpty(group.OverviewUrl))
                {
                    string imgLoc = WebPath.GetPath(WebPathEntry.UIImages, WebPathType.VirtualNoSlash);
                    string infoLoc = WebPath.GetPath(WebPathEntry.InformationalImages, WebPathType.VirtualNoSlash);
                    overviewImgIcon = "<img src='" + infoLoc + "/" + _siteTheme + "/info.svg'" +
                                      " title='" + _strings["GEN_MSG_OVERVIEW"].Replace("{CATDESC}", group.Description) + "' class='xOverviewIcon' onclick='loadOverviewURL(\"SuperCategory\", \"" + group.Id + "\", \"" + group.Description + "\")'>";
                }

                _output.Write("<a id=expCGH" + grpId + " " +
                              $"class=xCbGrpHdr barstyle={Renlerio.Common.Configuration.Settings.ExpSettings.Site.UserInterface.CategoryBar.Style} " +
                              "barstate=" + catBarState + " onclick=\"return expCatGrpHdr('" + grpId + "');\"" +
                              (errorCount > 0 ? " barerror=" + errorCount : string.Empty) + ">" + group.Description + "</a>" + overviewImgIcon);
            }

            // The container is hidden only when a header exists to reopen it: a group without a
            // description is always shown, even when its state is closed.
            _output.Write("<div id=expCG" + grpId + " class=xCbBtns barstyle=" + catBarStyle + (hasDesc ? " grp" : string.Empty) +
                ((hasDesc && catBarState == "closed") ? " style='display:none'" : string.Empty) + ">");
        }

        private void closeGroupHeader()
        {
            _output.Write("</div>");
        }

        /// <summary>
        /// Maps the site's initial bar state to the open or closed attribute value; isGroup false,
        /// or any unlisted setting, gives open.
        /// </summary>
        private static string getCategoryGroupState(bool isGroup, bool isFirst)
        {
            var initialCategoryBarGroupState = "open"; // assume

            if (isGroup)
            {
                switch (ExpSettings.Site.UserInterface.CategoryBar.InitialState)
                {
                    case CategoryBarState.Collapsed:
                        initialCategoryBarGroupState = "closed";
                        break;

                    case CategoryBarState.CollapsedWithFirstExpanded:
                        initialCategoryBarGroupState = isFirst ? "open" : "closed";
                        break;

                    case CategoryBarState.Expanded:
                    default:
                        initialCategoryBarGroupState = "open";
                        break;
                }
            }

            return initialCategoryBarGroupState;
        }

        private void writeCategory(ICategory category)
        {
            string catClass = null;
            // Uses the hidden class when incompatible options are hidden and this one is disabled,
            // or when its display state is Disabled. An error then replaces it with xCbErr, so
            // errored categories stay visible.
            if ((category.HideIncompatOptions && category.Disabled) 
                || ClientDisplayState.Disabled == category.DisplayState)
            {
                catClass = " class=xCbHid";
            }
            if (category.Error)
                catClass = " class=xCbErr";

            // resolve the display text for the category
            string catName = _strings.ResolveString(category.DisplayText);

            StringBuilder str = new StringBuilder();  // to show overview # category icon
            
            string infoTag = string.Empty;
            if (!string.IsNullOrEmpty(category.OverviewUrl))
            {
                string imgLoc = WebPath.GetPath(WebPathEntry.UIImages, WebPathType.VirtualNoSlash);
                string infoLoc = WebPath.GetPath(WebPathEntry.InformationalImages, WebPathType.VirtualNoSlash);
                infoTag =
                    "<img src='" + infoLoc + "/" + _siteTheme + "/info.svg'" +
                    " title='" + _strings["GEN_MSG_OVERVIEW"].Replace("{CATDESC}", category.DisplayText) + 
                    "' class='xOverviewIcon' onclick='loadOverviewURL(\"Category\", \"" + category.ClientId + "\", \"" + category.DisplayText + "\")'>";
            }

            // With selection indication on, the link carries hasSel as 1 or 0; otherwise it starts
            // with a td opening tag. In both forms expMakeVisible gets the client Id, then the
            // group Id or undefined, then the tab Id or undefined.
            if (_indicateSelectedCategories)
                str.Append("<a" + catClass + " id=expCL" + category.ClientId + " onclick=\"return expMakeVisible('" + category.ClientId + "'," + (category.Group != null ? "'" + category.Group.Id + "'" : "undefined") + ","
                    + (category.TabId != null ? "'" + category.TabId + "'" : "undefined")
                    + ");\" hasSel=\"" + (category.HasSel ? "1" : "0") + "\">" + catName + "</a>" + infoTag);
            else
                str.Append("<td><a" + catClass + " id=expCL" + category.ClientId + " onclick=\"return expMakeVisible('" + category.ClientId + "'," + (category.Group != null ? "'" + category.Group.Id + "'" : "undefined") + ","
                    + (category.TabId != null ? "'" + category.TabId + "'" : "undefined")
                    + ");\">" + catName + "</a>" + infoTag);

            _output.Write(str.ToString());
        }
    }
}
