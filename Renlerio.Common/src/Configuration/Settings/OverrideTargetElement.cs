/*
 * Describes override targets, each identified by a target type and a target value, with an
 * optional invert flag. The collection keys each element by type and value, so two elements with
 * the same pair share one key. Any attribute the element does not declare is kept by name instead
 * of raising an error, and GetOverrideValue returns it, or null when it was not given.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;

namespace Renlerio.Common.Configuration.Settings
{
    // Config. Element Collection
    public sealed class OverrideTargetElementCollection : ConfigElementCollection<OverrideTargetElement>
    {
        #region CONCRETE IMPLEMENTATIONS OF ConfigElementCollection<T>

        protected override string GetKey(OverrideTargetElement element)
        {
            // The key joins the type's string form, a colon and the value. For example, a type
            // whose string form is "UserName" with the value "ops" gives the key "UserName:ops".
            return element.TargetType.ToStringValue() + ":" + element.TargetValue;
        }

		#endregion
    }

    // Config. Element
    public sealed class OverrideTargetElement : ConfigurationElement, IConfigElement
    {
        #region CONSTANTS

        const string SETTING_TARGET_TYPE = "targetType";
        const string SETTING_TARGET_VALUE = "targetValue";
        const string SETTING_TARGET_INVERT = "targetInvert";

		#endregion

		#region IConfigElement IMPLEMENTATION

		/// <summary>
		/// Casts the raw indexer value, so T must match the declared type of the named property.
		/// </summary>
		T IConfigElement.GetPropertyValue<T>(string propertyName, T defaultValue)
        { return (T)this[propertyName]; }
        void IConfigElement.SetPropertyValue<T>(string propertyName, T value)
        { this[propertyName] = value; }

        #endregion

        #region PRIVATE CONFIG. ELEMENTS

        [ConfigurationProperty(SETTING_TARGET_TYPE, IsRequired = true)]
        [SettingsEditorInfo("Target Type")]
        public OverrideTargetType TargetType
        {
            get { return ConfigurationHelper.GetValid(this, SETTING_TARGET_TYPE, OverrideTargetType.UserName); }
            set { this[SETTING_TARGET_TYPE] = value; }
        }

        [ConfigurationProperty(SETTING_TARGET_VALUE, IsRequired = true)]
        [SettingsEditorInfo("Target Value")]
        public string TargetValue
        {
            get { return ConfigurationHelper.GetValid<string>(this, SETTING_TARGET_VALUE, null); }
            set { this[SETTING_TARGET_VALUE] = value; }
        }

        [ConfigurationProperty(SETTING_TARGET_INVERT, IsRequired = false)]
        [SettingsEditorInfo("Invert")]
        public bool TargetInvert
        {
            get { return ConfigurationHelper.GetValid(this, SETTING_TARGET_INVERT, false); }
            set { this[SETTING_TARGET_INVERT] = value; }
        }

		private Dictionary<string, string> _attribs;

		/// <summary>
		/// Returning true marks the attribute as handled, so an undeclared attribute does not make
		/// the section invalid. A repeated name keeps the last value.
		/// </summary>
		protected override bool OnDeserializeUnrecognizedAttribute(string name, string value)
        {
            if (_attribs == null)
            {
                // The dictionary is created only when the first undeclared attribute appears. It
                // uses the default case-sensitive comparer.
                _attribs = new Dictionary<string, string>();
            }
            _attribs[name] = value;
            return true;
        }
        public string GetOverrideValue(
            string attrib)
        {
            // With targetValue="ops" maxLogEntries="50", a lookup of "maxLogEntries" returns "50",
            // while "MaxLogEntries" returns null.
            if (_attribs == null || !_attribs.TryGetValue(attrib, out string overrideValue))
            {
                return null;
            }
            return overrideValue;
        }

        #endregion
    }
}
