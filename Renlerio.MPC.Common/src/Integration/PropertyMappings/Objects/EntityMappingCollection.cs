/*
 * A read-only list of mapped entities that can be searched by entity type and an optional use
 * type. The indexer, Contains and GetEntity all go through the same search.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.Objects
{
    public class EntityMappingCollection<T>:ReadOnlyCollection<T> where T:MappedEntity
    {
        #region Constructors

        public EntityMappingCollection(IList<T> entityMappings) : base(entityMappings)
        {}

        #endregion

        #region Properties

        public bool HasMappings { get { return Items.Any(ei => ei.HasMappings); }}

        public T this[string type, string useType=null] { get { return GetEntity(type, useType); } }

        #endregion

        #region Methods

        public bool Contains(string type, string useType = null)
        {
            return GetEntity(type, useType) != null;
        }

        public T GetEntity(string type, string useType=null)
        {
            bool hasUseType = !String.IsNullOrWhiteSpace(useType);
            // A blank use type matches any use type, so ("Contact", null) returns the first entity
            // of type Contact. The first match wins, and null comes back when nothing matches.
            return Items.FirstOrDefault(ei => type.IsEqualTo(ei.Type) && (!hasUseType || useType.IsEqualTo(ei.UseType)));
        }

        #endregion
    }
}
