/*
 * Editable, XML-serializable model of a mapped entity whose setters raise PropertyChanged only
 * when the value actually differs. It owns a list of outbound mappings that is hooked up through
 * SubscribeChangedEvents: the list's ListChanged and BeforeRemove events are handled, and
 * LineAggregate, ConfigAggregate and TargetDataType are watched on each mapping in it. A change to
 * any of those three properties is re-raised as AggregateOrDataTypeChanged, with the mapping as
 * sender. An added mapping is watched, passed to OnReferenceObjectAdded and marks the model dirty,
 * and a mapping being removed loses its watches first. Derived classes pass extra lists to
 * SubscribeChangedEvents to get the same handling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.Objects
{
	/// <summary>
	/// Base class for a reference entity or root entity (in a map). Supports an arbitrary level of reference object nesting.
	/// </summary>
	public abstract class MappedEntityModelBase : MappingsModelBase
	{
		/// <summary>
		/// Sender is the mapping whose watched property changed, not this entity.
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs> AggregateOrDataTypeChanged;

		[XmlIgnore]
		public int Direction => 1;

		[XmlIgnore]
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

		[XmlAttribute]
		public string IntegrationType
		{
			get
			{
				return _integrationType;
			}
			set
			{
				if (value == _integrationType) return;
				_integrationType = value;
				OnPropertyChanged(nameof(IntegrationType));
			}
		}

		[XmlAttribute]
		public string Type
		{
			get
			{
				return _type;
			}
			set
			{
				if (value == _type) return;
				_type = value;
				OnPropertyChanged(nameof(Type));
			}
		}

		[XmlAttribute]
		public string UseType
		{
			get
			{
				return _useType;
			}
			set
			{
				if (value == _useType) return;
				_useType = value;
				OnPropertyChanged(nameof(UseType));
			}
		}

		[XmlAttribute]
		public string IdAttr
		{
			get
			{
				return _idAttr;
			}
			set
			{
				if (value == _idAttr) return;
				_idAttr = value;
				OnPropertyChanged(nameof(IdAttr));
			}
		}

		[XmlAttribute]
		public MappingKind MappingKind
		{
			get { return _mappingKind; }
			set
			{
				if (value == _mappingKind) return;
				_mappingKind = value;
				OnPropertyChanged(nameof(MappingKind));
			}
		}

		[XmlAttribute]
		public bool HasMappings => Mappings != null && Mappings.Count > 0;

		/// <summary>
		/// Get-only: every constructor creates the list once, and content changes reach this class
		/// only through the list events subscribed below.
		/// </summary>
		[XmlArrayItem("MappedAttribute")]
		public RemoveNotifyBindingList<MappedOutboundPropModel> Mappings { get; }

		/// <summary>
		/// Chains first to the id-and-list constructor, which builds and subscribes Mappings. The
		/// remaining fields are then written directly, so no PropertyChanged fires during
		/// construction.
		/// </summary>
		public MappedEntityModelBase(Guid mappedEntityId, string integrationType, string type, string useType, string idAttr, MappingKind mappingKind, IList<MappedOutboundPropModel> mappings) : this(mappedEntityId, mappings)
		{
			_integrationType = integrationType;
			_type = type;
			_idAttr = idAttr;
            _useType = useType;
            _mappingKind = mappingKind;
		}

		private Guid _mappedEntityId;
		private string _integrationType;
		private string _type;
		private string _useType;
		private string _idAttr;
        private MappingKind _mappingKind;
		/// <summary>
		/// Subscribe and unsubscribe both take this lock, so adding and removing the same handlers
		/// and watches cannot interleave.
		/// </summary>
		private readonly object _watcherLock = new object();

		public MappedEntityModelBase(Guid? mappedEntityId = null, IList<MappedOutboundPropModel> mappings = null)
		{
			// A null id becomes Guid.Empty.
			_mappedEntityId = mappedEntityId.GetValueOrDefault();

			// A null argument yields an empty list, so Mappings is never null after construction.
			Mappings = mappings != null ? new RemoveNotifyBindingList<MappedOutboundPropModel>(mappings) : new RemoveNotifyBindingList<MappedOutboundPropModel>();
			// The items already in the list are watched by the loop in SubscribeChangedEvents,
			// because ListChanged only reports items added after this point.
			SubscribeChangedEvents(Mappings);
		}

		/// <summary>
		/// Leaves MappedEntityID at Guid.Empty.
		/// </summary>
		public MappedEntityModelBase()
		{
			Mappings = new RemoveNotifyBindingList<MappedOutboundPropModel>();
			SubscribeChangedEvents(Mappings);
		}

		/// <summary>
		/// The base subscription runs first. Then each list gets the add and remove handlers, and
		/// the three watched properties are hooked on the MappedOutboundPropModel items already
		/// present. OfType skips items of other types, such as keys or child entities in lists that
		/// a derived class passes.
		/// </summary>
		protected override void SubscribeChangedEvents(params IRemoveNotifyBindingList[] collections)
		{
			base.SubscribeChangedEvents(collections);
			// A null params array is tolerated and leaves only the base subscription in place.
			if (collections != null)
			{
				lock (_watcherLock)
				{
					foreach (IRemoveNotifyBindingList list in collections)
					{
						list.ListChanged += onReferenceListChanged;
						list.BeforeRemove += onReferenceRemoveItem;

						foreach (MappedOutboundPropModel output in list.OfType<MappedOutboundPropModel>())
						{
							output.AddWatch(nameof(MappedOutboundPropModel.LineAggregate), onAggregateOrDataTypeChanged);
							output.AddWatch(nameof(MappedOutboundPropModel.ConfigAggregate), onAggregateOrDataTypeChanged);
							output.AddWatch(nameof(MappedOutboundPropModel.TargetDataType), onAggregateOrDataTypeChanged);
						}
					}
				}
			}
		}

		/// <summary>
		/// Mirror of SubscribeChangedEvents. It drops watches only on the items present now; items
		/// removed earlier already lost theirs in onReferenceRemoveItem.
		/// </summary>
		protected override void UnSubscribeChangedEvents(params IRemoveNotifyBindingList[] collections)
		{
			base.UnSubscribeChangedEvents(collections);
			if (collections != null)
			{
				lock (_watcherLock)
				{
					foreach (IRemoveNotifyBindingList list in collections)
					{
						list.ListChanged -= onReferenceListChanged;
						list.BeforeRemove -= onReferenceRemoveItem;

						foreach (MappedOutboundPropModel output in list.OfType<MappedOutboundPropModel>())
						{
							output.RemoveWatch(nameof(MappedOutboundPropModel.LineAggregate), onAggregateOrDataTypeChanged);
							output.RemoveWatch(nameof(MappedOutboundPropModel.ConfigAggregate), onAggregateOrDataTypeChanged);
							output.RemoveWatch(nameof(MappedOutboundPropModel.TargetDataType), onAggregateOrDataTypeChanged);
						}
					}
				}
			}
		}

		private void onAggregateOrDataTypeChanged(object sender, PropertyChangedEventArgs e)
		{
			AggregateOrDataTypeChanged?.Invoke(sender, e);
		}

		/// <summary>
		/// Handles BeforeRemove. It reads the item at e.NewIndex, so it depends on the event firing
		/// while the item is still in the list.
		/// </summary>
		private void onReferenceRemoveItem(object sender, ListChangedEventArgs e)
		{
			if (e.ListChangedType != ListChangedType.ItemDeleted) return;
			IList list = sender as IList;
			if (list?[e.NewIndex] is MappedOutboundPropModel)
			{
				MappedOutboundPropModel output = (MappedOutboundPropModel)list[e.NewIndex];
				output.RemoveWatch(nameof(MappedOutboundPropModel.LineAggregate), onAggregateOrDataTypeChanged);
				output.RemoveWatch(nameof(MappedOutboundPropModel.ConfigAggregate), onAggregateOrDataTypeChanged);
				output.RemoveWatch(nameof(MappedOutboundPropModel.TargetDataType), onAggregateOrDataTypeChanged);
			}
		}

		/// <summary>
		/// Only ItemAdded is handled; changes, moves and resets fall through. For a new
		/// MappedOutboundPropModel the three watches are added, OnReferenceObjectAdded lets a
		/// derived class link it to this entity, and the model is marked dirty. This handler does
		/// nothing for items of other types.
		/// </summary>
		private void onReferenceListChanged(object sender, ListChangedEventArgs e)
		{
			if (e.ListChangedType != ListChangedType.ItemAdded) return;

			IList list = sender as IList;
			if (list?[e.NewIndex] is MappedOutboundPropModel)
			{
				MappedOutboundPropModel output = (MappedOutboundPropModel)list[e.NewIndex];
				output.AddWatch(nameof(MappedOutboundPropModel.LineAggregate), onAggregateOrDataTypeChanged);
				output.AddWatch(nameof(MappedOutboundPropModel.ConfigAggregate), onAggregateOrDataTypeChanged);
				output.AddWatch(nameof(MappedOutboundPropModel.TargetDataType), onAggregateOrDataTypeChanged);

				OnReferenceObjectAdded(output);
				IsDirty = true;
			}
		}
	}
}
