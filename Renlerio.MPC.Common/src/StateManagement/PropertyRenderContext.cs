/*
 * Carries the optional category, option and selection ids used when rendering a property; each one
 * defaults to null and cannot change after construction.
 */
namespace Renlerio.MPC.Common.StateManagement
{
    public sealed class PropertyRenderContext
    {
        public PropertyRenderContext(string categoryId = null,
                                     string optionId = null,
                                     int? selectionId = null)
        {
            CategoryId = categoryId;
            OptionId = optionId;
            SelectionId = selectionId;
        }

        public string CategoryId {
            get;
        }

        public string OptionId
        {
            get;
        }

        public int? SelectionId
        {
            get;
        }
    }
}
