/*
 * Declares the contract a host system implements to describe its entities, attributes, related
 * entity trees, built-in mappings and valid data types, along with an Initialize step that takes
 * InitializationParameter values.
 */
namespace Renlerio.MPC.Common.Integration.PropertyMappings.Metadata
{
    using BuiltIn;
    using Objects;
    using System.Collections.Generic;

    public interface IHostMetadataProvider
    {
        IEnumerable<EntityMetadata> GetAllEntities();

        IEnumerable<EntityMetadata> GetSupportedEntities();

        EntityMetadata GetEntityMetadata(string entityName);

        /// <summary>
        /// Both filters are nullable and default to null, so either can be omitted; what null means
        /// is left to the implementation.
        /// </summary>
        IEnumerable<AttributeMetadata> GetAttributes(EntityMetadata entityMetadata, bool? isForRead = default(bool?), bool? isForWrite = default(bool?));

        EntityMetadata GetRelatedEntityTree(EntityMetadata entityMetadata);

        IEnumerable<InitializationParameter> GetInitializationParameters();

        void Initialize(IEnumerable<InitializationParameter> initializationParams);

        IEnumerable<Entity> GetBuiltInEntityMappings();

        IEnumerable<MappedDataType> GetValidDataTypes();
    }

    /// <summary>
    /// None is 0, so an unset RelationshipType reads as None.
    /// </summary>
    public enum RelationshipType
    {
        None,
        OneToMany,
        ManyToOne,
        ManyToMany,
    }
}
