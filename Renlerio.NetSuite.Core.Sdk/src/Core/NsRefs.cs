using System;

namespace Renlerio.NetSuite.Core
{
    /// <summary>
    /// A reference to a NetSuite record by kind and internal id.
    /// </summary>
    public abstract class NsBaseRef
    {
        protected NsBaseRef(NsRecordType recordType, string internalId, string externalId)
        {
            RecordType = recordType;
            InternalId = internalId;
            ExternalId = externalId;
        }

        public NsRecordType RecordType { get; }
        public string InternalId { get; set; }
        public string ExternalId { get; set; }
    }

    public class NsRecordRef : NsBaseRef
    {
        public NsRecordRef(NsRecordType recordType, string internalId = null, string externalId = null, string name = null)
            : base(recordType, internalId, externalId)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    /// <summary>
    /// A custom record: its own ids plus the id and name of its custom record type.
    /// </summary>
    public class NsCustomRecordRef : NsBaseRef
    {
        public NsCustomRecordRef(string internalId, string externalId, string customTypeId, string customTypeName, string scriptId)
            : base(NsRecordType.CustomRecord, internalId, externalId)
        {
            CustomTypeId = customTypeId;
            CustomTypeName = customTypeName;
            ScriptId = scriptId;
        }

        public string CustomTypeId { get; }
        public string CustomTypeName { get; }
        public string ScriptId { get; }
    }

    /// <summary>
    /// An entry of a custom list or a record chosen in a select field; Value is its display text.
    /// </summary>
    public class NsListOrRecordRef
    {
        public NsListOrRecordRef(string internalId, string externalId = null, string script_id = null, string name = null, string listTypeId = null, string value = null)
        {
            InternalId = internalId;
            ExternalId = externalId;
            ScriptId = script_id;
            Name = name;
            ListTypeId = listTypeId;
            Value = value;
        }

        public string InternalId { get; }
        public string ExternalId { get; }
        public string ScriptId { get; }
        public string Name { get; }
        public string ListTypeId { get; }
        public string Value { get; }
    }

    public class NsRoleRef
    {
        public NsRoleRef(string internalId, string name)
        {
            InternalId = internalId;
            Name = name;
        }

        public string InternalId { get; }
        public string Name { get; }
    }

    /// <summary>
    /// A custom field value, named by internal id and script id.
    /// </summary>
    public abstract class NsFieldRef
    {
        protected NsFieldRef(string internalId, string scriptId)
        {
            InternalId = internalId;
            ScriptId = scriptId;
        }

        public string InternalId { get; }
        public string ScriptId { get; }
    }

    /// <summary>
    /// A select or multi-select custom field: the chosen entries in order.
    /// </summary>
    public class NsFieldListRef : NsFieldRef
    {
        public NsFieldListRef(string internalId, string scriptId, NsListOrRecordRef[] list)
            : base(internalId, scriptId)
        {
            List = list ?? new NsListOrRecordRef[0];
        }

        public NsListOrRecordRef[] List { get; }
    }

    /// <summary>
    /// A single-valued custom field; ValueType is the proxy value's CLR type and PropertyType the
    /// kind of custom field it came from.
    /// </summary>
    public class NsFieldValueRef : NsFieldRef
    {
        public NsFieldValueRef(string internalId, string scriptId, Type valueType, object value, NsPropType propertyType)
            : base(internalId, scriptId)
        {
            ValueType = valueType;
            Value = value;
            PropertyType = propertyType;
        }

        public Type ValueType { get; }
        public object Value { get; set; }
        public NsPropType PropertyType { get; }
    }
}
