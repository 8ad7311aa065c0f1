/*
 * Base class holding a property dictionary that derived constructors fill once through
 * SetProperties; the indexer reads single entries from it.
 */
using Renlerio.Core.Utility.Collections;

namespace Renlerio.MPC.Common.Integration.ConfigObjects
{
    public class ConfigElement
    {
        private CaseInsensitiveDictionary<ConfigProperty> _properties;

        public CaseInsensitiveDictionary<ConfigProperty> Properties => _properties;

        protected void SetProperties(CaseInsensitiveDictionary<ConfigProperty> properties) => _properties = properties;

        /// <summary>
        /// Returns null for an unknown name. Properties must already be set, and derived
        /// constructors skip setting it when their element is null.
        /// </summary>
        public ConfigProperty this[string propertyName] => Properties.TryGetValue(propertyName, out var result) ? result : null;
    }
}
