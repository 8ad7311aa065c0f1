namespace Renlerio.Common.Web.Controls
{
    using System.Web.UI;

    /// <summary>
    /// The base class of the templates that build a templated control's content (repeater items,
    /// headers...): ASP.NET calls InstantiateIn once for each item.
    /// </summary>
    public abstract class TemplateBase : ITemplate
    {
        public abstract void InstantiateIn(Control container);
    }
}
