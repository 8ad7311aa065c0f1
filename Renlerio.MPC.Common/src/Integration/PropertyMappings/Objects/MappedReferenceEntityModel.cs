/*
 * Editable model of a reference entity in a mapping tree. Besides the outbound mappings from its
 * base class, it holds child reference entities and relationship keys, and all three lists are
 * subscribed through SubscribeChangedEvents. Any change to the Keys list, or to a key's
 * SourceAttr, raises KeysChanged plus a PropertyChanged for FirstSourceAttribute. Items added to
 * its lists are linked to this entity in OnReferenceObjectAdded. ToReadOnly converts the whole
 * subtree into MappedReferenceEntity snapshots, keeping only the mappings that pass the series
 * filter and the current site environment.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;
using Renlerio.Core.Utility;
using GuidExt = Renlerio.Common.Utility.GuidExt;
using Renlerio.Common.Configuration.Settings;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.Objects
{
	/// <summary>
	/// Maps a type of reference entity.
	/// </summary>
	[DebuggerDisplay("Type: {Type} ObjectType: {GetType()}")]
	public sealed class MappedReferenceEntityModel : MappedEntityModelBase, IReferenceEntitySet, INotifyKeysChanged
	{
		private Guid? _parentEntityId;

		[XmlIgnore]
		public override string DisplayName => Parent.DisplayName + " Attribute: " + EntityTypeDescriptor;

		[XmlIgnore]
		public string EntityTypeDescriptor => string.IsNullOrEmpty(UseType) ? Type : Type + " (" + UseType + ")";

		[XmlIgnore]
		public string FirstSourceAttribute => Keys != null && Keys.Count > 0 ? Keys[0].SourceAttr : string.Empty;

		[XmlIgnore]
		public bool ParentEntityIDSpecified
		{
			get
			{
				return _parentEntityId != null;
			}
		}
		
		[XmlIgnore]
		public Guid? ParentEntityID
		{
			get
			{
				return _parentEntityId;
			}
			set
			{
				// Nullable<Guid>.Equals treats two nulls as equal, so assigning null again raises
				// no event.
				if (value.Equals(_parentEntityId)) return;
                _parentEntityId = value;
				OnPropertyChanged(nameof(ParentEntityID));
			}
		}

		[XmlArrayItem("ReferenceEntity")]
		public RemoveNotifyBindingList<MappedReferenceEntityModel> ReferenceEntities { get; }
		
		[XmlIgnore]
		public bool HasReferenceEntities => ReferenceEntities != null && ReferenceEntities.Count > 0;

		[XmlArrayItem("Key")]
		public RemoveNotifyBindingList<MappedRelationshipKeyModel> Keys { get; }
		
		[XmlIgnore]
		public bool HasKeys => Keys != null && Keys.Count > 0;

        public event EventHandler<EventArgs> KeysChanged;

		/// <summary>
		/// The base constructor stores the entity fields and subscribes Mappings. This constructor
		/// then builds the child and key lists, watches SourceAttr on the initial keys directly,
		/// and subscribes both new lists.
		/// </summary>
		public MappedReferenceEntityModel(Guid mappedEntityId, string integrationType, string type, string useType, string idAttr,
			MappingKind mappingKind, List<MappedOutboundPropModel> mappings = null,
			List<MappedReferenceEntityModel> referenceEntities = null,
			List<MappedRelationshipKeyModel> keys = null) : base(mappedEntityId, integrationType, type, useType, idAttr, mappingKind, mappings)
		{

			ReferenceEntities = referenceEntities != null ? new RemoveNotifyBindingList<MappedReferenceEntityModel>(referenceEntities) : new RemoveNotifyBindingList<MappedReferenceEntityModel>();
			Keys = keys != null ? new RemoveNotifyBindingList<MappedRelationshipKeyModel>(keys) : new RemoveNotifyBindingList<MappedRelationshipKeyModel>();
			foreach (MappedRelationshipKeyModel k in Keys)
			{
				k.AddWatch(nameof(MappedRelationshipKeyModel.SourceAttr), onKeyParentAttrChanged);
			}
			Keys.ListChanged += onKeysChanged;
			SubscribeChangedEvents(ReferenceEntities, Keys);
            // The base constructor already stored this kind, so the setter's equality check makes
            // this assignment raise nothing.
            MappingKind = mappingKind;
		}

		public MappedReferenceEntityModel(MappingKind mappingKind, Guid? mappedEntityId = null, List<MappedOutboundPropModel> mappings = null,
			List<MappedReferenceEntityModel> referenceEntities = null,
			List<MappedRelationshipKeyModel> keys = null) : base(mappedEntityId, mappings)
		{

			ReferenceEntities = referenceEntities != null ? new RemoveNotifyBindingList<MappedReferenceEntityModel>(referenceEntities) : new RemoveNotifyBindingList<MappedReferenceEntityModel>();
			Keys = keys != null ? new RemoveNotifyBindingList<MappedRelationshipKeyModel>(keys) : new RemoveNotifyBindingList<MappedRelationshipKeyModel>();
			foreach (MappedRelationshipKeyModel k in Keys)
			{
				k.AddWatch(nameof(MappedRelationshipKeyModel.SourceAttr), onKeyParentAttrChanged);
			}
			Keys.ListChanged += onKeysChanged;
			SubscribeChangedEvents(ReferenceEntities, Keys);
            // This base constructor does not set the kind, so here the setter stores it and raises
            // PropertyChanged unless it equals the default value.
            MappingKind = mappingKind;
		}

		/// <summary>
		/// There are no initial keys, so no SourceAttr watches are needed before the list handler
		/// is attached.
		/// </summary>
		public MappedReferenceEntityModel()
		{
			ReferenceEntities = new RemoveNotifyBindingList<MappedReferenceEntityModel>();
			Keys = new RemoveNotifyBindingList<MappedRelationshipKeyModel>();
			Keys.ListChanged += onKeysChanged;
			SubscribeChangedEvents(ReferenceEntities, Keys);
		}

		/// <summary>
		/// Recursive: each child is converted with the same series filter. A mapping is kept only
		/// if it is non-null and checkFilter accepts both its SeriesID against seriesIdFilter and
		/// its Env against the site's environment name. That name is null when no site is set.
		/// </summary>
		public MappedReferenceEntity ToReadOnly(string seriesIdFilter = null)
		{
			var env = ExpSettings.Site?.EnvironmentName;
			var mappings = Mappings?.Where(attr => attr != null && checkFilter(attr.SeriesID, seriesIdFilter) && checkFilter(attr.Env, env)).Select(attr => attr.ToReadOnly()).ToArray() ?? new MappedOutboundProp[0] ;
			var children = ReferenceEntities?.Select(child => child.ToReadOnly(seriesIdFilter)).ToArray() ?? new MappedReferenceEntity[0];
			var keys = Keys?.Select(key => key.ToReadOnly()).ToArray() ?? new MappedRelationshipKey[0];

			// Keys and child entities are not filtered; only the mappings are.
			return new MappedReferenceEntity(IntegrationType, Type, UseType, IdAttr, MappingKind, mappings, children, keys);
		}

		/// <summary>
		/// Links a newly added item to this entity. A mapping takes this entity's id and gets
		/// String when its data type is None. A child reference takes this id as ParentEntityID. A
		/// key gets its SourceAttr watched, so it will raise KeysChanged.
		/// </summary>
		protected override void OnReferenceObjectAdded(MappingsModelBase mappingModel)
		{
			base.OnReferenceObjectAdded(mappingModel);

			if (mappingModel is MappedOutboundPropModel)
			{
				MappedOutboundPropModel mapping = (MappedOutboundPropModel)mappingModel;
				mapping.MappedEntityID = MappedEntityID;
				if (mapping.TargetDataType == MappedDataType.None) mapping.TargetDataType = MappedDataType.String;
			}
			else if (mappingModel is MappedReferenceEntityModel)
			{
				MappedReferenceEntityModel entity = (MappedReferenceEntityModel)mappingModel;
				// When GuidExt.IsEmpty reports this entity's id as empty, the child's
				// ParentEntityID is left as it was.
				if (!GuidExt.IsEmpty(MappedEntityID)) entity.ParentEntityID = MappedEntityID;
			}
			else if (mappingModel is MappedRelationshipKeyModel)
			{
				MappedRelationshipKeyModel key = (MappedRelationshipKeyModel)mappingModel;
				key.AddWatch(nameof(MappedRelationshipKeyModel.SourceAttr), onKeyParentAttrChanged);
			}
		}

		/// <summary>
		/// The child is created with Guid.Empty and with no mappings or grandchildren. keys must
		/// not be null, because ToList is called on it. Adding the child to ReferenceEntities
		/// raises that list's change events.
		/// </summary>
		public MappedReferenceEntityModel AddNewReference(string type, MappingKind mappingKind, IList<MappedRelationshipKeyModel> keys, string useType = null)
		{
			MappedReferenceEntityModel child = new MappedReferenceEntityModel(Guid.Empty, IntegrationType, type, useType, null, mappingKind, null, null, keys.ToList());
			ReferenceEntities.Add(child);
			return child;
		}

		private void onKeysChanged(object sender, ListChangedEventArgs e)
		{
			notifyKeysChanged();
		}

		/// <summary>
		/// Detaches the Keys handler, and the SourceAttr watches only on keys still in the list,
		/// before the base class disposes the rest.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && Keys != null)
			{
				Keys.ListChanged -= onKeysChanged;
				foreach (MappedRelationshipKeyModel k in Keys)
				{
					k.RemoveWatch(nameof(MappedRelationshipKeyModel.SourceAttr), onKeyParentAttrChanged);
				}
			}
			base.Dispose(disposing);
		}

		private void onKeyParentAttrChanged(object sender, PropertyChangedEventArgs e)
		{
			notifyKeysChanged();
		}

		/// <summary>
		/// Shared by both key triggers, so list edits and SourceAttr edits notify listeners in the
		/// same way.
		/// </summary>
		private void notifyKeysChanged()
		{
			KeysChanged?.Invoke(this, EventArgs.Empty);
			OnPropertyChanged(nameof(FirstSourceAttribute));
		}
	}
}
