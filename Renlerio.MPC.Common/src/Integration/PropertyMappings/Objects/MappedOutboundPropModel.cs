/*
 * Editable model of one outbound field mapping: which source property feeds which target
 * attribute, along with its data type, default, missing-value behaviour, aggregates, lookup entity
 * and host header name. Most setters raise PropertyChanged only on a real change, and SeriesID and
 * Env pass through CoerceToNull first. The *Specified properties let XmlSerializer leave
 * MissingBehavior and the aggregates out when they equal None. ToReadOnly copies the current
 * values into a MappedOutboundProp, and Clone makes a shallow copy with new ids.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.Objects
{
	/// <summary>
	/// The mapping details between the target and source.
	/// </summary>
	[DebuggerDisplay("Target Field: {TargetAttributeName}  Type: {TargetDataType}  Source Property: {SourcePropID}  Default: {DefaultValue}  HostHeaderName: {HostHeaderName}")]
	public sealed class MappedOutboundPropModel : MappingsModelBase
	{
		private Guid _mappedEntityId;
		private Guid _mappedOutboundPropId;
		private string _targetAttributeName;
		private string _sourcePropId;
		/// <summary>
		/// New mappings start enabled unless a constructor or setter says otherwise.
		/// </summary>
		private bool _isEnabled = true;
		private MappedDataType _targetDataType;
		private string _seriesId;
		private string _env;
		private int _maxLength;
		private string _defaultValue;
		private MissingBehavior _missingBehavior;
		private AggregateFunction _configAggregate;
		private AggregateFunction _lineAggregate;
		private string _refEntityName;
		private string _refEntitySetName;
		private string _hostHeaderName;
		/// <summary>
		/// Records that PropDataType has been assigned at all, even when it was assigned its
		/// default value.
		/// </summary>
		private bool _isPropDataTypeSet;
		private PropertyDataType _propDataType;

		[XmlIgnore]
		[Display(AutoGenerateField = false)]
		public override string DisplayName => Parent.DisplayName + " Mapping: " + TargetAttributeName;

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
				if (value.Equals(_mappedEntityId)) return;
				_mappedEntityId = value;
				OnPropertyChanged(nameof(MappedEntityID));
			}
		}

		[XmlIgnore]
		[Display(AutoGenerateField = false)]
		public Guid MappedOutboundPropID
		{
			get
			{
				return _mappedOutboundPropId;
			}
			set
			{
				if (value.Equals(_mappedOutboundPropId)) return;
				_mappedOutboundPropId = value;
				OnPropertyChanged(nameof(MappedOutboundPropID));
			}
		}

		[XmlAttribute]
		[Display(Order = 1, ShortName = "Target")]
		public string TargetAttributeName
		{
			get
			{
				return _targetAttributeName;
			}
			set
			{
				if (value == _targetAttributeName) return;
				_targetAttributeName = value;
				OnPropertyChanged(nameof(TargetAttributeName));
			}
		}

		[XmlAttribute]
		[Display(Order = 2, ShortName = "Source")]
		public string SourcePropID
		{
			get
			{
				return _sourcePropId;
			}
			set
			{
				if (value == _sourcePropId) return;
				_sourcePropId = value;
				OnPropertyChanged(nameof(SourcePropID));
			}
		}

		[XmlAttribute]
		[Display(Order = 0, ShortName = " ", Description = "Indicates whether or not this outbound mapping is enabled.")]
		public bool IsEnabled
		{
			get
			{
				return _isEnabled;
			}
			set
			{
				if (value == _isEnabled) return;
				_isEnabled = value;
				OnPropertyChanged(nameof(IsEnabled));
			}
		}

		[XmlAttribute]
		[Display(Order = 3, ShortName = "Data Type")]
		public MappedDataType TargetDataType
		{
			get
			{
				return _targetDataType;
			}
			set
			{
				if (value == _targetDataType) return;
				_targetDataType = value;
				OnPropertyChanged(nameof(TargetDataType));
			}
		}

		[XmlAttribute]
		[Display(Order = 8)]
		public string SeriesID
		{
			get
			{
				return _seriesId;
			}
			set
			{
				// Coercion happens before the equality check. Whatever CoerceToNull returns is
				// what gets compared and stored, so a value that coerces to the current one raises
				// no event.
				value = CoerceToNull(value);
				if (value == _seriesId) return;
				_seriesId = value;
				OnPropertyChanged(nameof(SeriesID));
			}
		}

		[XmlAttribute]
		[Display(Order = 9, ShortName = "Environment")]
		public string Env
		{
			get
			{
				return _env;
			}
			set
			{
				// Same coercion-before-compare rule as SeriesID.
				value = CoerceToNull(value);
				if (value == _env) return;
				_env = value;
				OnPropertyChanged(nameof(Env));
			}
		}

		[XmlAttribute]
		[Display(Order = 10)]
		public int MaxLength
		{
			get
			{
				return _maxLength;
			}
			set
			{
				if (value == _maxLength) return;
				_maxLength = value;
				OnPropertyChanged(nameof(MaxLength));
			}
		}

		[XmlAttribute]
		[Display(Order = 5)]
		public string DefaultValue
		{
			get
			{
				return _defaultValue;
			}
			set
			{
				if (value == _defaultValue) return;
				_defaultValue = value;
				OnPropertyChanged(nameof(DefaultValue));
			}
		}

		[XmlAttribute]
		[Display(Order = 4)]
		public MissingBehavior MissingBehavior
		{
			get
			{
				return _missingBehavior;
			}
			set
			{
				if (value == _missingBehavior) return;
				_missingBehavior = value;
				OnPropertyChanged(nameof(MissingBehavior));
			}
		}

		/// <summary>
		/// XmlSerializer's Specified pattern: when this is false, the MissingBehavior attribute is
		/// left out of the XML. With no setter, the value is always computed from the field.
		/// </summary>
		[XmlIgnore]
		[Display(AutoGenerateField = false)]
		public bool MissingBehaviorSpecified
		{
			get
			{
				return _missingBehavior != MissingBehavior.None;
			}
		}

		[XmlAttribute]
		[Display(Order = 11)]
		public AggregateFunction ConfigAggregate
		{
			get
			{
				return _configAggregate;
			}
			set
			{
				if (value == _configAggregate) return;
				_configAggregate = value;
				OnPropertyChanged(nameof(ConfigAggregate));
			}
		}

		/// <summary>
		/// When false, XmlSerializer omits ConfigAggregate because it equals None.
		/// </summary>
		[XmlIgnore]
		[Display(AutoGenerateField = false)]
		public bool ConfigAggregateSpecified
		{
			get
			{
				return _configAggregate != AggregateFunction.None;
			}
		}
		[XmlAttribute]
		[Display(Order = 12)]
		public AggregateFunction LineAggregate
		{
			get
			{
				return _lineAggregate;
			}
			set
			{
				if (value == _lineAggregate) return;
				_lineAggregate = value;
				OnPropertyChanged(nameof(LineAggregate));
			}
		}

		/// <summary>
		/// When false, XmlSerializer omits LineAggregate because it equals None.
		/// </summary>
		[XmlIgnore]
		[Display(AutoGenerateField = false)]
		public bool LineAggregateSpecified
		{
			get
			{
				return _lineAggregate != AggregateFunction.None;
			}
		}

		[XmlAttribute]
		[Display(Order = 6, ShortName = "Lookup Entity")]
		public string RefEntityName
		{
			get
			{
				return _refEntityName;
			}
			set
			{
				if (value == _refEntityName) return;
				_refEntityName = value;
				OnPropertyChanged(nameof(RefEntityName));
			}
		}

		[XmlAttribute]
		[Display(Order = 7, ShortName = "Lookup Entity Set")]
		public string RefEntitySetName
		{
			get
			{
				return _refEntitySetName;
			}
			set
			{
				if (value == _refEntitySetName) return;
				_refEntitySetName = value;
				OnPropertyChanged(nameof(RefEntitySetName));
			}
		}

		/// <summary>
		/// An explicit field to send to host in place of the target field name. If not set, HostHeaderName is implicitly the target field name.
		/// </summary>
		[XmlAttribute]
		public string HostHeaderName
		{
			get
			{
				// Falls back to the target name while no explicit header is stored. Example:
				// TargetAttributeName "Qty" with no header stored returns "Qty", and renaming the
				// target then changes the returned header too.
				return _hostHeaderName ?? _targetAttributeName;
			}
			set
			{
				// The comparison is against the stored field, not the fallback. So assigning the
				// current target name when no header is stored still stores it and raises the
				// event, which pins the header from then on.
				if (value == _hostHeaderName) return;
				_hostHeaderName = value;
				OnPropertyChanged(nameof(HostHeaderName));
			}
		}

		[XmlAttribute]
		[Display(AutoGenerateField = false)]
		public PropertyDataType PropDataType
		{
			get { return _propDataType; }
			// There is no change check and no PropertyChanged here. Any assignment, including
			// XmlSerializer reading the attribute, flags IsPropDataTypeSet.
			set
			{
				_propDataType = value;
				_isPropDataTypeSet = true;
			}
		}

		[XmlIgnore]
		[Display(AutoGenerateField = false)]
		public bool IsPropDataTypeSet
		{
			get { return _isPropDataTypeSet; }
			set
			{
				_isPropDataTypeSet = value;
			}
		}

		/// <summary>
		/// Plain auto-property: changes raise no PropertyChanged.
		/// </summary>
		[XmlAttribute]
		[Display(AutoGenerateField = false)]
		public string Description
		{
			get;
			set;
		}

		/// <summary>
		/// Chains to the id constructor, then writes the fields directly so that no change events
		/// fire during construction.
		/// </summary>
		public MappedOutboundPropModel(Guid mappedEntityId, Guid mappedAttributeId, string targetAttributeName, string sourcePropId, MappedDataType targetDataType, string seriesId, string env, int maxLength, string defaultValue, MissingBehavior missingBehavior, AggregateFunction configAggregate, AggregateFunction lineAggregate, string refEntityName, string refEntitySetName, bool isEnabled, string hostHeaderName) : this((Guid?)mappedEntityId, (Guid?)mappedAttributeId)
		{
			_targetAttributeName = targetAttributeName;
			_sourcePropId = sourcePropId;
			_targetDataType = targetDataType;
			_seriesId = CoerceToNull(seriesId);
			_env = CoerceToNull(env);
			_maxLength = maxLength;
			_defaultValue = defaultValue;
			_missingBehavior = missingBehavior;
			_configAggregate = configAggregate;
			_lineAggregate = lineAggregate;
			_refEntityName = refEntityName;
			_refEntitySetName = refEntitySetName;
			_isEnabled = isEnabled;
			// Stores the target name when no header is given. For instances built this way,
			// HostHeaderName therefore stops following later TargetAttributeName changes.
			_hostHeaderName = hostHeaderName ?? targetAttributeName;
		}

		public MappedOutboundPropModel(Guid? mappedEntityId = null, Guid? mappedAttributeId = null)
		{
			if (mappedEntityId != null) _mappedEntityId = mappedEntityId.Value;
			if (mappedAttributeId != null) _mappedOutboundPropId = mappedAttributeId.Value;
		}

		/// <summary>
		/// A call with no arguments picks this constructor over the all-optional one, because C#
		/// prefers the candidate without defaulted parameters. Both ids stay Guid.Empty.
		/// </summary>
		public MappedOutboundPropModel()
		{
		}

		/// <summary>
		/// HostHeaderName is read through its getter, so the snapshot carries the fallback target
		/// name when no header is stored. MappedEntityID, PropDataType, IsPropDataTypeSet and
		/// Description are not passed to the snapshot.
		/// </summary>
		public MappedOutboundProp ToReadOnly()
		{
			return new MappedOutboundProp(MappedOutboundPropID, TargetAttributeName, SourcePropID, TargetDataType, SeriesID, Env, MaxLength, DefaultValue, MissingBehavior, ConfigAggregate, LineAggregate, RefEntityName, RefEntitySetName, IsEnabled, HostHeaderName);
		}

		public MappedOutboundPropModel Clone(Guid? newMappedEntityId = null, Guid? newMappedAttributeId = null)
		{
			// MemberwiseClone copies every field, base-class ones included, so reference-typed
			// state is shared with the source object.
			MappedOutboundPropModel model = (MappedOutboundPropModel)MemberwiseClone();
			// With no argument, the copy's entity id becomes Guid.Empty rather than the source's
			// id.
			model._mappedEntityId = newMappedEntityId.GetValueOrDefault();
			// With no argument, a fresh Guid is generated, so each clone gets its own id.
			model._mappedOutboundPropId = newMappedAttributeId.GetValueOrDefault(Guid.NewGuid());
			return model;
		}
	}
}
