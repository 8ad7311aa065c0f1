/*
 * Loads the mappings for one entity type of an integration from the database. The work is split by
 * mapping direction. When Direction includes Outbound, it reads the mapped entity and its related
 * entities, then splits those into collection entities and reference entities by their MappingKind
 * flags. When Direction includes Inbound, it reads inbound properties and relationships.
 * Everything is loaded once in the constructor, and the Has* properties report what was found,
 * combined with the direction.
 */
using System.Collections.Generic;
using System.Linq;
using Renlerio.Common.Diagnostics;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;
using JetBrains.Annotations;

namespace Renlerio.MPC.Common.Integration.PropertyMappings
{
    public class EntityMappings : IInboundMappings
    {
        /// <summary>
        /// Direction is assigned before loadMappings because loadMappings reads it to decide which
        /// parts to load.
        /// </summary>
        public EntityMappings([NotNull] string seriesId, string entityType, string integrationType = null, MappingKind mappingKind = MappingKind.Header, MappingDirectionFlags direction = MappingDirectionFlags.All, string entityUseType = null, DiagLog log = null, DatabaseCredentials databaseCredentials = null)
        {
            Direction = direction;
            loadMappings(seriesId, entityType, integrationType, mappingKind, entityUseType, log, databaseCredentials);
        }

        /// <summary>
        /// The mappings entity, which is the Utility returned to callers of a new Utility type, typically A.E_QuoteHeader, A.E_CustCustomer, etc.
        /// </summary>
        [CanBeNull]
        public MappedEntity Entity { get { return _entity; } }
        /// <summary>
        /// Stays null when outbound mappings are not requested, no mapped entity is found, or the
        /// integration or entity type is blank.
        /// </summary>
        [CanBeNull]
        private MappedEntity _entity;

        /// <summary>
        /// The reference entities defined on the base Utility type.
        /// </summary>
        [CanBeNull]
        public EntityMappingCollection<MappedReferenceEntity> ReferenceEntities { get { return _referenceEntities; } }
        /// <summary>
        /// Filled only when an outbound mapped entity exists. Otherwise it stays null, which is why
        /// the Has* checks test for null.
        /// </summary>
        [CanBeNull]
        private EntityMappingCollection<MappedReferenceEntity> _referenceEntities;

        /// <summary>
        /// The collection entities defined on the base Utility type.
        /// </summary>
        [CanBeNull]
        public EntityMappingCollection<MappedReferenceEntity> CollectionEntities { get { return _collectionEntities; } }
        [CanBeNull]
        private EntityMappingCollection<MappedReferenceEntity> _collectionEntities;

        [CanBeNull]
        public InboundPropertyCollection InboundProperties { get { return _inboundProperties; } }
        [CanBeNull]
        private InboundPropertyCollection _inboundProperties;

        [CanBeNull]
        public RelationshipCollection InboundRelationships { get { return _inboundRelationships; } }
        [CanBeNull]
        private RelationshipCollection _inboundRelationships;

        public MappingDirectionFlags Direction { get; }

        /// <summary>
        /// True only when Inbound is set in Direction and at least one inbound property or inbound
        /// relationship was loaded.
        /// </summary>
        public bool HasInbound
        {
            get
            {
                return Direction.HasFlag(MappingDirectionFlags.Inbound) &&
                       ((InboundProperties != null && InboundProperties.Count > 0) ||
                        (InboundRelationships != null && InboundRelationships.Count > 0));
            }
        }

        public bool HasOutbound
        {
            get
            {
                return Direction.HasFlag(MappingDirectionFlags.Outbound) &&
                       Entity != null;
            }
        }

        public bool HasCollectionEntities
        {
            get
            {
                return Direction.HasFlag(MappingDirectionFlags.Outbound) &&
                       CollectionEntities != null && CollectionEntities.Count > 0;
            }
        }

        public bool HasReferenceEntities
        {
            get
            {
                return Direction.HasFlag(MappingDirectionFlags.Outbound) &&
                       ReferenceEntities != null && ReferenceEntities.Count > 0;
            }
        }

        /// <summary>
        /// Direction is not checked here, but inbound relationships are only loaded when Inbound is
        /// set, so with Inbound unset this stays false.
        /// </summary>
        public bool HasInboundRelationships
        {
            get
            {
                return InboundRelationships != null && InboundRelationships.Any();
            }
        }

        #region Private Methods

        private void loadMappings([NotNull] string seriesId, string entityType, string integrationType, MappingKind mappingKind, string entityUseType, DiagLog log, DatabaseCredentials databaseCredentials)
        {
            SeriesIdentifier seriesIdentifier;
            // The series identifier is passed to the reader whether or not the parse succeeds.
            EntityMappingsUtil.TryLoadSeriesIdentifier(seriesId, out seriesIdentifier);
            // If either the integration type or the entity type is blank, nothing is loaded and
            // every mapping property stays null.
            if (!string.IsNullOrWhiteSpace(integrationType) && !string.IsNullOrWhiteSpace(entityType))
            {
                MappingsReaderBase reader = new DatabaseMappingsReader(integrationType, seriesIdentifier, mappingKind, entityType, entityUseType, log, databaseCredentials);
                if (Direction.HasFlag(MappingDirectionFlags.Outbound))
                {
                    MappedEntityModel mappedEntity = reader.GetMappedEntityModel(seriesId);
                    // The read-only copy is built for the given series. The model itself is still
                    // used below for its MappedEntityID.
                    _entity = mappedEntity != null ? mappedEntity.ToReadOnly(seriesId) : null;
                    if (mappedEntity != null)
                    {
                        // ToList runs the reader once, so the two filters below work over the same
                        // materialized list instead of querying twice.
                        List<MappedReferenceEntity> mappedRelatedEntities = reader.GetMappedReferenceEntities(seriesId, mappedEntity.MappedEntityID).ToList();
                        // The split uses flag tests. An entity flagged both Collection and
                        // Reference appears in both collections. HeaderReference entities count as
                        // references.
                        _collectionEntities = new EntityMappingCollection<MappedReferenceEntity>(mappedRelatedEntities.Where(e => e.MappingKind.HasFlag(MappingKind.Collection)).ToList());
                        _referenceEntities = new EntityMappingCollection<MappedReferenceEntity>(mappedRelatedEntities.Where(e => e.MappingKind.HasFlag(MappingKind.Reference) || e.MappingKind.HasFlag(MappingKind.HeaderReference)).ToList());
                    }
                }
                if (Direction.HasFlag(MappingDirectionFlags.Inbound))
                {
                    _inboundProperties = new InboundPropertyCollection(reader.GetInboundProperties().ToList());
                    _inboundRelationships = new RelationshipCollection(reader.GetInboundEntityRelationships().ToList());
                }
            }
        }

        #endregion Private Methods
    }
}
