/*
 * Immutable snapshot of one inbound property mapping, made by the editable model's ToReadOnly. It
 * holds the property id, data type, source attribute name, format, default, environment filter,
 * nullability and enabled flag, and two helpers split the attribute name around an "@" marker.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.Objects
{
    public sealed class MappedInboundProp
    {
        public Guid MappedInboundPropID { get; }
        public string PropID { get; }
        public PropertyDataType DataType { get; }
        public string AttributeName { get; }
        public bool IsEnabled { get; }
        public string Format { get; }
        public string DefaultValue { get; }
        public string Env { get; }
        public StateManagement.PropertyNullability Nullability { get; }

        public MappedInboundProp(Guid mappedInboundPropId, string propId, PropertyDataType dataType, string attributeName, string format, string defaultValue, string env, StateManagement.PropertyNullability nullability, bool isEnabled)
        {
            MappedInboundPropID = mappedInboundPropId;
            PropID = propId;
            DataType = dataType;
            AttributeName = attributeName;
            Format = format;
            DefaultValue = defaultValue;
            Env = env;
            Nullability = nullability;
            IsEnabled = isEnabled;
        }

        /// <summary>
        /// Removes every "@", so "Cat@Name" yields "CatName".
        /// </summary>
        public string GetAttributeFullName()
        {
            return AttributeName.Replace("@", string.Empty);
        }

        /// <summary>
        /// Returns the text before the first "@", so "Cat@Name" yields "Cat"; a name with no "@"
        /// yields an empty string.
        /// </summary>
        public string GetAttributeOfName()
        {
            return AttributeName.IndexOf('@') >= 0
                ? AttributeName.Split('@')[0]
                : string.Empty;
        }
    }
}
