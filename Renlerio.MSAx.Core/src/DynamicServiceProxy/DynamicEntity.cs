using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.MPC.Utilities.DynamicServiceProxy
{
    /// <summary>
    /// A typeless view of an object of a run-time generated proxy assembly: its public properties
    /// by name, nested entities for class-typed properties and lists for array properties. An array
    /// result (such as the EntityKey[] a create returns) is held in ArrayValues.
    /// </summary>
    public class DynamicEntity
    {
        public DynamicEntity()
        {
            Properties = new DynamicPropertyCollection();
            ArrayValues = new List<DynamicEntity>();
        }

        public DynamicEntity(object sourceObj) : this()
        {
            this.PopulateDynamicEntityFromObject(sourceObj);
        }

        /// <summary>
        /// The type of the native object this entity stands for.
        /// </summary>
        public Type ConcreteType { get; set; }

        /// <summary>
        /// The native object the entity was read from; null for entities built from nothing.
        /// </summary>
        public object SourceObject { get; set; }

        public List<DynamicEntity> ArrayValues { get; set; }

        public DynamicPropertyCollection Properties { get; set; }

        public DynamicProperty this[string propertyName] => Properties.GetProperty(propertyName);

        public DynamicProperty GetProperty(string propertyName) => Properties.GetProperty(propertyName);

        public object GetValue(string propertyName)
        {
            return Properties.GetProperty(propertyName)?.Value;
        }

        public void SetValue(string propertyName, object value)
        {
            SetValue(propertyName, value, false);
        }

        /// <summary>
        /// Sets the value, adding the property when the entity lacks it. With setSpecified the
        /// companion "…Specified" flag that XML serialization checks is set to true too.
        /// </summary>
        public void SetValue(string propertyName, object value, bool setSpecified)
        {
            var property = Properties.GetProperty(propertyName);
            if (property == null)
                Properties.Add(property = new DynamicProperty(value?.GetType(), propertyName, null));

            property.Value = DynamicEntityUtil.ConvertValue(value, property.Type);

            if (setSpecified)
            {
                var specified = Properties.GetProperty(propertyName + "Specified");
                if (specified != null)
                    specified.Value = true;
            }
        }

        public DynamicEntity GetDynamicValue(string propertyName)
        {
            return Properties.GetProperty(propertyName)?.DynamicValue;
        }

        public List<DynamicEntity> GetDynamicValueList(string propertyName)
        {
            return Properties.GetProperty(propertyName)?.DynamicValueList;
        }

        /// <summary>
        /// Null when the list is missing or shorter than index + 1.
        /// </summary>
        public DynamicEntity GetDynamicValueFromList(string propertyName, int index)
        {
            var list = GetDynamicValueList(propertyName);
            return list != null && index >= 0 && index < list.Count ? list[index] : null;
        }

        public DynamicEntity AddDynamicValueToList(string propertyName)
        {
            return getExistingProperty(propertyName).AddDynamicValueToList();
        }

        /// <summary>
        /// Adds an element of the named concrete type, looked up in the assembly of the entity's
        /// own type by full or simple name.
        /// </summary>
        public DynamicEntity AddDynamicValueToList(string propertyName, string concreteTypeName)
        {
            var property = getExistingProperty(propertyName);
            var type = DynamicEntityUtil.FindType((ConcreteType ?? property.ElementType).Assembly, concreteTypeName)
                ?? throw new ArgumentException($"Type {concreteTypeName} not found.", nameof(concreteTypeName));
            return property.AddDynamicValueToList(type);
        }

        /// <summary>
        /// Gives a class-typed property a new empty instance of its type.
        /// </summary>
        public void MakeValueEmptyInstance(string propertyName)
        {
            var property = getExistingProperty(propertyName);
            property.DynamicValue = new DynamicEntity(Activator.CreateInstance(property.Type));
        }

        public void SetPropertiesState(IEnumerable<string> propertyNames, DynamicPropertyState state)
        {
            foreach (var name in propertyNames)
            {
                var property = Properties.GetProperty(name);
                if (property != null)
                    property.State = state;
            }
        }

        /// <summary>
        /// Names of the properties changed since the entity was read.
        /// </summary>
        public IEnumerable<string> GetModifiedPropertyNames()
        {
            return Properties.Where(p => p.State == DynamicPropertyState.Modified).Select(p => p.Name);
        }

        private DynamicProperty getExistingProperty(string propertyName)
        {
            return Properties.GetProperty(propertyName)
                ?? throw new ArgumentException($"{ConcreteType?.Name ?? "Entity"} has no property {propertyName}.", nameof(propertyName));
        }

        public override string ToString() => ConcreteType?.Name ?? base.ToString();
    }
}
