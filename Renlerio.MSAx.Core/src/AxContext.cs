/*
 * Bundles what an AX operation needs: the identifier, message channels and service context taken
 * from an IDynamicServiceContext, plus an optional header entity and optional line-item entities.
 * The public constructors chain down to the private one, so AxIdentifier is read from the service
 * context first.
 */
namespace Renlerio.MSAx.Core
{
    using Renlerio.MPC.Common.Integration;
    using Renlerio.MPC.Common.Integration.MSAx;
    using Renlerio.MSAx.Core.Sdk;
    using System.Collections.Generic;

    public class AxContext
    {
        #region Construct

        public WebIntegratorMessageChannels MessageChannels { get; }
        public AxIdentifier AxIdentifier { get; }
        public MSAxEntity AxEntity { get; }
        public ICollection<MSAxEntity> LineItemAxEntities { get; set; }
        public IDynamicServiceContext DynamicServiceContext { get; set; }

        private AxContext(AxIdentifier axIdentifier)
        {
            AxIdentifier = axIdentifier;
        }

        /// <summary>
        /// Reading dynamicServiceContext.AxIdentifier in the chained call means a null context
        /// throws NullReferenceException before any property is set.
        /// </summary>
        public AxContext(IDynamicServiceContext dynamicServiceContext, MSAxEntity axEntity = null) : this(dynamicServiceContext.AxIdentifier)
        {
            MessageChannels = dynamicServiceContext.GetExtensionMessageChannel();
            DynamicServiceContext = dynamicServiceContext;
            AxEntity = axEntity;
        }

        public AxContext(IDynamicServiceContext dynamicServiceContext, MSAxEntity axEntity, ICollection<MSAxEntity> lineItemEntities) : this(dynamicServiceContext, axEntity)
        {
            LineItemAxEntities = lineItemEntities;
        }

        #endregion Construct
    }
}
