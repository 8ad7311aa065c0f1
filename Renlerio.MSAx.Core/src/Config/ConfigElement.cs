/*
 * Wraps a case-insensitive map from property name to string value. The indexer returns null for an
 * absent name, so callers can supply defaults with ??.
 */
using Renlerio.Core.Utility.Collections;


namespace Renlerio.MSAx.Core.Config
{
    public class ConfigElement
    {
        #region Variables
        protected CaseInsensitiveDictionary<string> _properties;
        #endregion

        #region Properties
        public CaseInsensitiveDictionary<string> Properties => _properties;
        public string this[string propertyName] => Properties.TryGetValue(propertyName, out var result) ? result : null;
        #endregion
    }
}
