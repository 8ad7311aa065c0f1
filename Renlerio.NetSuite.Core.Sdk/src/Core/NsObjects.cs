using System;
using System.Collections.Generic;

namespace Renlerio.NetSuite.Core
{
    /// <summary>
    /// A named value. IsChanged turns true when Value is set after construction, and only changed
    /// values are written back to NetSuite.
    /// </summary>
    public class NsProperty
    {
        private object _value;

        public NsProperty(NsPropType propType, string name, object value)
        {
            PropType = propType;
            Name = name;
            _value = value;
        }

        public NsPropType PropType { get; }
        public string Name { get; }
        public bool IsChanged { get; private set; }

        public object Value
        {
            get { return _value; }
            set
            {
                _value = value;
                IsChanged = true;
            }
        }
    }

    /// <summary>
    /// Properties by name, names ignoring case, kept in the order they were added.
    /// </summary>
    public abstract class NsObjectBase
    {
        protected NsObjectBase()
        {
            Properties = new Dictionary<string, NsProperty>(StringComparer.OrdinalIgnoreCase);
        }

        protected NsObjectBase(IDictionary<string, NsProperty> properties)
        {
            Properties = new Dictionary<string, NsProperty>(properties, StringComparer.OrdinalIgnoreCase);
        }

        public Dictionary<string, NsProperty> Properties { get; }

        /// <summary>
        /// Null when the object has no property of that name.
        /// </summary>
        public NsProperty this[string name]
        {
            get
            {
                NsProperty property;
                return Properties.TryGetValue(name, out property) ? property : null;
            }
        }

        /// <summary>
        /// A property of a name already present replaces it.
        /// </summary>
        public void Add(NsProperty property)
        {
            Properties[property.Name] = property;
        }
    }

    public class NsObject : NsObjectBase
    {
        public NsObject()
        {
        }

        public NsObject(IDictionary<string, NsProperty> properties) : base(properties)
        {
        }
    }

    /// <summary>
    /// A record with its reference and the SuiteTalk object it was read from (or the change
    /// tracking wrapper around it), which saving writes the changed properties back onto.
    /// </summary>
    public class NsRecord : NsObjectBase
    {
        public NsRecord(NsBaseRef recordRef, object originalRecord)
        {
            RecordRef = recordRef;
            OriginalRecord = originalRecord;
        }

        public NsBaseRef RecordRef { get; }
        public object OriginalRecord { get; }
    }

    /// <summary>
    /// An enum value by member name, with the type's full name and all its member names.
    /// </summary>
    public class NsEnum
    {
        public NsEnum(string typeName, string value, string[] allowedValues)
        {
            TypeName = typeName;
            Value = value;
            AllowedValues = allowedValues;
        }

        public string TypeName { get; }
        public string Value { get; set; }
        public string[] AllowedValues { get; }
    }

    /// <summary>
    /// A custom list with its values.
    /// </summary>
    public class NsList
    {
        public NsList(NsListOrRecordRef listRef)
        {
            ListRef = listRef;
            Values = new List<NsListValue>();
        }

        public NsListOrRecordRef ListRef { get; }
        public List<NsListValue> Values { get; }
    }

    public class NsListValue
    {
        public NsListValue(string value, long valueId)
        {
            Value = value;
            ValueId = valueId;
        }

        public string Value { get; }
        public long ValueId { get; }
    }

    /// <summary>
    /// Field descriptions of a record kind: body fields and line fields (null for kinds without
    /// lines).
    /// </summary>
    public class NsMetaDataRecord
    {
        public NsMetaDataRecord(NsRecordType recordType, NsMetaDataProperty[] properties, NsMetaDataProperty[] lineProperties)
        {
            RecordType = recordType;
            Properties = properties;
            LineProperties = lineProperties;
        }

        public NsRecordType RecordType { get; }
        public NsMetaDataProperty[] Properties { get; }
        public NsMetaDataProperty[] LineProperties { get; }
    }

    /// <summary>
    /// One field: its name (script id for custom fields), label, kind, origin, internal id, the
    /// record type a select field draws from, and whether it is mandatory or read-only.
    /// </summary>
    public class NsMetaDataProperty
    {
        public NsMetaDataProperty(string name, string label, NsPropType propType, NsMetaPropType metaPropType, string internalId, string selectRecordTypeId, bool isMandatory, bool isReadOnly)
        {
            Name = name;
            Label = label;
            PropType = propType;
            MetaPropType = metaPropType;
            InternalId = internalId;
            SelectRecordTypeId = selectRecordTypeId;
            IsMandatory = isMandatory;
            IsReadOnly = isReadOnly;
        }

        public string Name { get; }
        public string Label { get; }
        public NsPropType PropType { get; }
        public NsMetaPropType MetaPropType { get; }
        public string InternalId { get; }
        public string SelectRecordTypeId { get; }
        public bool IsMandatory { get; }
        public bool IsReadOnly { get; }
    }

    /// <summary>
    /// A filter of the item search: a field name (displayName, itemId, salesDescription or type)
    /// and the text it starts with, or contains when IsContainsSearch is set.
    /// </summary>
    public class NsSearchFilter
    {
        public NsSearchFilter(string fieldName, string searchValue, bool isContainsSearch = false)
        {
            FieldName = fieldName;
            SearchValue = searchValue;
            IsContainsSearch = isContainsSearch;
        }

        public string FieldName { get; }
        public string SearchValue { get; }
        public bool IsContainsSearch { get; }
    }
}
