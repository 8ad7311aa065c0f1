using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.MPC.Common.Integration.MSNav;
using Renlerio.MSNav.Core.Sdk.EntityModel;

namespace Renlerio.MSNav.Core.Sdk.ProxyInterfaces
{
    /// <summary>
    /// Interface to be implemented by proxy classes.  These can be used when a copy of the data is needed in the Host running the
    /// code for further manipulation.
    /// </summary>
    public interface IMSNavEntityProxy
    {

        /// <summary>
        /// Tells which NAV entity this proxy reads and writes.
        /// </summary>
        MSNavEntityType EntityType { get; }

        /// <summary>
        /// Gets a copy of the requested entity from ERP.
        /// </summary>
        /// <param name="entityId">the unique Id of the entity</param>
        /// <returns>An MSNavParentEntity if there is a parent entity, otherwise null.</returns>
        MSNavParentEntity GetEntity(string entityId);



        /// <summary>
        /// Obtains a default empty entity instance that has all data initialized
        /// </summary>
        /// <param name="hierarchy"></param>
        /// <returns></returns>
        MSNavParentEntity GetDefaultEntityInstance(EntityTypeHierarchy hierarchy);

        /// <summary>
        /// Updates the record in ERP with the values from the passed in entity.
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        MSNavParentEntity UpdateEntity(MSNavParentEntity entity);

        /// <summary>
        /// Deletes the entity in ERP with the corresponding id of the passed in entity.
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        bool DeleteEntity(MSNavEntity entity);

        /// <summary>
        /// Deletes the detail entity in ERP with the corresponding id of the passed in entity.
        /// </summary>
        /// <param name="detailEntity"></param>
        /// <returns></returns>
        bool DeleteDetailEntity(MSNavEntity detailEntity);

        /// <summary>
        /// Creates the records in ERP for the passed in entities.
        /// </summary>
        /// <param name="entities"></param>
        void CreateMultiple(IList<MSNavEntity> entities);

        /// <summary>
        /// Returns the entity as stored in ERP, with values assigned by the server.
        /// </summary>
        MSNavEntity Create(MSNavEntity entity);

        /// <summary>
        /// Returns the entities based on the supplied filter parameters.
        /// </summary>
        /// <param name="filters">These would be field filters</param>
        /// <param name="bookmarkKey">used for paging, if select first page, this should be null</param>
        /// <param name="setSize">used for paging, the number of records to return</param>
        /// <returns></returns>
        IList<MSNavEntity> ReadMultiple(IList<MSNavEntityFilter> filters, string bookmarkKey, int setSize);

        /// <summary>
        /// Entities should come from an earlier read, since updates rely on their keys.
        /// </summary>
        void UpdateMultiple(IList<MSNavEntity> entities);

        /// <summary>
        /// Gives the CLR type used for entities at the given hierarchy level.
        /// </summary>
        Type GetEntityType(EntityTypeHierarchy hierarchy);
    }
}
