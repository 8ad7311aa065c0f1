/*
 * Base for entities whose ERP field mappings come from their source config element. Each subclass
 * names that element through OriginalSource. Mappings are resolved per ERP entity type name and
 * optional usage type from the series' mapped-property registry, then kept in a per-instance
 * dictionary.
 */
using Renlerio.Core.Utility.Collections;
using Renlerio.MSAx.Core.Config;
using Renlerio.MSAx.Core.Sdk;
using Renlerio.MPC.Common.Integration.MSAx;
using System.Collections.Generic;


namespace Renlerio.MSAx.Core.Entities
{
    public abstract class AxMappableEntity
    {
        protected Dictionary<string, CaseInsensitiveDictionary<string>> _mappedProperties = new CaseInsensitiveDictionary<CaseInsensitiveDictionary<string>>();
        public abstract ConfigElement OriginalSource { get; }
        /// <summary>
        /// Without a usage type the general mappings (those with no use type) are read.
        /// </summary>
        public CaseInsensitiveDictionary<string> GetMappingsForTypeName(IDynamicServiceContext context, MSAxConfigurableType type, string seriesId, string usageType = "")
        {
            var entityType = AxProxiesManager.GetEntityType(context, type);
            string typeName = entityType?.Name;

            // When the configurable type resolves to no entity type, a fresh empty dictionary is
            // returned and nothing is stored.
            if (string.IsNullOrEmpty(typeName)) return new CaseInsensitiveDictionary<string>();

            _mappedProperties.TryGetValue(typeName + usageType, out var mappedProperties);

            if(mappedProperties == null)
            {
                // If the series has no registry, or the registry returns null, an empty dictionary
                // is used instead.
                mappedProperties = context.GetMappedPropRegistryForSeries(seriesId)?.GetMappedPropertiesFromConfigElement(OriginalSource, seriesId, typeName, usageType) ?? new CaseInsensitiveDictionary<string>();
                
                var key = seriesId + "-" + typeName + "-" + usageType;

                setMappingsForTypeName(key, mappedProperties);
            }

            return mappedProperties;
        }

        /// <summary>
        /// Replaces any mapping already stored under the key, so the most recent call wins.
        /// </summary>
        private void setMappingsForTypeName(string typeName, CaseInsensitiveDictionary<string> mappings)
        {
            if (_mappedProperties.ContainsKey(typeName))
            {
                _mappedProperties[typeName] = mappings;
            }
            else
            {
                _mappedProperties.Add(typeName, mappings);
            }
        }
    }
}
