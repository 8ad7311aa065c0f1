using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Diagnostics;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Integration.PropertyMappings;
using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using Renlerio.MSAx.Core.Config;

namespace Renlerio.MSAx.Core
{
	/// <summary>
	/// Loads all property mappings from the database for the IntegrationType to the properties dictionary
	/// to make look ups fast for the outbound mappings. 
	/// Each MSAX Integrator series
	/// will get it's own SetProperties register and loaded on demand.
	/// </summary>
	public sealed class AxMappedPropertyRegistry
	{
		#region Constructors
		/// <summary>
		/// One registry is kept per integrator run, so its lookups never span runs.
		/// </summary>
		private readonly IDynamicServiceContext _context;
		private readonly CaseInsensitiveDictionary<MappedEntity> _propSets;
		private readonly HashSet<string> _excludedMappings;

		/// <summary>
		/// Creates an instance of the registery. You call this once
		/// per web integrator execution.
		/// </summary>
		/// <param name="context"></param>
		public AxMappedPropertyRegistry(IDynamicServiceContext context)
		{
			_context = context;
			_propSets = new CaseInsensitiveDictionary<MappedEntity>();

			// Source property names that are never copied onto an ERP record by the
			// Get*MappedProperties methods; the match ignores case.
			_excludedMappings = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
			_excludedMappings.Add("ERP_ItemNo");
			_excludedMappings.Add("CRM_ProductDesc");
			_excludedMappings.Add("CRM_Price");
			_excludedMappings.Add("CRM_UOM");
			_excludedMappings.Add("CRM_Comment");
			_excludedMappings.Add("ERP_TransType");
			_excludedMappings.Add("ERP_CategoryID");
			_excludedMappings.Add("ERP_Note");

			_excludedMappings.Add("ERP_ConfigID");
			_excludedMappings.Add("ERP_ConfigSiteID");
			_excludedMappings.Add("ERP_ConfigType");
			_excludedMappings.Add("ERP_ConfigColor");
			_excludedMappings.Add("ERP_ConfigSize");
			_excludedMappings.Add("ERP_ConfigStyle");
			_excludedMappings.Add("ERP_VariantTechnology");

			_excludedMappings.Add("ERP_ExistsCheck");

			_excludedMappings.Add("ERP_BOMId");
			_excludedMappings.Add("ERP_RouteId");

			_excludedMappings.Add("ERP_BOMExistsCheck");
			_excludedMappings.Add("ERP_RouteExistsCheck");
			_excludedMappings.Add("ERP_AssemblyExistsCheck");
		}
		#endregion

		#region LoadProperties
		public void LoadProperties(string seriesId)
		{
			// Walks every MSAX mapping for the series. When two mappings give the same series,
			// type and use type key, only the first is kept.
			var mappings = EntityMappingsUtil.LoadAllMappingsForIntegrationType("MSAX", seriesId, true, null).ToList();

			foreach (var mapping in mappings)
			{
				// A mapping without a root entity adds nothing, and its reference and collection
				// children are skipped too.
				if (mapping.Entity == null)
				{
					continue;
				}

				// Keys look like "S1-Item-Create", built from the series, the entity type and the
				// use type.
				var propKey = getPropKey(seriesId, mapping.Entity.Type, mapping.Entity.UseType);

				if (_propSets.ContainsKey(propKey))
				{
					continue;
				}

				_propSets.Add(propKey, mapping.Entity);

				//add child mappings
				ConvertChildMappings(seriesId, mapping.ReferenceEntities, mapping.Entity.UseType);
				ConvertChildMappings(seriesId, mapping.CollectionEntities, mapping.Entity.UseType);
			}
		}

		/// <summary>
		/// Children are registered under the use type of their root entity. Only reference entities
		/// are walked deeper; collection entries give their own reference children but not their
		/// collections.
		/// </summary>
		private void ConvertChildMappings(string seriesId, EntityMappingCollection<MappedReferenceEntity> mappings, string usageType)
		{
		  
			foreach (MappedReferenceEntity entity in mappings)
			{

				var propKey = getPropKey(seriesId, entity.Type, usageType);

				// If the key already exists, for example when the same child type shows up twice
				// under one use type, only the first is kept, as in the root loop.
				if (_propSets.ContainsKey(propKey))
				{
					continue;
				}

				_propSets.Add(propKey, entity);

				ConvertChildMappings(seriesId, entity.ReferenceEntities, usageType);
			}
		}
		#endregion

		#region EnumProperties
		/// <summary>
		/// Gives the outbound mappings for the key. If the key is unknown, LoadProperties has not
		/// run, or the series has no such entity, it returns an empty list rather than null.
		/// </summary>
		public IEnumerable<MappedOutboundProp> EnumProperties(string seriesId, string entityType, string entityUseType)
		{
			MappedEntity entity;
			_propSets.TryGetValue(getPropKey(seriesId, entityType, entityUseType), out entity);

			if (entity != null)
				return entity.Mappings;

			return new List<MappedOutboundProp>();
		}

		/// <summary>
		/// A hyphen inside any part can make two different triples produce the same key.
		/// </summary>
		private string getPropKey(string seriesId, string entityType, string entityUseType)
		{
			return seriesId + "-" + entityType + "-" + entityUseType;
		}
		#endregion

		#region SetDynamicMappedProperties
		/// <summary>
		/// Sets the properties in the specified DynamicEntity based on the provided mapped properties dictionary.
		/// </summary>
		/// <param name="entity">The DynamicEntity to set properties on.</param>
		/// <param name="mappedProps">The mapped properties dictionary.</param>
		public static void SetDynamicMappedProperties(DynamicEntity entity, CaseInsensitiveDictionary<string> mappedProps)
		{
			// Each key is a dotted path, and the last segment names the property to set.
			if (entity == null)
				throw new ArgumentNullException(nameof(entity));
			if (mappedProps == null)
				throw new ArgumentNullException(nameof(mappedProps));

			foreach (KeyValuePair<string, string> mappedProp in mappedProps)
			{
				Log.WriteDiagIf(1, () => "Attempting to set mapped property: " + mappedProp.Key);

				// Walking the path can create nested objects and list entries along the way, so
				// the entity may be changed even if setting the final property later fails.
				var (targetEntity, propName) = getTargetEntity(entity, mappedProp.Key);
				setTargetProperty(targetEntity, propName, mappedProp.Value);
			}
		}
		/// <summary>
		/// Sets the target property of a DynamicEntity based on the provided property name and value.
		/// </summary>
		/// <param name="entity">The DynamicEntity to be modified.</param>
		/// <param name="propName">The name of the property to be set.</param>
		/// <param name="propValue">The value to be assigned to the property.</param>
		static void setTargetProperty(DynamicEntity entity, string propName, string propValue)
		{
			var entityProp = entity.Properties.GetProperty(propName);

			if (entityProp == null)
			{
				throw new MSAxIntegratorException("Dynamic mapped property not found: " + propName);
			}

			// Generated proxy types pair an optional value with an "XSpecified" flag. The flag is
			// set so the value is serialized and not left out.
			var entityPropSpecified = entity.Properties.GetProperty(propName + "Specified");

			// Converts to the property's declared type. A value that cannot be converted to that
			// type fails here, before the flag is set.
			entityProp.Value = propValue.ConvertStringToType(entityProp.Type);

			if (entityPropSpecified != null)
			{
				entityPropSpecified.Value = true;
			}

			Log.WriteDiagIf(1, () =>
				$"Set mapped property value {propName} \"{propValue}\" -> \"{entityProp.Value}\" ({entityProp.Type.Name}) (specified:{entityPropSpecified != null})", "Set Mapped Prop Value");
		}
		/// <summary>
		/// Turns a key such as "Lines[2].Dimension.Color" into the entity that owns Color, plus the
		/// name "Color". Only the segments before the last one are walked.
		/// </summary>
		static (DynamicEntity, string) getTargetEntity(DynamicEntity entity, string mappedPropKey)
		{
			var propNameParts = mappedPropKey.Split('.');

			var retEntity = entity;
			var retPropName = propNameParts.Last();

			for (var i = 0; i < propNameParts.Length - 1; i++)
			{
				var propName = propNameParts[i];
				var keyIndex = getKeyIndex(ref propName);

				var entityProp = retEntity.GetProperty(propName);

				if (entityProp == null)
					throw new MSAxIntegratorException("Dynamic mapped property not found: " + propName);

				// For an array, entries are appended until the index exists. With index 2 and one
				// entry, 2 - (1 - 1) = 2 entries are added, giving indexes 0..2.
				if (entityProp.Type.IsArray)
				{
					var subEntities = retEntity.GetDynamicValueList(propName);

					var enumerableToAdd = keyIndex - ((subEntities?.Count ?? 0) - 1);
					for (var j = 0; j < enumerableToAdd; j++)
						retEntity.AddDynamicValueToList(propName);

					retEntity = retEntity.GetDynamicValueFromList(propName, keyIndex);
				}
				else if (entityProp.Type.IsClass)
				{
					// Creates an empty nested object on demand so deeper segments have something
					// to set.
					if (entityProp.Value == null)
						retEntity.MakeValueEmptyInstance(propName);

					retEntity = retEntity.GetDynamicValue(propName);
				}
			}

			return (retEntity, retPropName);
		}
		#region keyindex
		/// <summary>
		/// Gets the key index from the given key string and updates the key string to remove the index, if present.
		/// </summary>
		/// <param name="key">The key string to extract the index from. This parameter is passed by reference and will be updated to remove the index.</param>
		/// <returns>The extracted key index. If no index is found, the default value of 0 is returned.</returns>
		static int getKeyIndex(ref string key)
		{
			var keyIndex = 0;

			var firstIndex = key.IndexOf('[');

			var secondIndex = key.LastIndexOf(']');

			if (firstIndex >= 0 && secondIndex > firstIndex)
			{
				var tempKeyIndex = key.Substring(firstIndex + 1, secondIndex - firstIndex - 1);

				key = key.Substring(0, firstIndex);
				int.TryParse(tempKeyIndex, out keyIndex);
			}

			return keyIndex;
		}
		#endregion
		#endregion

		#region GetMappedPropertiesFromConfigElement/Assembly
		public CaseInsensitiveDictionary<string> GetMappedPropertiesFromConfigElement(ConfigElement element, string seriesId, string entityType, string entityUseType)
		{
			var retMappedProps = new CaseInsensitiveDictionary<string>();

			// Options may lack a mapped value. MissingBehavior then decides whether to use the
			// default, stop with an error, or skip it.
			foreach (var mappedProp in EnumProperties(seriesId, entityType, entityUseType))
			{
				var xmlPropName = mappedProp.SourcePropID.GetPropNameOnly();

				if (_excludedMappings.Contains(xmlPropName))
					continue;

				var targetPropName = mappedProp.GetUsedPropId();
				var mappedPropValue = element[xmlPropName];

				if (mappedPropValue != null)
				{
					Log.WriteDiagIf(1, () =>
						$"Found \"{entityType}\" mapped property {xmlPropName}: {targetPropName} = \"{mappedPropValue}\"\r\n", "Found Mapped Prop");

					// Add throws when two mappings resolve to the same target property.
					retMappedProps.Add(targetPropName, mappedPropValue);
				}
				else
				{
					switch (mappedProp.MissingBehavior)
					{
						case MissingBehavior.UseDefault:
							retMappedProps.Add(targetPropName, mappedProp.DefaultValue);
							break;
						case MissingBehavior.Error:
							throw new MSAxIntegratorException(
								$"Did not find {entityType} mapped property value {targetPropName} in option and mapping is set to \"Error\" when missing."
							);
						case MissingBehavior.Ignore:
							Log.WriteDiagIf(1, () => $"Did not find {entityType} mapped property value {targetPropName} in option.", "Mapped Prop Not Found");
							break;
					}
				}
			}
			return retMappedProps;
		}

		/// <summary>
		/// Same rules as the config element version, but the series comes from the assembly. The
		/// use type defaults to empty, which only matches mappings loaded with an empty use type.
		/// </summary>
		public CaseInsensitiveDictionary<string> GetMappedPropertiesFromAssemblyElement(ConfigAssembly assembly, string entityType, string entityUseType = "")
		{
			var retMappedProps = new CaseInsensitiveDictionary<string>();

			foreach (var mappedProp in EnumProperties(assembly.SeriesId, entityType, entityUseType))
			{
				var xmlPropName = mappedProp.SourcePropID.GetPropNameOnly();

				if (_excludedMappings.Contains(xmlPropName))
					continue;

				var targetPropName = mappedProp.GetUsedPropId();
				var mappedPropValue = assembly[xmlPropName];

				if (mappedPropValue != null)
				{
					Log.WriteDiagIf(1, () =>
						$"Found \"{entityType}\" mapped property {xmlPropName}: {targetPropName} = \"{mappedPropValue}\"\r\n", "Found Mapped Prop");

					retMappedProps.Add(targetPropName, mappedPropValue);
				}
				else
				{
					switch (mappedProp.MissingBehavior)
					{
						case MissingBehavior.UseDefault:
							retMappedProps.Add(targetPropName, mappedProp.DefaultValue);
							break;
						case MissingBehavior.Error:
							throw new MSAxIntegratorException(
								$"Did not find {entityType} mapped property value {targetPropName} in option and mapping is set to \"Error\" when missing.");
						case MissingBehavior.Ignore:
							Log.WriteDiagIf(1, () => $"Did not find {entityType} mapped property value {targetPropName} in option.", "Mapped Prop Not Found");
							break;
					}
				}
			}

			return retMappedProps;
		}
		#endregion
	}
}
