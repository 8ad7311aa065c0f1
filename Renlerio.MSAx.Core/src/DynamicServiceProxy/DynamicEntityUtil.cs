using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Renlerio.MPC.Utilities.DynamicServiceProxy
{
    /// <summary>
    /// Conversions between native proxy objects and DynamicEntity, by property name through
    /// reflection, so that code compiled before the proxy assembly existed can read and build its
    /// objects.
    /// </summary>
    public static class DynamicEntityUtil
    {
        /// <summary>
        /// Reads every public instance property of source into the entity, replacing what it held.
        /// An array or list source fills ArrayValues, one entity an element.
        /// </summary>
        public static void PopulateDynamicEntityFromObject(this DynamicEntity entity, object source)
        {
            entity.SourceObject = source;
            entity.ConcreteType = source?.GetType();
            entity.Properties = new DynamicPropertyCollection();
            entity.ArrayValues = new List<DynamicEntity>();
            if (source == null)
                return;

            var factory = EntityFactory(entity.GetType());
            if (GetElementType(entity.ConcreteType) != null)
            {
                foreach (var item in ((IEnumerable)source).Cast<object>().Where(o => o != null))
                    entity.ArrayValues.Add(factory(item));
                return;
            }

            foreach (var pi in readableProperties(entity.ConcreteType))
                entity.Properties.Add(new DynamicProperty(pi.PropertyType, pi.Name, pi.GetValue(source, null), factory));
        }

        /// <summary>
        /// Builds entities of the given DynamicEntity class around native objects, through its
        /// constructor taking the source object.
        /// </summary>
        public static Func<object, DynamicEntity> EntityFactory(Type entityClass)
        {
            if (entityClass == typeof(DynamicEntity) || entityClass.GetConstructor(new[] { typeof(object) }) == null)
                return o => new DynamicEntity(o);
            return o => (DynamicEntity)Activator.CreateInstance(entityClass, o);
        }

        public static object CreateObjectFromDynamicEntity(this DynamicEntity entity, Assembly assembly, string typeName)
        {
            var type = FindType(assembly, typeName) ?? throw new ArgumentException($"Type {typeName} not found in {assembly.GetName().Name}.", nameof(typeName));
            return CreateObjectFromDynamicEntity(entity, type);
        }

        /// <summary>
        /// Builds a new object of the type (the entity's own type when null) from the entity's
        /// values; for an array type, from its ArrayValues.
        /// </summary>
        public static object CreateObjectFromDynamicEntity(DynamicEntity entity, Type type)
        {
            if (entity == null)
                return null;
            type = type ?? entity.ConcreteType ?? throw new ArgumentNullException(nameof(type));

            var elementType = GetElementType(type);
            if (elementType != null)
                return CreateCollection(type, entity.ArrayValues.Select(e => CreateObjectFromDynamicEntity(e, pickType(e, elementType))));

            return PopulateObjectFromDynamicEntity(entity, Activator.CreateInstance(pickType(entity, type)));
        }

        /// <summary>
        /// Writes the entity's values into target's properties of the same names (properties the
        /// target lacks or can't set are skipped) and returns target.
        /// </summary>
        public static object PopulateObjectFromDynamicEntity(DynamicEntity entity, object target)
        {
            if (entity == null || target == null)
                return target;

            var targetType = target.GetType();
            foreach (var property in entity.Properties)
            {
                var pi = targetType.GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance);
                if (pi == null || !pi.CanWrite || pi.GetIndexParameters().Length > 0)
                    continue;

                object value;
                if (property.IsDynamicEntityList && property.DynamicValueList != null)
                {
                    var elementType = GetElementType(pi.PropertyType) ?? typeof(object);
                    value = CreateCollection(pi.PropertyType, property.DynamicValueList.Select(e => CreateObjectFromDynamicEntity(e, pickType(e, elementType))));
                }
                else if (property.IsDynamicEntity && property.DynamicValue != null)
                    value = CreateObjectFromDynamicEntity(property.DynamicValue, pickType(property.DynamicValue, pi.PropertyType));
                else
                    value = ConvertValue(property.Value, pi.PropertyType);

                pi.SetValue(target, value, null);
            }

            return target;
        }

        /// <summary>
        /// Converts a value to the type: enums from names or numbers, nullable and IConvertible
        /// values with the invariant culture, collections element by element, and objects of
        /// another assembly's same-named type property by property.
        /// </summary>
        public static object ConvertValue(object value, Type type)
        {
            if (value == null || type == null || type.IsInstanceOfType(value))
                return value;

            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (value is string s && s.Length == 0 && underlying != typeof(string) && underlying.IsValueType)
                return Nullable.GetUnderlyingType(type) != null ? null : Activator.CreateInstance(underlying);

            if (underlying.IsEnum)
                return value is string name ? Enum.Parse(underlying, name, true) : Enum.ToObject(underlying, value);
            if (underlying == typeof(Guid))
                return Guid.Parse(value.ToString());
            if (underlying == typeof(DateTimeOffset) && value is DateTime dt)
                return new DateTimeOffset(dt);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying))
                return Convert.ChangeType(value is Enum ? Convert.ToInt32(value) : value, underlying, CultureInfo.InvariantCulture);

            var elementType = GetElementType(type);
            if (elementType != null && value is IEnumerable items)
                return CreateCollection(type, items.Cast<object>().Select(o => ConvertValue(o, elementType)));

            if (IsEntityType(underlying))
                return CreateObjectFromDynamicEntity(new DynamicEntity(value), underlying);

            return value;
        }

        /// <summary>
        /// The element type of an array or generic collection type (not of string); else null.
        /// </summary>
        public static Type GetElementType(Type type)
        {
            if (type == null || type == typeof(string))
                return null;
            if (type.IsArray)
                return type.GetElementType();
            if (type.IsGenericType && typeof(IEnumerable).IsAssignableFrom(type) && type.GetGenericArguments().Length == 1)
                return type.GetGenericArguments()[0];
            return null;
        }

        /// <summary>
        /// A class that is read property by property: not string, object, a collection or a type
        /// of the framework itself.
        /// </summary>
        public static bool IsEntityType(Type type)
        {
            return type != null && type.IsClass && type != typeof(string) && type != typeof(object) && !type.IsArray
                   && !typeof(IEnumerable).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly
                   && !(type.Namespace ?? string.Empty).StartsWith("System", StringComparison.Ordinal);
        }

        /// <summary>
        /// Builds an array, or a list of the collection type (List&lt;T&gt; for interfaces), holding
        /// the items.
        /// </summary>
        public static object CreateCollection(Type collectionType, IEnumerable<object> items)
        {
            var elementType = GetElementType(collectionType) ?? typeof(object);
            var list = items.ToList();
            if (collectionType.IsArray)
            {
                var array = Array.CreateInstance(elementType, list.Count);
                for (int i = 0; i < list.Count; i++)
                    array.SetValue(list[i], i);
                return array;
            }

            var concrete = collectionType.IsInterface || collectionType.IsAbstract ? typeof(List<>).MakeGenericType(elementType) : collectionType;
            var collection = Activator.CreateInstance(concrete);
            var add = concrete.GetMethod("Add", new[] { elementType });
            foreach (var item in list)
                add.Invoke(collection, new[] { item });
            return collection;
        }

        /// <summary>
        /// The type of the name in the assembly: by full name first, then by simple name.
        /// </summary>
        public static Type FindType(Assembly assembly, string typeName)
        {
            return assembly?.GetType(typeName)
                   ?? assembly?.GetTypes().FirstOrDefault(t => t.Name == typeName || t.FullName == typeName);
        }

        /// <summary>
        /// The entity's own type when it fits the target (a subtype of an abstract element type),
        /// else the target type.
        /// </summary>
        private static Type pickType(DynamicEntity entity, Type target)
        {
            var own = entity?.ConcreteType;
            return own != null && target.IsAssignableFrom(own) && !own.IsArray ? own : target;
        }

        private static IEnumerable<PropertyInfo> readableProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0);
        }
    }
}
