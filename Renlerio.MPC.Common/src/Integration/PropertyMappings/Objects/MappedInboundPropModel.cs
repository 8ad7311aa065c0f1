/*
 * Editable model of one inbound property mapping that raises change notifications, is written to
 * XML as attributes and is shown in a generated editor ordered by the Display attributes. Its
 * setters compare with the current value and notify only on a real change; PropID and
 * AttributeName also notify DisplayName, which combines the parent set's DisplayName with both
 * names. The full constructor records the starting PropID so later edits show up through
 * IsPropIdDirty until ResetDirtyPropId. ToReadOnly produces an immutable MappedInboundProp, and
 * Clone copies the model under new ids.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.Objects
{
    public class MappedInboundPropModel : MappingsModelBase
    {
        private Guid _mappedInboundPropId;
        private Guid _mappedEntityId;
        private string _propId;
        private string _originalPropId;
        private PropertyDataType _dataType;
        private string _attributeName;
        private string _format;
        private string _defaultValue;
        private string _env;
        private PropertyNullability _nullability;

        /// <summary>
        /// MappingInboundSet.OnReferenceObjectAdded stamps this with the set's own MappedEntityID.
        /// </summary>
        [XmlIgnore]
        [Display(AutoGenerateField = false)]
        public Guid MappedEntityID
        {
            get
            {
                return _mappedEntityId;
            }
            set
            {
                if (value.Equals(_mappedEntityId))
                    return;
                _mappedEntityId = value;
                OnPropertyChanged(nameof(MappedEntityID));
            }
        }

        [XmlIgnore]
        [Display(AutoGenerateField = false)]
        public Guid MappedInboundPropID
        {
            get => _mappedInboundPropId;
            set
            {
                if (value.Equals(_mappedInboundPropId))
                    return;
                _mappedInboundPropId = value;
                OnPropertyChanged(nameof(MappedInboundPropID));
            }
        }
        [XmlAttribute]
        [Display(Order = 1)]
        public string PropID
        {
            get
            {
                return _propId;
            }
            set
            {
                // Every "@" is stripped before comparing, so assigning "Cat@Qty" stores "CatQty",
                // and reassigning the same text with "@" marks added changes nothing.
                var propIdValue = value.Replace("@", string.Empty);
                if (propIdValue.AreEqual(_propId))
                    return;
                _propId = propIdValue;
                OnPropertyChanged(nameof(PropID));
                // DisplayName is built from PropID through PropertyTypeDescriptor, so it is
                // announced too.
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        [XmlAttribute]
        [Display(Order = 2)]
        public PropertyDataType DataType
        {
            get => _dataType;
            set
            {
                if (value == _dataType)
                    return;
                _dataType = value;
                OnPropertyChanged(nameof(DataType));
            }
        }

        [XmlAttribute]
        [Display(Order = 3)]
        public string AttributeName
        {
            get => _attributeName;
            set
            {
                if (value == _attributeName)
                    return;
                _attributeName = value;
                OnPropertyChanged(nameof(AttributeName));
                OnPropertyChanged(nameof(DisplayName));
                // Fills a blank PropID from the attribute after the AttributeName notifications;
                // this goes through the PropID setter, so "@" is stripped and PropID and
                // DisplayName are announced again.
                if (string.IsNullOrWhiteSpace(PropID) && !string.IsNullOrWhiteSpace(AttributeName))
                {
                    PropID = AttributeName;
                }
            }
        }

        [XmlAttribute]
        [Display(Order = 0,ShortName = " ", Description =  "Indicates whether or not this inbound property is enabled.")]
        public bool IsEnabled
        {
            // _isEnabled is declared further down with an initializer of true, so a model made by
            // either short constructor starts enabled.
            get => _isEnabled;
            set
            {
                if (value == _isEnabled)
                    return;
                _isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }


        [XmlAttribute]
        [Display(AutoGenerateField = false)]
        public string Format
        {
            get => _format;
            set
            {
                if (value == _format)
                    return;
                _format = value;
                OnPropertyChanged(nameof(Format));
            }
        }

        [XmlAttribute]
        [Display(Order = 4)]
        public string DefaultValue
        {
            get => _defaultValue;
            set
            {
                if (value == _defaultValue)
                    return;
                _defaultValue = value;
                OnPropertyChanged(nameof(DefaultValue));
            }

        }

        [XmlAttribute]
        [Display(Order = 5,  ShortName = "Environment")]
        public string Env
        {
            get => _env;
            set
            {
                // CoerceToNull runs before the equality check, so the comparison and the stored
                // value both use the coerced form.
                value = CoerceToNull(value);
                if (value == _env) return;
                _env = value;
                OnPropertyChanged(nameof(Env));
            }
        }

        [XmlAttribute]
        [Display(Order = 6)]
        public PropertyNullability Nullability
        {
            get
            {
                return _nullability;
            }
            set
            {
                if (value == _nullability) return;
                _nullability = value;
                OnPropertyChanged(nameof(Nullability));
            }
        }

        [XmlIgnore]
        [Display(AutoGenerateField = false)]
        public override string DisplayName => Parent.DisplayName + " Property: " + PropertyTypeDescriptor;

        [XmlIgnore]
        [Display(AutoGenerateField = false)]
        public string PropertyTypeDescriptor => string.IsNullOrWhiteSpace(PropID) ? AttributeName : PropID + " - " + AttributeName;


        [XmlIgnore]
        [Display(AutoGenerateField = false)]
        public bool IsPropIdDirty => _originalPropId != null && _originalPropId != _propId;

        [XmlIgnore]
        [Display(AutoGenerateField = false)]
        public string OriginalPropId => _originalPropId;

        /// <summary>
        /// Makes the current PropID the baseline, so IsPropIdDirty is false until PropID changes
        /// again.
        /// </summary>
        public void ResetDirtyPropId()
        {
            _originalPropId = PropID;
        }

        /// <summary>
        /// Fields are set directly rather than through the setters, so no notifications fire,
        /// propId keeps any "@" and env skips CoerceToNull. The ids come from the chained
        /// constructor first.
        /// </summary>
        public MappedInboundPropModel(Guid mappedEntityId, Guid mappedInboundPropId, string propId, PropertyDataType dataType, string attributeName, string format, string defaultValue, string env, PropertyNullability nullability, bool isEnabled) : this(mappedEntityId, mappedInboundPropId)    
        {
            _propId = propId;
            _originalPropId = propId;
            _dataType = setDataType(dataType, format);
            _attributeName = attributeName;
            _format = format;
            _defaultValue = defaultValue;
            _env = env;
            _nullability = nullability;
            _isEnabled = isEnabled;
        }

        private bool _isEnabled = true;

        /// <summary>
        /// Both ids become Guid.Empty when omitted or null. A call with no arguments binds to the
        /// parameterless constructor below, which also leaves them at Guid.Empty.
        /// </summary>
        public MappedInboundPropModel(Guid? mappedEntityId = default, Guid? mappedInboundPropId = default)
        {
            _mappedEntityId = mappedEntityId ?? default;
            _mappedInboundPropId = mappedInboundPropId ?? default;
        }

        public MappedInboundPropModel()
        {
        }



        /// <summary>
        /// Reads through the getters, so the snapshot shows the current values; MappedEntityID is
        /// not carried over.
        /// </summary>
        public MappedInboundProp ToReadOnly()
        {
            return new MappedInboundProp(MappedInboundPropID, PropID, DataType, AttributeName, Format, DefaultValue, Env, Nullability, IsEnabled);
        }
        public MappedInboundPropModel Clone(Guid? newMappedInboundPropId = null, Guid? newMappedEntityId = null)
        {
            // MemberwiseClone shallowly copies every field, including base-class fields and
            // _originalPropId. Only the ids that are passed in are replaced.
            var propClone = (MappedInboundPropModel)MemberwiseClone();
            if (newMappedInboundPropId.HasValue) propClone._mappedInboundPropId = newMappedInboundPropId.Value;
            if (newMappedEntityId.HasValue) propClone._mappedEntityId = newMappedEntityId.Value;
            return propClone;
        }

        internal bool IsValidForEnvironment(string environmentName)
        {
            return checkFilter(Env, environmentName);
        }

        public string GetAttributeNonVirtualName()
        {
            return scrubVirtualPropDelimiters(AttributeName);
        }

        private string scrubVirtualPropDelimiters(string propName)
        {
            // Null or empty names are returned as they are instead of being passed to Replace.
            return string.IsNullOrEmpty(propName) ? propName : propName.Replace("@",string.Empty);
        }

        private static PropertyDataType setDataType(PropertyDataType dataType, string format)
        {
            var typeVar = dataType;
            //some property field data type may set to number while expecting date, resetting it.
            if (!string.IsNullOrEmpty(format) && format.IsEqualTo("DateOnly") && typeVar == PropertyDataType.Number)
            {
                typeVar = PropertyDataType.DateTime;
            }
            return typeVar;
        }


    }
}
