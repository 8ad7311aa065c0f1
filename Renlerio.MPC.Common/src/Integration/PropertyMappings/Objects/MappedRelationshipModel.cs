/*
 * An editable, change-notifying model of one relationship mapping, serialized to XML through its
 * attribute markup. It owns three binding lists: inbound properties, child relationships and keys.
 * A child handed to OnReferenceObjectAdded gets this relationship's ID, as MappedEntityID for
 * properties and keys or as ParentEntityID for relationships, which keeps the tree linked by ID.
 * Any change to the key list, or to a key's SourceAttr, raises KeysChanged plus a property change
 * for FirstSourceAttribute. ToReadOnly turns the whole subtree into MappedRelationship snapshots.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.Objects
{
    [DebuggerDisplay("EntityType: {EntityType} ObjectType: {GetType()}")]
    public sealed class MappedRelationshipModel: MappingsModelBase, IInboundPropSet, IRelationshipSet, INotifyKeysChanged
    {
        #region Members

        /// <summary>
        /// Backing fields for the notifying properties. The full constructor writes them directly,
        /// so building a model raises no change events.
        /// </summary>
        private Guid _mappedEntityId;
        private string _entityType;
        private string _entityUseType;
        private string _typeCondition;
        private Guid? _parentEntityId;
        private MappingKind _mappingKind;

        #endregion

        #region Properties

        [XmlIgnore]
        public int Direction { get { return 0; } }

        [XmlIgnore]
        public Guid MappedEntityID
        {
            get { return _mappedEntityId; }
            set
            {
                // Setters here return early on an equal value, so PropertyChanged fires only on a
                // real change.
                if (value.Equals(_mappedEntityId)) return;
                _mappedEntityId = value;
                OnPropertyChanged("MappedEntityID");
            }
        }

        [XmlAttribute("EntityType")]
        public string EntityType
        {
            get { return _entityType; }
            set
            {
                if (value == _entityType) return;
                _entityType = value;
                OnPropertyChanged("EntityType");
                // DisplayName is built from EntityType through EntityTypeDescriptor, so its
                // listeners are told as well.
                OnPropertyChanged("DisplayName");
            }
        }

        [XmlAttribute("TypeCondition")]
        public string TypeCondition
        {
            get { return _typeCondition; }
            set
            {
                if (value == _typeCondition) return;
                _typeCondition = value;
                OnPropertyChanged("TypeCondition");
            }
        }

        [XmlAttribute("EntityUseType")]
        public string EntityUseType
        {
            get { return _entityUseType; }
            set
            {
                if (value == _entityUseType) return;
                _entityUseType = value;
                OnPropertyChanged("EntityUseType");
            }
        }


        [XmlIgnore]
        public bool ParentEntityIDSpecified
        {
            // True only once a parent relationship ID is set, which AddNewRelationship and
            // OnReferenceObjectAdded both do for children.
            get { return _parentEntityId.HasValue; }
        }

        [XmlIgnore]
        public Guid? ParentEntityID
        {
            get { return _parentEntityId; }
            set
            {
                // Nullable Equals treats two nulls as equal, so clearing an already empty ID
                // raises nothing.
                if (value.Equals(_parentEntityId)) return;
                _parentEntityId = value;
                OnPropertyChanged("ParentEntityID");
            }
        }

        [XmlAttribute("MappingKind")]
        public MappingKind MappingKind
        {
            get { return _mappingKind; }
            set
            {
                if (value == _mappingKind) return;
                _mappingKind = value;
                OnPropertyChanged("MappingKind");
            }
        }

        [XmlIgnore]
        public string FirstSourceAttribute
        {
            // Gives an empty string rather than null when there are no keys. notifyKeysChanged
            // keeps bindings current.
            get { return Keys == null || Keys.Count == 0 ? String.Empty : Keys[0].SourceAttr; }
        }

        [XmlIgnore]
        public override string DisplayName
        {
            // A missing parent adds nothing, so a root reads " Relationship: Contact". Under a
            // parent shown as "Orders", with TypeCondition "Primary", it reads "Orders
            // Relationship: Contact - Primary".
            get { return Parent?.DisplayName + " Relationship: " + EntityTypeDescriptor; }
        }

        [XmlIgnore]
        public string EntityTypeDescriptor
        {
            get { return String.IsNullOrEmpty(TypeCondition) ? EntityType : EntityType + " - " + TypeCondition; }
        }


        /// <summary>
        /// The lists are get-only. XmlSerializer fills an existing collection by adding items to
        /// it, and the constructors always create the lists first.
        /// </summary>
        [XmlArrayItem("InboundProperty")]
        public RemoveNotifyBindingList<MappedInboundPropModel> Properties { get; }

        [XmlArrayItem("Relationship")]
        public RemoveNotifyBindingList<MappedRelationshipModel> Relationships { get; }

        [XmlArrayItem("Key")]
        public RemoveNotifyBindingList<MappedRelationshipKeyModel> Keys { get; }

        [XmlIgnore]
        public bool HasProperties
        {
            get
            {
                return Properties != null && Properties.Any();
            }
        }

        [XmlIgnore]
        public bool HasRelationships
        {
            get
            {
                return Relationships != null && Relationships.Any();
            }
        }

        [XmlIgnore]
        public bool HasKeys
        {
            get 
            {
                return Keys != null && Keys.Any(); 
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Chains to the ID-and-lists constructor first, so the lists and key watches exist before
        /// the other fields are set.
        /// </summary>
        public MappedRelationshipModel(Guid mappedEntityId,string entityType,string entityUseType,string typeCondition,Guid? parentEntityId,MappingKind mappingKind,IList<MappedInboundPropModel> inboundProperties=null, IList<MappedRelationshipModel> relationships=null, IList<MappedRelationshipKeyModel> keys=null)
            :this(mappedEntityId,inboundProperties,relationships,keys)
        {
            _entityType = entityType;
            _entityUseType = entityUseType;
            _typeCondition = typeCondition;
            _parentEntityId = parentEntityId;
            _mappingKind = mappingKind;
        }

        public MappedRelationshipModel(Guid mappedEntityId,IList<MappedInboundPropModel> inboundProperties=null, IList<MappedRelationshipModel> relationships=null, IList<MappedRelationshipKeyModel> keys=null) 
        {
            _mappedEntityId = mappedEntityId;
            // BindingList wraps the list it is given instead of copying it, so a caller's list
            // becomes the backing store.
            Properties = inboundProperties != null ? new RemoveNotifyBindingList<MappedInboundPropModel>(inboundProperties) : new RemoveNotifyBindingList<MappedInboundPropModel>();
            Relationships = relationships != null
                ? new RemoveNotifyBindingList<MappedRelationshipModel>(relationships)
                : new RemoveNotifyBindingList<MappedRelationshipModel>();
            Keys = keys != null ? new RemoveNotifyBindingList<MappedRelationshipKeyModel>(keys) : new RemoveNotifyBindingList<MappedRelationshipKeyModel>();
            // Keys passed in get their SourceAttr watch here. Keys handed to
            // OnReferenceObjectAdded get theirs there.
            foreach (var key in Keys)
            {
                key.AddWatch("SourceAttr", onKeyParentAttrChanged);
            }
            // Hooked only after the list is built, so construction itself raises no KeysChanged.
            Keys.ListChanged += onKeysChanged;
            SubscribeChangedEvents(new IRemoveNotifyBindingList[] { Properties, Relationships, Keys });
        }

        /// <summary>
        /// Gives XmlSerializer the parameterless constructor it requires. All three lists start
        /// empty, so there are no keys to watch yet.
        /// </summary>
        public MappedRelationshipModel()
        {
            Properties = new RemoveNotifyBindingList<MappedInboundPropModel>();
            Relationships = new RemoveNotifyBindingList<MappedRelationshipModel>();
            Keys = new RemoveNotifyBindingList<MappedRelationshipKeyModel>();
            Keys.ListChanged += onKeysChanged;
            SubscribeChangedEvents(new IRemoveNotifyBindingList[] { Properties, Relationships, Keys });
        }
        #endregion

        #region Events

        public event EventHandler<EventArgs> KeysChanged;

        #endregion

        #region Methods

        /// <summary>
        /// Creates a child with an empty ID whose ParentEntityID is this relationship's ID, then
        /// appends it to Relationships. The keys are copied with ToList, so the caller's list is
        /// not shared. Keys must not be null, because ToList throws on null.
        /// </summary>
        public MappedRelationshipModel AddNewRelationship(string entityType, string entityUseType,
            MappingKind mappingKind, IList<MappedRelationshipKeyModel> keys, string typeCondition = null)
        {
            var relationship = new MappedRelationshipModel(Guid.Empty, entityType, entityUseType, typeCondition,
                MappedEntityID, mappingKind, null, null, keys.ToList());
            Relationships.Add(relationship);
            return relationship;
        }

        public MappedRelationship ToReadOnly(string entityUseTypeFilter = null)
        {
            // When a filter is given, only child relationships of that use type are kept, at every level.
            bool hasUseType = !String.IsNullOrWhiteSpace(entityUseTypeFilter);
            // Properties and keys are converted in full; only relationships are filtered.
            var inboundProps = Properties.Select(p => p.ToReadOnly()).ToList();
            // The filter is compared with ==, which is an exact, case-sensitive match. With the
            // filter "Billing", a child of use type "billing" is dropped together with its whole
            // subtree. This relationship itself is never tested against the filter.
            var relationships = Relationships.Where(r => !hasUseType || r.EntityUseType == entityUseTypeFilter)
                .Select(r => r.ToReadOnly(entityUseTypeFilter)).ToList();
            var keys = Keys.Select(k => k.ToReadOnly()).ToList();
            return new MappedRelationship(MappedEntityID, EntityType, EntityUseType, TypeCondition, ParentEntityID,
                inboundProps, relationships, keys);
        }

        protected override void OnReferenceObjectAdded(MappingsModelBase mappingModel)
        {
            base.OnReferenceObjectAdded(mappingModel);
            if (mappingModel is MappedInboundPropModel)
            {
                var mappedProp = (MappedInboundPropModel)mappingModel;
                mappedProp.MappedEntityID = MappedEntityID;
                // A blank PropID takes the attribute name, so AttributeName "email" with PropID ""
                // ends with PropID "email". An existing PropID is kept.
                if (String.IsNullOrWhiteSpace(mappedProp.PropID) && !String.IsNullOrWhiteSpace(mappedProp.AttributeName))
                {
                    mappedProp.PropID = mappedProp.AttributeName;
                }
            }
            else if (mappingModel is MappedRelationshipModel)
            {
                var relationship = (MappedRelationshipModel)mappingModel;
                relationship.ParentEntityID = MappedEntityID;
            }
            else if (mappingModel is MappedRelationshipKeyModel)
            {
                var key = (MappedRelationshipKeyModel) mappingModel;
                key.MappedEntityID = MappedEntityID;
                // Watching SourceAttr lets an edit to a key's source attribute raise KeysChanged.
                key.AddWatch("SourceAttr", onKeyParentAttrChanged);
            }
        }

        private void onKeysChanged(object sender, ListChangedEventArgs e)
        {
            notifyKeysChanged();
        }

        protected override void Dispose(bool disposing)
        {
            // Unhooks the list handler and every key watch so the keys stop calling back into this
            // model, then lets base disposal run.
            if (disposing && Keys != null)
            {
                Keys.ListChanged -= onKeysChanged;
                foreach (var key in Keys)
                {
                    key.RemoveWatch("SourceAttr", onKeyParentAttrChanged);
                }
            }
            base.Dispose(disposing);
        }

        private void onKeyParentAttrChanged(object sender, PropertyChangedEventArgs e)
        {
            notifyKeysChanged();
        }

        /// <summary>
        /// KeysChanged goes out first, then FirstSourceAttribute is reported as changed. An add, a
        /// removal or a SourceAttr edit can each change the value the first key gives.
        /// </summary>
        private void notifyKeysChanged()
        {
            if (KeysChanged != null)
                KeysChanged(this, EventArgs.Empty);

            OnPropertyChanged("FirstSourceAttribute");
        }

        #endregion
    }
}
