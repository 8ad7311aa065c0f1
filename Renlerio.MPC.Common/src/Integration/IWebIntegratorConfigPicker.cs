/*
 * Contract for picking a configuration from an integration: list configurable entities, query
 * their rows, and fetch configuration XML by key, with KeyColumnName naming the key column.
 */
using System.Collections.Generic;

namespace Renlerio.MPC.Common.Integration
{
    public interface IWebIntegratorConfigPicker
    {
        Query.SimpleQueryResponse RetrieveConfigurableEntityRows(Query.SimpleQuery query);
        IEnumerable<string> GetConfigurableEntities();
        string GetDefaultConfigPickerXml();
        string GetConfigurationXml(string key);
        string KeyColumnName { get; }

        /// <summary>
        /// ref lets the implementer replace the imported XML string in place.
        /// </summary>
        void OnImportConfiguration( ref string configurationXml );
    }
}
