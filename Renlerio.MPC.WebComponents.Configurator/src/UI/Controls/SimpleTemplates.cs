using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    /// <summary>A repeater template that writes fixed HTML (e.g. a list's opening or closing tags).</summary>
    internal class SimpleTextTemplate : ITemplate
    {
        public string Text { get; set; }

        public void InstantiateIn(Control container)
        {
            container.Controls.Add(new LiteralControl(Text));
        }
    }

    /// <summary>
    /// A repeater item template with one literal, which the subclass fills from the item's data when
    /// the item is data-bound.
    /// </summary>
    internal abstract class SimpleItemTemplateBase : ITemplate
    {
        protected Literal LiteralControl { get; private set; }

        public void InstantiateIn(Control container)
        {
            var literal = new Literal();
            literal.DataBinding += (sender, e) =>
            {
                LiteralControl = (Literal)sender;
                DataBind();
            };
            container.Controls.Add(literal);
        }

        protected abstract void DataBind();
    }
}
