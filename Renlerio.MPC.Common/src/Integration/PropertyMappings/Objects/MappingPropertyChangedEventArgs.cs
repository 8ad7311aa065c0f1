/*
 * Property change arguments that also carry the mapping model whose property changed, and the
 * model can be replaced after construction.
 */
using System.ComponentModel;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.Objects
{
    public class MappingPropertyChangedEventArgs:PropertyChangedEventArgs
    {
        public MappingPropertyChangedEventArgs(string propertyName,MappingsModelBase mappingsModel)
            : base(propertyName)
        {
            MappingsModel = mappingsModel;
        }

        public MappingsModelBase MappingsModel { get; set; }
    }
}
