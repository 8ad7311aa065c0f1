using System;
using System.Reflection;

namespace Renlerio.Common.Configuration.DesignCenter
{
    /// <summary>
    /// Represents legacy Design Center registry name information for configurable settings. (See DesignCenterSettings.<code>GetXmlValue(DesignCenterSection, DesignCenterSettings)</code>)
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class LegacyDCRegistryInfoAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LegacyDCRegistryInfoAttribute"/> class.
        /// </summary>
        /// <param name="appName">Name of the app.</param>
        /// <param name="keyName">Name of the key.</param>
        /// <param name="valueName">Name of the value.</param>
        public LegacyDCRegistryInfoAttribute(String appName, String keyName, String valueName)
        {
            AppName = appName;
            KeyName = keyName;
            ValueName = valueName;
        }

        /// <summary>
        /// Gets the name of the app.
        /// </summary>
        /// <value>The name of the app.</value>
        public String AppName { get; private set; }

        /// <summary>
        /// Gets the name of the key.
        /// </summary>
        /// <value>The name of the key.</value>
        public String KeyName { get; private set; }

        /// <summary>
        /// Gets the name of the value.
        /// </summary>
        /// <value>The name of the value.</value>
        public String ValueName { get; private set; }

        /// <summary>
        /// Returns the registry data for a setting in the legacy registry-based settings.
        /// </summary>
        /// <typeparam name="T">The enum type.</typeparam>
        /// <param name="sourceType">Type of the source.</param>
        /// <returns>An <code>LegacyDCRegistryInfoAttribute</code> containing the registry location values, <code>null</code> if not found.</returns>
        public static LegacyDCRegistryInfoAttribute GetAttribute<T>(T sourceType)
        {
            // The field is found by the value's ToString() name, so this suits enum members; a
            // combined flags value or an undefined number has no field, and null is returned.
            FieldInfo fi = typeof(T).GetField(sourceType.ToString());
            if (fi == null)
            {
                // A value with no matching field has no registry info.
                return null;
            }

            // Only the attribute declared directly on the field is read.
            LegacyDCRegistryInfoAttribute[] attribs = fi.GetCustomAttributes(typeof(LegacyDCRegistryInfoAttribute), false) as LegacyDCRegistryInfoAttribute[];

            // Returns null when the field has no LegacyDCRegistryInfo attribute.
            return ((attribs == null) || (attribs.Length == 0)) ? null : attribs[0];
        }
    }
}
