/*
 * Adds optional child controls to the option root control for the option's display id and its
 * model-variant link, and fills them from the bound option just before the base render wraps
 * everything in the option's div. Every use of these child-control fields is null-checked, so a
 * derived control may lack any of them.
 */
namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    using Common;
    using Common.StateManagement;
    using Common.UI;
    using Core.Mpc.DataAccess;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    public abstract class CodeBehind_OptionBase : CodeBehind_OptionRootBase
    {
        protected OptionId oid;
        protected OptionDescLong odl;
        protected OptionDesc od;
        protected OptionPrice op;
        protected ModelVariantsLink mvl;
        protected CategoryId ci;
        protected CategoryDesc cd;
        protected internal string OptionId => this.DisplayId;
        protected internal int? SelectionId => this.Option.SelectionId;
        internal bool HasLongDescription => null != this.odl;
        protected internal string LongDescription => this.Option.LongDescription;

        /// <summary>
        /// Runs before base.Render so the children already hold their values when they are written.
        /// The link is hidden unless the option is a model option with variants; otherwise it gets
        /// the option's id.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            if (null != this.oid && this.oid.Visible)
            {
                this.oid.Text = this.OptionId;
            }
            if (null != this.mvl && !this.HasModelVariants)
            {
                this.mvl.Visible = false;
            }
            if (null != this.mvl && this.HasModelVariants)
            {
                this.mvl.ModelId = this.Option.Id;
            }
            base.Render(writer);
        }

        /// <summary>
        /// False for any option that is not a ModelOption.
        /// </summary>
        protected internal bool HasModelVariants => this.Option is ModelOption modelOption && modelOption.HasModelVariants;
    }
}
