namespace Renlerio.MSAx.Core.Sdk {
    using Renlerio.MPC.Common.Integration.MSAx;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Provides the API methods that CRE can use when interacting with Dynamics AX.
    /// </summary>
    public interface IAxProxy {

        /// <summary>
        /// Gets a specific entity.
        /// </summary>
        /// <param name="searchParams">The unique settings that identify the entity.</param>
        /// <param name="entityType">The entity type of the object.</param>
        /// <returns>
        /// An instance of the entity type that was specified by the search parameter.
        /// </returns>
        MSAxEntity GetEntity(string[] searchParams, MSAxConfigurableType entityType);

        /// <summary>
        /// Gets a set of entities based on an existing entitiy object.
        /// </summary>
        /// <param name="keyEntity">An instance of an entity.</param>
        /// <param name="entityType">The entity type that should be used to find the entity.</param>
        /// <returns>
        /// An <see cref="IEnumerable{T}"/> collection of all the entities that match the provided entityType and match the keyEntity object.
        /// </returns>
        IEnumerable<MSAxEntity> GetEntitiesByEntityKey(MSAxEntity keyEntity, MSAxConfigurableType entityType);

        /// <summary>
        /// Determines whether or not a specific entity exists within the Dynamics AX database.
        /// </summary>
        /// <param name="entityId">The ID of the entity.</param>
        /// <param name="entityType">The entity type.</param>
        /// <returns>
        /// <b>True</b> when the specified parameters indicate that the entity exists, False when the entity does not exist in Dynamics AX.
        /// </returns>
        bool EntityExists(string entityId, MSAxConfigurableType entityType);

        /// <summary>
        /// Updates an existing entity within Dynamics AX.
        /// </summary>
        /// <param name="entity">The entity to update.</param>
        void UpdateEntity(MSAxEntity entity);

        /// <summary>
        /// Updates multiple entities within Dynamics AX.
        /// </summary>
        /// <param name="entities">The collection of entities to update.</param>
        void UpdateEntities(IEnumerable<MSAxEntity> entities);

        /// <summary>
        /// Gets the underlying .NET type that corresponds to an Ax integration entity.
        /// </summary>
        /// <param name="type">The integration entity type.</param>
        /// <returns>
        /// The type of the object that matches the supplied value.
        /// </returns>
        Type GetEntityType(MSAxConfigurableType type);

        /// <summary>
        /// Gets a new default instance of a particular integration entity.
        /// </summary>
        /// <param name="type">The entity type to create.</param>
        /// <returns>
        /// A new instance of an entity.
        /// </returns>
        MSAxEntity GetDefaultEntityInstance(MSAxConfigurableType type);

        /// <summary>
        /// Creates a new entity within Dynamics AX.
        /// </summary>
        /// <param name="entity">The entity to create.</param>
        /// <returns>
        /// The new entity object.
        /// </returns>
        MSAxEntity CreateEntity(MSAxEntity entity);

        /// <summary>
        /// Method to create multiple entities within Dynamics AX.
        /// </summary>
        /// <param name="entities">The collection of entities to create.</param>
        /// <returns>
        /// The resulting entity.
        /// </returns>
        MSAxEntity CreateEntities(IEnumerable<MSAxEntity> entities);

        /// <summary>
        /// Gets a set of entities using a set of parameters.
        /// </summary>
        /// <param name="entityType">The integration entity type.</param>
        /// <param name="searchParams">The parameters that should be used to search the entities.</param>
        /// <returns>
        /// An <see cref="IEnumerable{T}"/> containing the entities that match the provided parameters.
        /// </returns>
        IEnumerable<MSAxEntity> GetEntities(MSAxConfigurableType entityType, string[] searchParams);

        /// <summary>
        /// Test the connection for the current Dynamics AX proxy.
        /// </summary>
        void TestConnection();
    }
}
