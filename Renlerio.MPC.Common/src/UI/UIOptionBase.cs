/*
 * Base for every option shown in a page section. It holds the ids fixed at construction (option,
 * client, selection, category, joined category) and the display flags set internally by the code
 * that builds the page. The item template falls back to the section's item template, and the
 * property set falls back to the UI definition's unless a subclass overrides it. The optional
 * source object is kept private. It is used for reference-identity checks and to read a child
 * control display state when it is a Selection. Subclasses supply only the client-side handler
 * script.
 */
using Renlerio.Common.AbstractDataTypes;
using Renlerio.Common.Configuration;
using Renlerio.Common.Security;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.UI
{
    public abstract class UIOptionBase
    {
        private string _template;
        private readonly object _sourceObject;

        /// <summary>
        /// Stays decimal.MinValue until a price is assigned, so readers can tell an unassigned
        /// price from a real zero.
        /// </summary>
        private decimal _price = decimal.MinValue;
        protected UIOptionBase(UIDefnOptionPageSectionBase pageSection, string id, string cid, int? selectionId, object sourceObject = null, string catId = null, string catClientId = null, string joinedToCatClientId = null, bool selectorVisible = true)
        {
            PageSection = pageSection;
            Id = id;
            ClientId = cid;
            SelectionId = selectionId;
            _sourceObject = sourceObject;
            SelectorVisible = selectorVisible;
            CategoryId = catId;
            CategoryClientId = catClientId;
            JoinedToCatClientId = joinedToCatClientId;
        }

        public UIDefn UIDefn => PageSection.UIDefn;
        public UIDefnOptionPageSectionBase PageSection { get; }
        public string Id { get; }
        public string ClientId { get; }
        public int? SelectionId { get; }
        public virtual string DebugId => null;
        public string CategoryId { get; }
        public string CategoryClientId { get; }
        public string JoinedToCatClientId { get; }
        /// <summary>
        /// True only for the "_NOSEL" id that CategoryOption.GetNoneOption assigns.
        /// </summary>
        public bool IsNoneOption => "_NOSEL" == Id;
        public string Template
        {
            // An explicit template wins; assigning null falls back to the page section's item
            // template again.
            get { return _template ?? PageSection.ItemTemplate; }
            set { _template = value; }
        }

        public string HostOptionId { get; internal set; }
        public string Description { get; internal set; }
        public string LongDescription { get; internal set; }

        public virtual decimal Price
        {
            get { return _price; }
            internal set { _price = value; }
        }

        public string ImageUrl { get; internal set; }
        public bool Selected { get; internal set; }
        public bool SelectorVisible { get; internal set; }
        public string Group { get; internal set; }
        public bool IsStandard { get; internal set; }
        public bool IsBaseStandard { get; internal set; }
        public bool IsVariantStandard { get; internal set; }

        public virtual MasterPropertySet PropertySet => UIDefn.PropertySet;
        public ChildControlDisplayStates ChildControlDisplayState => getChildControlDisplayState();

        public abstract string ClientJS();

        /// <summary>
        /// Casts the selection's stored state to the flags enum when the source object is a
        /// Selection; any other source, or none, reports AllEnabled.
        /// </summary>
        private ChildControlDisplayStates getChildControlDisplayState()
        {
            var selectionWithCcds = _sourceObject as Selection;
            if (selectionWithCcds != null)
            {
                return (ChildControlDisplayStates)selectionWithCcds.ChildControlDisplayState;
            }

            return ChildControlDisplayStates.AllEnabled;
        }

        public bool IsSourceObject(object obj)
        {
            // Compares by reference, so only the exact object passed to the constructor matches,
            // not an equal copy.
            return obj == _sourceObject;
        }
    }
}
