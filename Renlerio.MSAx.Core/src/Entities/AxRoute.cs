/*
 * Represents a route operation built from a config operation. It copies the operation id plus the
 * ERP_Note and ERP_RouteOprDescription properties. The operation is also the OriginalSource used
 * for field mappings. OperationNum is not set by the constructor and stays 0.
 */
using Renlerio.MSAx.Core.Config;
using Renlerio.MSAx.Core.Sdk;



namespace Renlerio.MSAx.Core.Entities
{
    public class AxRoute : AxMappableEntity
    {

        #region Properties
        public string Notes { get; set; }
        public string RouteOprDescription { get; set; }
        public string OperationId { get; set; }
        public int OperationNum { get; set; }
        public ConfigOperation SourceOperation { get; set; }
        public override ConfigElement OriginalSource => SourceOperation;
        #endregion

        #region Constructors
        public AxRoute(ConfigOperation operation, IDynamicServiceContext context)
        {
            Notes = operation["ERP_Note"];
            RouteOprDescription = operation["ERP_RouteOprDescription"];
            OperationId = operation.OperationId;
            SourceOperation = operation;
        }
        #endregion

        #region Methods

        #endregion
    }
}
