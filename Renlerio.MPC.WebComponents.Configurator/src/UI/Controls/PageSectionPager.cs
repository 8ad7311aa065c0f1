/*
 * Writes the HTML for a paging bar that navigates a paged list of options, as one div whose
 * buttons carry the client id and target page index for the client-side page handlers. Render
 * derives the visible item range and the last page index from zero-based paging arguments, then
 * emits image buttons, a window of numbered links and an editable box for the current page through
 * the private helpers. Each helper writes raw markup straight to the same writer, so the order of
 * calls is the order of the output.
 */
using Renlerio.MPC.Common.Controls;
using Renlerio.MPC.Common.Integration;
using System;
using System.Web.UI;
using WebUserPathEntry = Renlerio.MPC.Common.Integration.WebUserPathEntry;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    /// <summary>
    /// Contains methods to render paging navigation buttons (Also known as "nav" in Web UI.)
    /// Use this to render a pager either at the top or bottom of the section.
    /// </summary>
    public static class PageSectionPager
    {
        public static void Render(HtmlTextWriter writer, string catClientId, CatPagingLocation location, int pageIndex, int pageSize, int totalOptionCount, bool isFixedTop)
        {
            writer.Write("<div class='xRgnNav");
            // Both branches give the div the 'fixed' class; only a pager at the top with
            // isFixedTop set also gets the valueless fixed-nav-bar attribute.
            if (location == CatPagingLocation.Top && isFixedTop)
            {
                writer.Write(" fixed' fixed-nav-bar");
            }
            else
            {
                writer.Write(" fixed'");
            }
            writer.Write(" placement='");
            writer.Write(location.ToString());
            writer.Write("'>");

            // Some simple math: 
            //  pageIndex starts at 0 and is actually pageNumber - 1.
            //  To get the first visible option on a page, we take the pageSize times the pageIndex, then add 1 to correct.
            //  To get the last visible option, we add the pageSize to whatever we got as the first item
            //
            int firstOption = pageSize * pageIndex;
            // The end is clamped so a short final page reports the true count: with 45 items,
            // pageSize 20 and pageIndex 2, firstOption is 40, lastOption 60 becomes 45, and the
            // text shows items 41 to 45.
            int lastOption = firstOption + pageSize;
            if (lastOption > totalOptionCount)
            {
                lastOption = totalOptionCount;
            }

            // Despite its name this holds the last zero-based page index, not the count: 45 items
            // at pageSize 20 give Ceiling(2.25) = 3, minus 1 = 2, so the text prints "of 3" and
            // the last button targets index 2.
            int pageCount = (int)Math.Ceiling((double)totalOptionCount / (double)pageSize) - 1;
            writer.Write("<span>Page {0} of {1} ( Items {2} to {3} of {4} )</span>", pageIndex + 1, pageCount + 1, firstOption + 1, lastOption, totalOptionCount);
            // Write a "Last" button >||
            string stylePath = WebPath.GetPath(WebUserPathEntry.BrandStyle, WebPathType.Relative);
            // The buttons are written in reverse order, from last, next, the numbered pages from
            // high to low, prev and then first. Next and last are disabled on the last page, so
            // the out-of-range index pageCount + 1 written for next is never acted on.
            renderImageButton(writer, "last", catClientId, pageCount, stylePath, "btnLast.png", pageIndex < pageCount);
            renderImageButton(writer, "next", catClientId, pageIndex + 1, stylePath, "btnNext.png", pageIndex < pageCount);

            // Visits at most five indices, from pageIndex + 2 down to pageIndex - 2, and keeps
            // those within 0..pageCount. With pageIndex 0 and pageCount 2 it visits 2, 1, 0, -1
            // and -2, giving links for pages 3 and 2 and the input for page 1.
            for (int targetIndex = pageIndex + 2; targetIndex > pageIndex - 3; targetIndex--)
            {
                if (targetIndex >= 0 && targetIndex <= pageCount)
                {
                    if (targetIndex == pageIndex)
                    {
                        // The current page is an editable box instead of a link, so the user can
                        // type any page number.
                        renderInputField(writer, catClientId, targetIndex);
                    }
                    else
                    {
                        renderTextButton(writer, catClientId, targetIndex, (targetIndex + 1).ToString(), targetIndex == pageIndex); 
                    }
                }
            }

            renderImageButton(writer, "prev", catClientId, pageIndex - 1, stylePath, "btnPrev.png", pageIndex > 0);
            renderImageButton(writer, "first", catClientId, 0, stylePath, "btnFirst.png", pageIndex > 0);

            writer.Write("</div>");
        }

        /// <summary>
        /// A disabled button gets the extra 'dis' class and no onclick handler, but it still
        /// carries its cid and pageindex attributes.
        /// </summary>
        private static void renderImageButton(HtmlTextWriter writer, string cssClass, string catClientId, int targetPage, string stylePath, string imageFileName, bool enabled)
        {
            writer.Write("<a class='imageButton");
            writer.Write(" ");
            writer.Write(cssClass);
            if (!enabled)
            {
                writer.Write(" dis");
            }
            writer.Write("'");
            renderAttribute(writer, "cid", catClientId);
            renderAttribute(writer, "pageindex", targetPage.ToString());
            if (enabled)
            {
                writer.Write(" onclick='return expGoToCatPage(event);'");
            }
            writer.Write("><img src='");
            writer.Write(stylePath);
            writer.Write("/");
            writer.Write(imageFileName);
            writer.Write("' /></a>");
        }

        private static void renderTextButton(HtmlTextWriter writer, string catClientId, int targetPage, String text, bool isCurrent)
        {
            string cssClass = "textButton" + (isCurrent ? " sel" : String.Empty);
            writer.Write("<a class='");
            writer.Write(cssClass);
            writer.Write("'");
            renderAttribute(writer, "cid", catClientId);
            renderAttribute(writer, "pageindex", targetPage.ToString());
            writer.Write(" onclick='return expGoToCatPage(event);'");
            writer.Write(">");
            writer.Write(text);
            writer.Write("</a>");
        }

        /// <summary>
        /// Shows the one-based page number and has no pageindex attribute. Pressing a key runs
        /// changeOnEnter, and a change of the value runs expGoToCatPage.
        /// </summary>
        private static void renderInputField(HtmlTextWriter writer, string catClientId, int targetPage)
        {
            writer.Write("<input type='text' class='input' value='");
            writer.Write((targetPage + 1).ToString());
            writer.Write("'");
            renderAttribute(writer, "cid", catClientId);
            writer.Write(" onkeypress='return changeOnEnter(event);'");
            writer.Write(" onchange='expGoToCatPage(event);'");
            writer.Write(" />");
        }

        /// <summary>
        /// Writes name='value' with a leading space, putting the value inside single quotes exactly
        /// as given.
        /// </summary>
        private static void renderAttribute(HtmlTextWriter writer, string name, string value)
        {
            writer.Write(" ");
            writer.Write(name);
            writer.Write("='");
            writer.Write(value);
            writer.Write("'");
        }
    }
}
