/*
 * Describes one property for the UI by reading every value straight from the wrapped UserProperty,
 * so it always reflects the property's current state. The list variant adds the client list
 * definition and a blank-entry flag.
 */
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.UI
{
    public class UIPropDefn
    {
        protected internal UIPropDefn(UIDefn uiDefn, UserProperty prop)
        {
            UIDefn = uiDefn;
            Property = prop;
        }

        public UIDefn UIDefn { get; }

        /// <summary>
        /// Plain forwarders follow; none of them cache a value.
        /// </summary>
        public string ClientId => Property.ClientId;

        public string ControlClientId => Property.GetControlClientId();

        public string PropId => Property.Id;

        public UserProperty Property { get; }

        public PropertyDataType DataType => Property.DataType;

        public string ControlType => Property.ControlType;

        public string Caption => Property.Label;

        public bool Required => Property.IsRequired;

        public bool PromptOnChange => Property.PromptOnChange;

        public bool HasPropDisplayStateFormula => Property.HasPropDisplayStateFormula;

        public PropertyNullability Nullability => Property.Nullability;

        public bool Overridable => Property.IsOverridable;
    }

    /// <summary>
    /// Used for properties backed by a client list definition, which is fixed at construction.
    /// </summary>
    public sealed class UIListPropDefn : UIPropDefn
    {
        internal UIListPropDefn(UIDefn uiDefn, UserProperty prop, ClientListDefn listDefn)
            : base(uiDefn, prop)
        {
            ListDefn = listDefn;
        }

        public ClientListDefn ListDefn { get; }

        public bool AllowBlanks { get; internal set; }
    }
}
