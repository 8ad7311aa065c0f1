/*
 * Read-only lookup collections over mapped relationships and inbound properties, plus the
 * immutable key that pairs a source attribute with a target attribute in a relationship. The
 * collections wrap the list they are given and search it front to back. They return the first
 * match by IsEqualTo, or null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.Objects
{
    public class RelationshipCollection : System.Collections.ObjectModel.ReadOnlyCollection<MappedRelationship>
    {
        public RelationshipCollection(IList<MappedRelationship>  collection)  : base(collection)
        {
            
        }

        public bool HasProperties => Items.Any(er => er.HasProperties);

        public bool HasInboundRelationships => Items.Any(er => er.HasInboundRelationships);

        /// <summary>
        /// Gives null instead of throwing when no relationship has that entity type.
        /// </summary>
        public MappedRelationship this[string entityType] => GetRelationship(entityType);

        public bool Contains(string entityType)
        {
            return GetRelationship(entityType) != null;
        }

        public MappedRelationship GetRelationship(string entityType)
        {
            return Items.FirstOrDefault(er => er.EntityType.IsEqualTo(entityType));
        }
    }

    public class InboundPropertyCollection : System.Collections.ObjectModel.ReadOnlyCollection<MappedInboundProp>
    {
        public InboundPropertyCollection(IList<MappedInboundProp> props) : base(props)
        {
        }

        public MappedInboundProp this[string name] => GetProperty(name);

        /// <summary>
        /// The first property whose PropID matches under name.IsEqualTo wins; an unknown name gives
        /// null.
        /// </summary>
        public MappedInboundProp GetProperty(string name)
        {
            return Items.FirstOrDefault(p => name.IsEqualTo(p.PropID));
        }

    }

    public sealed class MappedRelationshipKey
    {
        public Guid MappedRelationshipKeyID { get; }
        public string Name { get; }
        public string TargetAttr { get; }
        public string SourceAttr { get; }

        public MappedRelationshipKey(Guid mappedRelationshipKeyId, string name, string targetAttr, string sourceAttr)
        {
            MappedRelationshipKeyID = mappedRelationshipKeyId;
            Name = name;
            TargetAttr = targetAttr;
            SourceAttr = sourceAttr;
        }
    }
}
