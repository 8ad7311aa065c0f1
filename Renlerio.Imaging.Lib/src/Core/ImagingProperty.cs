/*
 * Describes one registered property (name, value type, owner type, default, read-only and attached
 * flags, metadata) and keeps a static registry of all registrations, keyed by owner type and then
 * by name. All four Register methods go through registerPrivate, which rejects a duplicate name on
 * the same owner or a default of the wrong type before adding to the registry. The read-only
 * variants return the property wrapped in an ImagingPropertyKey. GetPropertiesForOwner reads the
 * registry and can follow base types. Two instances are equal when name, property type and owner
 * type match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.Imaging.Lib.Core
{
    [Serializable]
    public sealed class ImagingProperty
    {
        /// <summary>
        /// An owner entry is created on the first AddProperty for that type and dropped by
        /// RemoveProperty once it is empty, so a cached owner holds at least one property.
        /// </summary>
        private class ImagingPropertyCache
        {
            private readonly Dictionary<Type, Dictionary<string, ImagingProperty>> _cache;

            public ImagingPropertyCache()
            {
                _cache = new Dictionary<Type, Dictionary<string, ImagingProperty>>();
            }

            /// <summary>
            /// With inheritingTypes, this recurses through BaseType until it passes object and
            /// reaches null, so any ancestor with registrations makes the result true.
            /// </summary>
            public bool IsOwnerCached(Type ownerType, bool inheritingTypes)
            {
                if (ownerType == null)
                    return false;

                if (_cache.ContainsKey(ownerType))
                    return true;

                if (inheritingTypes && IsOwnerCached(ownerType.BaseType, true))
                    return true;

                return false;
            }

            /// <summary>
            /// Checks the exact owner only, so a derived type may register a name its base type
            /// already uses.
            /// </summary>
            public bool IsPropertyCached(string name, Type ownerType)
            {
                if (!_cache.ContainsKey(ownerType))
                    return false;
                else if (!_cache[ownerType].ContainsKey(name))
                    return false;
                else
                    return true;
            }

            public void AddProperty(ImagingProperty property)
            {
                if (!_cache.ContainsKey(property.OwnerType))
                    _cache.Add(property.OwnerType, new Dictionary<string, ImagingProperty>());

                // Dictionary.Add throws on a duplicate name. registerPrivate checks
                // IsPropertyCached first so that this case gets its own message.
                _cache[property.OwnerType].Add(property.Name, property);
            }

            public void RemoveProperty(ImagingProperty property)
            {
                if (_cache.ContainsKey(property.OwnerType))
                {
                    _cache[property.OwnerType].Remove(property.Name);

                    if (_cache[property.OwnerType].Count == 0)
                        _cache.Remove(property.OwnerType);
                }
            }

            /// <summary>
            /// Lists the owner's own properties first, then those of each ancestor in order up the
            /// chain. Returns null when neither the owner nor any ancestor has entries.
            /// </summary>
            public IList<ImagingProperty> GetProperties(Type ownerType, bool inheritingTypes)
            {
                if (ownerType == null)
                    return null;
                
                if (!inheritingTypes && _cache.ContainsKey(ownerType))
                    return _cache[ownerType].Values.ToList();
                
                IList<ImagingProperty> propertiesFromOwner = null;
                if (_cache.ContainsKey(ownerType))
                    propertiesFromOwner = _cache[ownerType].Values.ToList();

                IList<ImagingProperty> propertiesFromBase = GetProperties(ownerType.BaseType, true);
                if (propertiesFromBase == null)
                    return propertiesFromOwner;

                // When the owner has no entries of its own, the base list is returned as it is.
                var newList = propertiesFromOwner != null ? propertiesFromOwner.Concat(propertiesFromBase) : null;
                return newList?.ToList() ?? propertiesFromBase;
            }
        }

        private static readonly ImagingPropertyCache _propertyCache;
        public static readonly object UnsetValue;

        /// <summary>
        /// Other types' static fields call Register while they initialize, so the cache and
        /// UnsetValue must already exist when that first call arrives.
        /// </summary>
        static ImagingProperty()
        {
            UnsetValue = new object();
            _propertyCache = new ImagingPropertyCache();
        }

        private ImagingProperty(string name, Type propertyType, Type ownerType, object defaultValue, bool isReadOnly, bool isAttached, ImagingPropertyMetadata metadata)
        {
            Name = name;
            PropertyType = propertyType;
            OwnerType = ownerType;
            DefaultValue = defaultValue;
            IsReadOnly = isReadOnly;
            IsAttached = isAttached;
            Metadata = metadata;
        }

        /// <summary>
        /// Returns null, not an empty list, when nothing matching is registered.
        /// </summary>
        public static IList<ImagingProperty> GetPropertiesForOwner(Type ownerType, bool inheritingTypes = false)
        {
            if (!_propertyCache.IsOwnerCached(ownerType, inheritingTypes))
                return null;
            
            return _propertyCache.GetProperties(ownerType, inheritingTypes);
        }

        private static ImagingProperty registerPrivate(string name, Type propertyType, Type ownerType, object defaultValue, bool isReadOnly, bool isAttached, ImagingPropertyMetadata metadata)
        {
            if (_propertyCache.IsPropertyCached(name, ownerType))
                throw new ArgumentException("Property with the name '" + name + "' is already registered to owner of type '" + ownerType.Name + "'");

            // A null default skips the type check, even for value types. A non-null default must
            // be an instance of propertyType, so an int 255 is rejected for a byte property while
            // (byte)255, as Color passes, is accepted.
            if (defaultValue != null && !propertyType.IsInstanceOfType(defaultValue))
                throw new ArgumentException(string.Format("Default value of '{0}' ({1}) is not assignable from property type '{2}'", defaultValue, defaultValue.GetType().Name, propertyType.Name));

            var property = new ImagingProperty(name, propertyType, ownerType, defaultValue, isReadOnly, isAttached, metadata);
            _propertyCache.AddProperty(property);

            return property;
        }

        public static ImagingProperty Register(string name, Type propertyType, Type ownerType, object defaultValue = null, ImagingPropertyMetadata metadata = null)
        {
            return registerPrivate(name, propertyType, ownerType, defaultValue, false, false, metadata);
        }

        /// <summary>
        /// The returned key carries the property in its Property member. SetValue with the key is
        /// how an owner writes the value, as Visual does for Effects.
        /// </summary>
        public static ImagingPropertyKey RegisterReadOnly(string name, Type propertyType, Type ownerType, object defaultValue = null, ImagingPropertyMetadata metadata = null)
        {
            return new ImagingPropertyKey(registerPrivate(name, propertyType, ownerType, defaultValue, true, false, metadata));
        }

        public static ImagingProperty RegisterAttached(string name, Type propertyType, Type ownerType, object defaultValue, ImagingPropertyMetadata metadata = null)
        {
            return registerPrivate(name, propertyType, ownerType, defaultValue, false, true, metadata);
        }

        public static ImagingPropertyKey RegisterAttachedReadOnly(string name, Type propertyType, Type ownerType, object defaultValue, ImagingPropertyMetadata metadata = null)
        {
            return new ImagingPropertyKey(registerPrivate(name, propertyType, ownerType, defaultValue, true, true, metadata));
        }
        
        public string Name { get; }

        public Type PropertyType { get; }

        public Type OwnerType { get; }

        public object DefaultValue { get; }

        public bool IsReadOnly { get; }

        internal bool IsAttached { get; }

        public ImagingPropertyMetadata Metadata { get; }

        /// <summary>
        /// Uses the same three fields as Equals, each folded in with the multiplier 397; null
        /// fields are skipped.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 0;
            if (Name != null)
                hashCode = (hashCode * 397) ^ Name.GetHashCode();
            if (PropertyType != null)
                hashCode = (hashCode * 397) ^ PropertyType.GetHashCode();
            if (OwnerType != null)
                hashCode = (hashCode * 397) ^ OwnerType.GetHashCode();
            return hashCode;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            else if (!(obj is ImagingProperty))
                return false;

            return Equals((ImagingProperty) obj);
        }

        /// <summary>
        /// Expects a non-null argument; the object overload filters out null and other types first.
        /// </summary>
        public bool Equals(ImagingProperty other)
        {
            return string.Equals(Name, other.Name) &&
                   PropertyType == other.PropertyType &&
                   OwnerType == other.OwnerType;
        }

        /// <summary>
        /// For example, the Alpha property registered on Color prints as Color.Alpha.
        /// </summary>
        public override string ToString()
        {
            return OwnerType.Name + "." + Name;
        }
    }
}
