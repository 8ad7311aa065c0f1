using System;

namespace Renlerio.Common.Configuration.DesignCenter
{
    /// <summary>
    /// Specifies the form element name with a <code>DesignCenterSettings</code> attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class FormXmlSettingsAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FormXmlSettingsAttribute"/> class.
        /// </summary>
        /// <param name="formName">Name of the form.</param>
        public FormXmlSettingsAttribute(String formName)
        {
            // The form name is stored as given; null is not rejected.
            FormName = formName;
        }

        /// <summary>
        /// Gets the name of the form.
        /// </summary>
        /// <value>The name of the form.</value>
        public String FormName { get; private set; }

        /// <summary>
        /// Gets the specified attribute on a type.
        /// </summary>
        /// <typeparam name="T">The type declaring the attribute.</typeparam>
        /// <param name="sourceType">Type of the source.</param>
        /// <returns>An instance of the <code>FormXmlSettingsAttribute</code> declared on the type, <code>null</code> if the attribute was not found.</returns>
        public static FormXmlSettingsAttribute GetAttribute<T>(T sourceType)
        {
            // The lookup uses the static type T, not the runtime type of sourceType, and inherited
            // attributes are ignored.
            FormXmlSettingsAttribute[] attribs = typeof(T).GetCustomAttributes(typeof(FormXmlSettingsAttribute), false) as FormXmlSettingsAttribute[];

            // AttributeUsage allows only one instance, so the first element is the only one.
            return ((attribs == null) || (attribs.Length == 0)) ? null : attribs[0];
        }
    }
}
