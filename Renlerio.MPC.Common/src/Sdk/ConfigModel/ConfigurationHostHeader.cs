/*
 * Name and value pair stored by name in a configuration. IsAggregated is kept as given to the
 * constructor.
 */
namespace Renlerio.MPC.Common.Sdk.ConfigModel
{
    public class ConfigurationHostHeader : IConfigurationHostHeader, IHostHeader
    {
        public ConfigurationHostHeader(string name, string value, bool isAggregated)
        {
            Name = name;
            Value = value;
            IsAggregated = isAggregated;
        }

        public string Name { get; set; }

        public string Value { get; set; }

        public bool IsAggregated { get; set; }
    }
}
