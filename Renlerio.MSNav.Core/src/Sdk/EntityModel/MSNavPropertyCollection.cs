using System;
using System.Collections;
using System.Collections.Generic;

namespace Renlerio.MSNav.Core.Sdk.EntityModel
{
    /// <summary>
    /// Collection of <see cref="MSNavProperty"/>.
    /// </summary>
    /// <remarks>The enumeration can return null, in case the property value has been set from the client side.</remarks>
    public class MSNavPropertyCollection : ICollection<MSNavProperty>
    {
        /// <summary>
        /// Names are matched with the invariant culture and case-sensitively, so "No" and "no" are
        /// distinct properties.
        /// </summary>
        private readonly Dictionary<string, MSNavProperty> _properties = new Dictionary<string, MSNavProperty>(StringComparer.InvariantCulture);

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Collections.Generic.IEnumerator`1 and System.Collections.IEnumerator"/> that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<MSNavProperty> GetEnumerator()
        {
            return _properties.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(MSNavProperty item)
        {
            // A duplicate name throws ArgumentException from the dictionary.
            _properties.Add(item.Name, item);
        }

        public void Clear()
        {
            _properties.Clear();
        }

        public bool Contains(MSNavProperty item)
        {
            // This matches by value through a linear scan, unlike the name lookup in
            // Contains(string).
            return _properties.ContainsValue(item);
        }

        /// <summary>
        /// Determines whether the collection contains the property with the given name.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns><c>true</c> if the collection contains the property; <c>false</c> otherwise.</returns>
        public bool Contains(string propertyName)
        {
            return _properties.ContainsKey(propertyName);
        }

        public void CopyTo(MSNavProperty[] array, int arrayIndex)
        {
            _properties.Values.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Removes the specified item from the collection.
        /// </summary>
        public bool Remove(MSNavProperty item)
        {
            // Only the name is used, so this removes whatever property holds that name, even a
            // different instance.
            return _properties.Remove(item.Name);
        }

        /// <summary>
        /// Gets the number of elements contained in the collection.
        /// </summary>
        /// <returns>
        /// The number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1"/>.
        /// </returns>
        public int Count
        {
            get { return _properties.Count; }
        }

        /// <summary>
        /// Gets a value indicating whether the collection is read-only.
        /// </summary>
        /// <returns>true if the collection is read-only; otherwise, false.
        /// </returns>
        public bool IsReadOnly
        {
            get { return ((ICollection<KeyValuePair<string, MSNavProperty>>)_properties).IsReadOnly; }
        }

        /// <summary>
        /// Gets the <see cref="MSNavProperty"/> with the specified name.
        /// </summary>
        /// <value>The <see cref="MSNavProperty"/>.</value>
        /// <param name="propertyName">Name of the property.</param>
        public MSNavProperty GetProperty(string propertyName)
        {
            if (!_properties.ContainsKey(propertyName) || _properties[propertyName] == null)
                return null;
            return _properties[propertyName];
        }

        /// <summary>
        /// Determines whether the collection has the specified property.
        /// </summary>
        /// <param name="propertyName">Name of the property name.</param>
        /// <returns><c>true</c> if the collection has the property; <c>false</c> otherwise.</returns>
        public bool HasProperty(string propertyName)
        {
            return _properties.ContainsKey(propertyName) && _properties[propertyName] != null;
        }

        /// <summary>
        /// Sets the <see cref="MSNavProperty"/> with the specified property name.
        /// </summary>
        /// <value>The <see cref="MSNavProperty"/>.</value>
        /// <param name="propertyName">Name of the property.</param>
        public object this[string propertyName]
        {
            get
            {
                // A missing name gives null rather than throwing, so it cannot be told apart from
                // a null value.
                if (!_properties.ContainsKey(propertyName) || _properties[propertyName] == null)
                    return null;
                return _properties[propertyName].Value;
            }
            set
            {
                // Unlike the getter, setting an unknown name throws, so properties must be added
                // before they are assigned.
                if (!_properties.ContainsKey(propertyName))
                    throw new ArgumentException(string.Format("The property '{0}' does not exist in the collection.", propertyName));

                var entityProperty = _properties[propertyName];
                if (entityProperty != null)
                    entityProperty.Value = value;
            }
        }
    }
}
