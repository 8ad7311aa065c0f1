/*
 * Holds the identity and outbound mappings of one mapped entity, all set once in the constructor.
 * The passed mappings are copied into a new List, so later changes to the caller's list do not
 * show in Mappings or HasMappings.
 */
using System.Collections.Generic;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.Objects
{
	/// <summary>
	/// Base class for MappedReferenceEntity
	/// </summary>
	public class MappedEntity
	{
		public string IntegrationType { get; }
		public string Type { get; }
		public string UseType { get; }
		public string IdAttr { get; }
		public MappingKind MappingKind { get; }
		public List<MappedOutboundProp> Mappings { get; }
		public bool HasMappings => Mappings.Count > 0;

		public MappedEntity(string integrationType, string type, string useType, string idAttr, IList<MappedOutboundProp> mappings, MappingKind mappingKind)
		{
			IntegrationType = integrationType;
			Type = type;
			IdAttr = idAttr;
			UseType = useType;
			MappingKind = mappingKind;
			Mappings = new List<MappedOutboundProp>(mappings);
		}
	}
}
