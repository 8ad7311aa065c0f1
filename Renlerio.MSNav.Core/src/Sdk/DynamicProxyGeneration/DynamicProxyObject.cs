/*
 * Base type for generated proxy data classes, giving reflection access to their public properties
 * by name so callers can read and write fields without compile-time types.
 */
using System.Reflection;

namespace Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration
{
    /// <summary>
    /// Represents the base class for all dynamically generated objects.
    /// </summary>
    public class DynamicProxyObject
    {
        internal T GetPropertyValue<T>(string propertyName)
        {
            var property = GetType().GetProperty(propertyName);

            if (property != null)
            {
                return (T)property.GetValue(this, null);
            }

            // A missing property yields default(T), such as null or 0; a value of another type
            // throws on the cast.
            return default(T);
        }

        internal void SetPropertyValue(string name, object value)
        {
            var property = GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty);

            // Unknown property names are ignored without error.
            if (property != null)
            {
                property.SetValue(this, value, null);
            }
        }
    }
}
