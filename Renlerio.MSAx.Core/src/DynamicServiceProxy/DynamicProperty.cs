using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Renlerio.MPC.Utilities.DynamicServiceProxy
{
    public enum DynamicPropertyState
    {
        Unchanged,
        Modified
    }

    /// <summary>
    /// One property of a DynamicEntity: its declared type, name and value. A property whose type is
    /// a class of the proxy (or an array of such) also exposes its value as DynamicEntity objects;
    /// those take precedence over Value once they have been read or set.
    /// </summary>
    public class DynamicProperty
    {
        private object _value;
        private DynamicEntity _dynamicValue;
        private List<DynamicEntity> _dynamicValueList;
        private readonly Func<object, DynamicEntity> _entityFactory;

        public DynamicProperty(Type type, string name, object value)
            : this(type, name, value, null)
        {
        }

        /// <summary>
        /// entityFactory wraps nested native objects; an entity passes one that builds its own kind
        /// of entity, so nested entities are of the same class as their owner.
        /// </summary>
        public DynamicProperty(Type type, string name, object value, Func<object, DynamicEntity> entityFactory)
        {
            _entityFactory = entityFactory ?? (o => new DynamicEntity(o));
            Type = type ?? typeof(object);
            Name = name;
            _value = value;
        }

        public string Name { get; }

        public Type Type { get; }

        public Type PropertyType => Type;

        public DynamicPropertyState State { get; set; }

        /// <summary>
        /// The type of one element when the property is an array or a generic list; otherwise null.
        /// </summary>
        public Type ElementType => DynamicEntityUtil.GetElementType(Type);

        /// <summary>
        /// True when the value is (or would be) a nested entity rather than a simple value. A
        /// property declared as object (such as a change response's Entity) is judged by its value.
        /// </summary>
        public bool IsDynamicEntity => ElementType == null && DynamicEntityUtil.IsEntityType(Type == typeof(object) ? _value?.GetType() : Type);

        public bool IsDynamicEntityList => ElementType != null && DynamicEntityUtil.IsEntityType(ElementType);

        /// <summary>
        /// The native value; nested entities and lists are converted back to native objects.
        /// Setting it drops any DynamicEntity view of the old value and marks the property modified.
        /// </summary>
        public object Value
        {
            get
            {
                if (_dynamicValueList != null)
                    return DynamicEntityUtil.CreateCollection(Type, _dynamicValueList.Select(e => DynamicEntityUtil.CreateObjectFromDynamicEntity(e, e.ConcreteType ?? ElementType)));
                if (_dynamicValue != null)
                    return DynamicEntityUtil.CreateObjectFromDynamicEntity(_dynamicValue, _dynamicValue.ConcreteType ?? Type);
                return _value;
            }
            set
            {
                _value = value;
                _dynamicValue = null;
                _dynamicValueList = null;
                State = DynamicPropertyState.Modified;
            }
        }

        public DynamicEntity DynamicValue
        {
            get
            {
                if (_dynamicValue == null && _value != null && IsDynamicEntity)
                    _dynamicValue = _entityFactory(_value);
                return _dynamicValue;
            }
            set
            {
                _dynamicValue = value;
                _dynamicValueList = null;
                _value = null;
                State = DynamicPropertyState.Modified;
            }
        }

        /// <summary>
        /// The elements of an array or list property as entities; an empty list for a null value.
        /// </summary>
        public List<DynamicEntity> DynamicValueList
        {
            get
            {
                if (_dynamicValueList == null && IsDynamicEntityList)
                {
                    _dynamicValueList = _value is IEnumerable items
                        ? items.Cast<object>().Where(o => o != null).Select(_entityFactory).ToList()
                        : new List<DynamicEntity>();
                    _value = null;
                }
                return _dynamicValueList;
            }
            set
            {
                _dynamicValueList = value;
                _dynamicValue = null;
                _value = null;
                State = DynamicPropertyState.Modified;
            }
        }

        /// <summary>
        /// Appends a new element of the list's element type and returns it.
        /// </summary>
        public DynamicEntity AddDynamicValueToList()
        {
            return AddDynamicValueToList(ElementType);
        }

        /// <summary>
        /// Appends a new element of the given concrete type (a subtype of the element type, such as
        /// one choice of an abstract document entity) and returns it.
        /// </summary>
        public DynamicEntity AddDynamicValueToList(Type concreteType)
        {
            return addToList(concreteType, _entityFactory);
        }

        public T AddDynamicValueToList<T>() where T : DynamicEntity
        {
            return (T)addToList(ElementType, o => (T)Activator.CreateInstance(typeof(T), o));
        }

        private DynamicEntity addToList(Type concreteType, Func<object, DynamicEntity> wrap)
        {
            if (!IsDynamicEntityList || concreteType == null)
                throw new InvalidOperationException($"Property {Name} of type {Type} is not a list of entities.");

            var entity = wrap(Activator.CreateInstance(concreteType));
            DynamicValueList.Add(entity);
            State = DynamicPropertyState.Modified;
            return entity;
        }

        public override string ToString() => $"{Name} = {Value}";
    }

    /// <summary>
    /// The properties of a DynamicEntity by name, in any letter case (callers write "DataAreaId"
    /// for the OData "dataAreaId"). The string indexer reads and writes values.
    /// </summary>
    public class DynamicPropertyCollection : KeyedCollection<string, DynamicProperty>
    {
        public DynamicPropertyCollection() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        protected override string GetKeyForItem(DynamicProperty item) => item.Name;

        public bool ContainsKey(string name) => Contains(name);

        /// <summary>
        /// Returns null when there is no property of that name.
        /// </summary>
        public DynamicProperty GetProperty(string name)
        {
            return name != null && Dictionary != null && Dictionary.TryGetValue(name, out var p) ? p : null;
        }

        public new object this[string name]
        {
            get => GetProperty(name)?.Value;
            set
            {
                var p = GetProperty(name);
                if (p == null)
                    Add(new DynamicProperty(value?.GetType(), name, value) { State = DynamicPropertyState.Modified });
                else
                    p.Value = value;
            }
        }
    }
}
