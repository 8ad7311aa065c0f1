/*
 * Filters on property source type and data type; both start as the enum value -1 rather than zero.
 */
using Renlerio.MPC.Common;

namespace Renlerio.TableDesigner.Support.Model
{
    public class ConfigPropertyFilter
    {
        public ConfigPropertySourceType SourceType { get; set; } = unchecked((ConfigPropertySourceType) (-1));

        public ConfigPropertyDataType DataType { get; set; } = unchecked((ConfigPropertyDataType) (-1));
    }
}
