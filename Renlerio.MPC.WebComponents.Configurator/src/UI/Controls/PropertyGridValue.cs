/*
 * Wraps an OptionProp as the value object handed to grid controls, and passes most of its state
 * straight through. When the prop has a dynamic list definition, the constructor marks the value
 * as a client-initialized combo box and stores the list, headers, metadata and current value as
 * named custom attributes, in that order. Callers read these through EnumCustomAttributes or look
 * one up with CustomAttribute. For other props, the attribute list is never created and both
 * readers return nothing.
 */
using System;
using System.Collections.Generic;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.WebComponents.Configurator.UI.Controls;
using Renlerio.MPC.Common.Controls;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
	#region PropertyGridValue
    
    [System.Diagnostics.DebuggerDisplay("CID: {ClientId}: {Value} [Hidden:{IsHidden}; IsError:{IsError}; Overridden:{IsOverridden}]")]
    internal sealed class PropertyGridValue
    {
        private readonly OptionProp _prop;
        /// <summary>
        /// Stays null unless createCustomAttributes runs, which here happens only for dynamic-list
        /// props.
        /// </summary>
        private List<Pair<string, object>> _customAttributes;

        public PropertyGridValue(OptionProp prop)
        {
            _prop = prop;
            // Defaults to None and is upgraded to ComboBox only when a dynamic list is present.
            ClientInitializedControlType = ClientInitializedControl.None;

            if (prop.DynamicListDefn != null)
            {
                ClientInitializedControlType = ClientInitializedControl.ComboBox;
                // Must run before the add calls below, which assume the list already exists.
                createCustomAttributes();
                addCustomAttribute("list", prop.DynamicListDefn.List);
                addCustomAttribute("headers", prop.DynamicListDefn.Headers);
                addCustomAttribute("metadata", prop.DynamicListDefn.Metadata);
                addCustomAttribute("selValue", prop.Value);
            }
        }

        public PropertyRenderContext RenderContext { get { return _prop.RenderContext; } }

        public String ClientId
        {
            get { return _prop.ClientId; }
        }

        public String PropertyId
        {
            get { return _prop.PropertyId; }
        }

        public Object Value
        {
            get { return _prop.Value; }
        }

        public Boolean IsHidden
        {
            get { return _prop.Hidden; }
        }

        public Boolean IsReadOnly
        {
            get { return _prop.IsReadOnly; }
        }
        
        public Boolean IsError
        {
            get { return _prop.Error; }
        }

        public Boolean IsPreviewable
        {
            get { return _prop.IsPreviewable; }
        }

        public Boolean IsOverridden
        {
            get { return _prop.IsOverridden; }
        }

        public bool HasList
        {
            get { return _prop.DynamicListDefn != null; }
        }
        
        public bool ContainsMarkup
        {
            get { return _prop.IsHtmlValue; }
        }

        public Boolean IsClientInitializedControl
        {
            // Follows ClientInitializedControlType, which callers can set, so the answer can
            // change after construction.
            get {return ClientInitializedControl.None != ClientInitializedControlType;}
        }

        public ClientInitializedControl ClientInitializedControlType { get; set; }

        /// <summary>
        /// Yields nothing when the attribute list was never created, and otherwise yields pairs in
        /// insertion order.
        /// </summary>
        public IEnumerable<Pair<string, object>> EnumCustomAttributes()
        {
            if (_customAttributes != null)
            {
                foreach (Pair<string, object> pair in _customAttributes)
                {
                    yield return pair;
                }
            }
        }

        /// <summary>
        /// Returns the first pair whose key matches. A missing key and a key stored with a null
        /// value both return null.
        /// </summary>
        public object CustomAttribute(String key)
        {
            object value = null;

            if (_customAttributes != null)
            {
                foreach (Pair<string, object> pair in _customAttributes)
                {
                    if (pair.First.AreEqual(key) == true)
                    {
                        value = pair.Second;
                        break;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Requires createCustomAttributes to have run first, otherwise the list is null and the
        /// call throws.
        /// </summary>
        private void addCustomAttribute(string attributeName, object attributeValue)
        {
            Pair<string, object> pair = new Pair<string, object>(attributeName, attributeValue);
            _customAttributes.Add(pair);
        }

        /// <summary>
        /// Idempotent: a second call keeps the existing list and its attributes.
        /// </summary>
        private void createCustomAttributes()
        {
            if (_customAttributes == null)
            {
                _customAttributes = new List<Pair<string, object>>();
            }
        }
    }

    #endregion
}
