/*
 * A plain data holder that names an entity type, its use type, an integration type and a mapping
 * kind.
 */
namespace Renlerio.MPC.Common.Integration.PropertyMappings.Objects
{
    public class EntityMappingsInfo
    {
        public string EntityType { get; set; }

        public string EntityUseType { get; set; }

        public string IntegrationType { get; set; }

        public MappingKind MappingKind { get; set; }
    }
}
