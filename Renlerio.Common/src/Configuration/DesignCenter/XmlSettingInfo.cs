using System;

namespace Renlerio.Common.Configuration.DesignCenter
{
    /// <summary>
    /// Describes various description elements of a setting.
    /// </summary>
    public class XmlSettingInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="XmlSettingInfo"/> class.
        /// </summary>
        /// <param name="section">Section containing the setting.</param>
        /// <param name="setting">Setting to which the following informations belongs.</param>
        /// <param name="elementName">Name of the element.</param>
        /// <param name="attribute">Name of the attribute.</param>
        /// <param name="value">Value of the setting.</param>
        public XmlSettingInfo(SettingSection section, Setting setting, String elementName, String attribute, String value)
        {
            // Values are stored without checks; any of them may be null.
            SettingSection = section;
            Setting = setting;
            ElementName = elementName;
            Attribute = attribute;
            // The value is kept as a string, whatever the type of the setting.
            Value = value;
        }

        /// <summary>
        /// Gets the setting section.
        /// </summary>
        public SettingSection SettingSection { get; private set; }

        /// <summary>
        /// Gets the setting.
        /// </summary>
        public Setting Setting { get; private set; }


        /// <summary>
        /// Gets the name of the element.
        /// </summary>
        public String ElementName { get; private set; }

        /// <summary>
        /// Gets the name of the element attribute.
        /// </summary>
        public String Attribute { get; private set; }

        /// <summary>
        /// Gets the value of the setting.
        /// </summary>
        public String Value { get; private set; }
    }
}
