/*
 * Gives configuration sections an optional "overrides" collection of "target" items.
 * IConfigElement is implemented through the section indexer, so ConfigurationHelper.GetValid can
 * read a property and write back a default. Override lookups go to ConfigurationHelper with this
 * section's collection.
 */
using System;
using System.Configuration;

namespace Renlerio.Common.Configuration.Settings
{
    public abstract class OverridableSectionBase : ConfigurationSection, IConfigElement
    {
        #region Declarations
        private const string
            SECTION_OVERRIDES = "overrides",
            SECTION_TARGET = "target";

        T IConfigElement.GetPropertyValue<T>(string propertyName, T defaultValue)
        {
            // A stored value of another type makes this cast throw, which GetValid catches and
            // then writes the default back.
            return (T)this[propertyName];
        }

        void IConfigElement.SetPropertyValue<T>(string propertyName, T value)
        {
            this[propertyName] = value;
        }
        #endregion

        #region Properties
        [ConfigurationProperty(SECTION_OVERRIDES, IsRequired = false, IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(OverrideTargetElement), AddItemName = SECTION_TARGET)]
        public OverrideTargetElementCollection Overrides => (OverrideTargetElementCollection)this[SECTION_OVERRIDES];
        #endregion

        #region Methods
        public string GetPropertyOverride(string propertyName)
        {
            return ConfigurationHelper.GetPropertyOverride(propertyName, Overrides);
        }

        public T GetProperty<T>(string propertyName, bool factorOverrides, Func<T> fnGetPropValue)
        {
            // Passing null when factorOverrides is false skips target evaluation and returns the
            // delegate's value as is.
            return ConfigurationHelper.GetProperty<T>(propertyName, factorOverrides ? Overrides : null, fnGetPropValue);
        }
        #endregion
    }
}
