/*
 * Shared property fields with two owners. SelectionProperty belongs to a selection and
 * StaticProperty to a category, and each exposes its owner only through its interface. Both
 * constructors are internal, so the owner is fixed when the property is created.
 */
namespace Renlerio.MPC.Common.Sdk.ConfigModel
{
    public abstract class PropertyBase : IProperty
    {
        public string Id { get; set; }

        public string Value { get; set; }

        public bool Hide { get; set; }

        public bool IsOverridden { get; set; }

        public bool IsTimeZoneIndependent { get; set; }

        public bool IsRuntimeOnly { get; set; }
    }

    public sealed class SelectionProperty : PropertyBase, ISelectionProperty
    {
        private readonly Selection _selection;

        /// <summary>
        /// Set Id before handing this to Selection.AssignProperty, which stores the property under
        /// that key.
        /// </summary>
        internal SelectionProperty(Selection selection) : base()
        {
            _selection = selection;
        }

        ISelection ISelectionProperty.Selection => _selection;
    }

    public sealed class StaticProperty : PropertyBase, IStaticProperty
    {
        private readonly Category _category;

        internal StaticProperty(Category category) : base()
        {
            _category = category;
        }

        ICategory IStaticProperty.Category => _category;
    }
}
