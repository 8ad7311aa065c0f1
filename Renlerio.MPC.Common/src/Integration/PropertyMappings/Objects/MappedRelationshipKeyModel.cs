/*
 * Holds an editable, change-notifying mapping of one relationship key, pairing a target attribute
 * with a source attribute under a mapped entity. Setters raise notifications only when the value
 * actually changes. Only Name, TargetAttr and SourceAttr are written as XML attributes, while both
 * IDs are excluded from XML serialization. Clone makes a copy that remembers its source, so
 * IsCloneOf can match it later and UpdateFrom can copy edits between the two. ToReadOnly produces
 * a read-only snapshot.
 */
using System;
using System.Xml.Serialization;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.Objects {
    public sealed class MappedRelationshipKeyModel : MappingsModelBase {
        #region Private Properties

        private Guid _mappedEntityId;
        private Guid _mappedRelationshipKeyId;
        private string _name;
        private string _targetAttr;
        private string _sourceAttr;
        /// <summary>
        /// Set only by Clone to the instance it was copied from, and null for instances built by a
        /// constructor.
        /// </summary>
        private MappedRelationshipKeyModel _cloneOfRef;

        #endregion

        #region Public Properties

        [XmlIgnore]
        public Guid MappedEntityID {
            get => _mappedEntityId;
            set {
                if (value.Equals(_mappedEntityId)) return;

                _mappedEntityId = value;
                OnPropertyChanged();
            }
        }

        [XmlIgnore]
        public Guid MappedRelationshipKeyID {
            get => _mappedRelationshipKeyId;
            set {
                if (value.Equals(_mappedRelationshipKeyId)) return;

                _mappedRelationshipKeyId = value;
                OnPropertyChanged();
            }
        }

        [XmlAttribute]
        public string Name {
            get => _name;
            set {
                if (value == _name) return;

                _name = value;

                OnPropertyChanged();
            }
        }

        [XmlAttribute]
        public string TargetAttr {
            get => _targetAttr;
            set {
                if (value == _targetAttr) return;

                _targetAttr = value;

                OnPropertyChanged();
                // DisplayName is computed from TargetAttr and SourceAttr, so its listeners must be
                // told it changed too.
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        [XmlAttribute]
        public string SourceAttr {
            get => _sourceAttr;
            set {
                if (value == _sourceAttr) return;

                _sourceAttr = value;

                OnPropertyChanged();
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        [XmlIgnore]
        public override string DisplayName => TargetAttr + " - " + SourceAttr;

        #endregion


        #region Ctors

        /// <summary>
        /// Assigns fields directly rather than through the setters, so no change notifications are
        /// raised during construction.
        /// </summary>
        public MappedRelationshipKeyModel(Guid mappedEntityId, Guid mappedRelationshipKeyId, string name, string targetAttr, string sourceAttr)
            : this(mappedEntityId, mappedRelationshipKeyId) {
            _name = name;
            _targetAttr = targetAttr;
            _sourceAttr = sourceAttr;
        }

        public MappedRelationshipKeyModel(Guid mappedEntityId, Guid? mappedRelationshipKeyId = null) {
            _mappedEntityId = mappedEntityId;
            // A missing key ID is stored as Guid.Empty.
            _mappedRelationshipKeyId = mappedRelationshipKeyId ?? Guid.Empty;
        }

        public MappedRelationshipKeyModel() {
        }

        #endregion

        public MappedRelationshipKeyModel Clone(Guid? newMappedEntityId = null, Guid? newMappedRelationshipKeyId = null) {
            // Copies every field shallowly, including this instance's own _cloneOfRef, which is
            // overwritten below.
            var clone = (MappedRelationshipKeyModel)MemberwiseClone();
            if (newMappedEntityId.HasValue)
                clone.MappedEntityID = newMappedEntityId.Value;
            if (newMappedRelationshipKeyId.HasValue)
                clone.MappedRelationshipKeyID = newMappedRelationshipKeyId.Value;

            clone._cloneOfRef = this;
            return clone;
        }

        public MappedRelationshipKey ToReadOnly() {
            return new MappedRelationshipKey(MappedRelationshipKeyID, Name, TargetAttr, SourceAttr);
        }

        public bool IsCloneOf(MappedRelationshipKeyModel key) {
            // Returns false for instances not produced by Clone; otherwise compares the recorded
            // original with key via Equals.
            return _cloneOfRef != null && _cloneOfRef.Equals(key);
        }

        /// <summary>
        /// Copies the values through the setters, so only fields that actually differ raise
        /// notifications. Both IDs are left unchanged.
        /// </summary>
        public void UpdateFrom(MappedRelationshipKeyModel key) {
            Name = key.Name;
            SourceAttr = key.SourceAttr;
            TargetAttr = key.TargetAttr;
            IsDeleted = key.IsDeleted;
        }
    }
}
