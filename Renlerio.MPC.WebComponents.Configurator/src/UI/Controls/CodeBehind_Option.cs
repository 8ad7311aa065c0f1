/*
 * Renders one category option. Before the base rendering it passes category, option and selection
 * ids to the composite image, fills the property grid text and hands the option to the
 * child-configuration controls. PropertyGridControlText looks up the property-grid template under
 * the key set by SetPropertyGridInfo. When a non-empty template exists, it has the parent
 * CodeBehind_Category build an option-specific template: always for a selected option, and for an
 * unselected one only when the category has a previewable property. The result is a hidden linking
 * div, or an empty string when the selector type does not support property grids.
 */
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Controls;
using static Renlerio.MPC.Common.Controls.CategorySorting;
using Renlerio.MPC.Common.UI;
using System.Web.UI;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    public class CodeBehind_Option : CodeBehind_OptionBase
    {
        protected PropertyGrid pg;
        protected ChildConfigControls ccc;
        protected CloneOptionLink col;
        protected AddNewOptionLink anol;
        protected CompositeImage cimg;

        private string _propGridKey;

        internal void SetPropertyGridInfo(string propGridKey) { _propGridKey = propGridKey; }

        protected override void Render(HtmlTextWriter writer)
        {
            // The none option gets no image ids.
            if (cimg != null && !this.Option.IsNoneOption)
            {
                cimg.CatId = this.PageSectionControl.CategoryUIDefn.CategoryId;
                cimg.OptionId = this.OptionId;
                cimg.SelectionId = this.SelectionId;
            }

            if (this.pg != null && this.pg.Visible) { pg.Text = this.PropertyGridControlText; }

            if (this.ccc != null) { this.ccc.Option = this.Option; }

            base.Render(writer);
        }

        protected string PropertyGridControlText
        {
            get
            {
                var hasTemplate = false;
                var html = string.Empty;

                if (DoesControlTypeSupportPropGrid(this.SelectorControlIdPrefix))
                {
                    var cache = PropertyGridTemplateCache.Current(this.Option.UIDefn.UserState, this.Option.UIDefn.Engine);

                    // _propGridKey must be set through SetPropertyGridInfo before rendering, since
                    // it selects the cached category template.
                    hasTemplate = cache.GetTemplateHtml(_propGridKey).Length > 0;
                    var opt = (CategoryOption)this.Option;
                    if (hasTemplate && this.IsSelected)
                    {
                        // The naming container must be a CodeBehind_Category, or this cast throws
                        // InvalidCastException; the option is recorded as selected before its
                        // template is built.
                        var parent = (CodeBehind_Category)this.NamingContainer;
                        cache.AddSelectedOption(opt);
                        parent.CreatePropertyGridJavascript(opt.Category, opt);
                    }
                    else if (hasTemplate)
                    {
                        var parent = (CodeBehind_Category)this.NamingContainer;
                        if (parent.CategoryUIDefn.HasPreviewableProperty)
                        {
                            // Unselected options are registered as previews under their category's
                            // client id, and only when that category has a previewable property.
                            cache.AddPreviewOption(opt.CategoryClientId, opt.ClientId);
                            parent.CreatePropertyGridJavascript(opt.Category, opt);
                        }
                    }

                    // this hidden element is the linkage between the option div on the page and the
                    // property grid template in the PropertyGridTemplateCache.
                    html = string.Format("<div id=G{0} style='display:none;'></div>", this.ControlId);
                }

                return html;
            }
        }
    }
}
