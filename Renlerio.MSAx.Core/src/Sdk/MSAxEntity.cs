/*
 * Extends DynamicEntity with an object type, lists of related entities and notes, and delete and
 * save-context flags. The helper methods read and write a named property's list of dynamic values
 * as MSAxEntity items. FromDynamicEntity builds a new instance from an existing DynamicEntity by
 * assigning its type, array and property data.
 */
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Renlerio.MSAx.Core.Sdk
{
    public class MSAxEntity : DynamicEntity
    {
        /// <summary>
        /// Both lists are created with the object and have only getters, so callers change them in
        /// place and never see null.
        /// </summary>
        private List<MSAxEntity> _relatedEntities = new List<MSAxEntity>();
        private List<MSAxEntity> _notes = new List<MSAxEntity>();

        public MSAxEntity(MSAxConfigurableType objectType)
        {
            this.ObjectType = objectType;
        }

        public MSAxEntity(MSAxConfigurableType objectType, object sourceObj) : base(sourceObj)
        {
            this.ObjectType = objectType;
        }

        /// <summary>
        /// With this constructor, ObjectType keeps its default value.
        /// </summary>
        public MSAxEntity(object sourceObj) : base(sourceObj)
        {
        }

        public List<MSAxEntity> RelatedEntities
        {
            get
            {
                return _relatedEntities;
            }
        }

        public List<MSAxEntity> Notes
        {
            get
            {
                return _notes;
            }
        }

        public bool MarkedForDelete { get; set; } = false;
        public bool IsSaveContextTarget { get; set; } = false;
        public MSAxConfigurableType ObjectType { get; private set; }

        /// <summary>
        /// AddMSAxDynamicValueToList
        /// </summary>
        public MSAxEntity AddMSAxDynamicValueToList(string propertyName, MSAxConfigurableType objectType)
        {
            // The list element comes back typed as MSAxEntity but with no ObjectType, so it is
            // tagged here before the caller fills it.
            MSAxEntity entity = this.Properties.GetProperty(propertyName).AddDynamicValueToList<MSAxEntity>();
            entity.ObjectType = objectType;

            return entity;
        }

        /// <summary>
        /// GetMSAxDynamicValueList
        /// </summary>
        public List<MSAxEntity> GetMSAxDynamicValueList(string propertyName)
        {
            // Cast throws InvalidCastException if any element in the list is not an MSAxEntity.
            return this.Properties.GetProperty(propertyName).DynamicValueList.Cast<MSAxEntity>().ToList<MSAxEntity>();
        }

        /// <summary>
        /// SetMSAxDynamicValueList
        /// </summary>
        public void SetMSAxDynamicValueList(string propertyName, List<MSAxEntity> values)
        {
            // This replaces the property's whole list rather than appending to it; Cast throws if
            // values is null.
            this.Properties.GetProperty(propertyName).DynamicValueList = values.Cast<DynamicEntity>().ToList();
        }

        /// <summary>
        /// FromDynamicEntity
        /// </summary>
        public static MSAxEntity FromDynamicEntity(DynamicEntity dynamicEntity, MSAxConfigurableType objectType)
        {
            MSAxEntity dynamicEntityToReturn = new MSAxEntity(objectType);
            dynamicEntityToReturn.ConcreteType = dynamicEntity.ConcreteType;
            dynamicEntityToReturn.ArrayValues = dynamicEntity.ArrayValues;
            // Notes, related entities and both flags are not taken from the source, so they start
            // empty or false.
            dynamicEntityToReturn.Properties = dynamicEntity.Properties;

            return dynamicEntityToReturn;
        }
    }
}
