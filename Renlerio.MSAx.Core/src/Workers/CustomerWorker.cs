/*
 * Reads customers, and a parent document's customer account, from AX through the dynamic service
 * context given at construction. Each read goes through AxProxiesManager. Any failure, including
 * not-found, is logged and rethrown as an MSAxIntegratorException with a generic message and the
 * cause as inner exception. getCustomerId picks the account field by AX version and parent type,
 * and can skip the fetch when handed an already-loaded entity.
 */
namespace Renlerio.MSAx.Core.Workers
{
    using Renlerio.MPC.Utilities.DynamicServiceProxy;
    using Sdk;
    using Renlerio.Common.Utility;
    using System;
    using MPC.Common.Integration.MSAx;

    public sealed class CustomerWorker
    {
        #region Constants

        /// <summary>
        /// Entity property names holding the customer account: one for AX 2012, and separate order
        /// and quote names for later versions.
        /// </summary>
        public const string Ax2012CustomerFieldName = "CustAccount";

        public const string Ax7OrderCustomerFieldName = "OrderingCustomerAccountNumber";

        public const string Ax7QuoteCustomerFieldName = "InvoiceCustomerAccountNumber";

        #endregion Constants

        #region Private Fields

        /// <summary>
        /// Supplies the AX version and is passed to every AxProxiesManager call.
        /// </summary>
        private IDynamicServiceContext _dynamicServiceContext;

        #endregion Private Fields

        #region Public Constructors

        public CustomerWorker(IDynamicServiceContext dynamicServiceContext) 
        {
            _dynamicServiceContext = dynamicServiceContext;
        }

        #endregion Public Constructors

        #region Public Methods


        public MSAxEntity GetDefaultCustomer()
        {
            MSAxEntity entity = null;
            try
            {
                // Asks AxProxiesManager for the default Customer instance rather than looking one
                // up by id.
                entity = AxProxiesManager.GetDefaultEntityInstance(_dynamicServiceContext, MSAxConfigurableType.Customer);
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Failed to retrieve Empty Customer");
                throw new MSAxIntegratorException("Error reading customer.  Check the server's Renlerio log file for details.", ex);
            }
            return entity;
        }

        public MSAxEntity GetCustomer(string customerId)
        {
            MSAxEntity entity = null;
            try
            {
                entity = AxProxiesManager.GetEntity(_dynamicServiceContext, MSAxConfigurableType.Customer, customerId);
                // This not-found exception is thrown inside the try, so it is caught below and the
                // caller receives the generic message with this one as inner exception.
                if (entity == null) { throw new MSAxIntegratorException(string.Format("Could not find Customer No. {0}.", customerId)); }
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, string.Format("Failed to retrieve Customer No. {0}.", customerId));
                throw new MSAxIntegratorException("Error reading customer.  Check the server's Renlerio log file for details.", ex);
            }
            return entity;
        }

        /// <summary>
        /// Gets the CustomerId for the given salesOrder (Requires live AX entity object)
        /// </summary>
        /// <param name="parentType">Type of the parent entity</param>
        /// <param name="parentId">Id of the parent entity</param>
        /// <param name="cachedEntity">AX Sales Order MSAxEntity object, read from AX when null</param>
        public string getCustomerId(MSAxConfigurableType parentType, string parentId, MSAxEntity cachedEntity)
        {
            // AX 2012 always uses CustAccount. Later versions read the ordering account for orders
            // (Order, or SalesOrder as AX 7 names the header) and the invoice account for every
            // other parent type.
            var customerFieldName = _dynamicServiceContext.AxIdentifier.AxVersion == MSAxVersion.Ax2012 
                ? Ax2012CustomerFieldName 
                : parentType == MSAxConfigurableType.Order || parentType == MSAxConfigurableType.SalesOrder
                    ? Ax7OrderCustomerFieldName
                    : Ax7QuoteCustomerFieldName;
            try
            {
                // A caller-supplied entity avoids a round trip; it must be of parentType and hold
                // the field chosen above, or the check below fails.
                if (cachedEntity == null) { cachedEntity = AxProxiesManager.GetEntity(_dynamicServiceContext, parentType, parentId); }
                // An entity without the field is treated like a missing entity and ends in the
                // same wrapped exception.
                if (cachedEntity == null || !cachedEntity.Properties.Contains(customerFieldName)) { throw new MSAxIntegratorException(string.Format("Could not retrieve customer account from entity of type {0} with id {1}.", parentType, parentId)); }
            }
            catch (Exception ex)
            {
                Log.WriteException(ex);
                throw new MSAxIntegratorException("Error reading customer id from sales order.  Check the server's Renlerio log file for details.", ex);
            }

            // A field that is present but null yields an empty string, not null.
            if (cachedEntity.Properties[customerFieldName] != null)
            {
                return cachedEntity.Properties[customerFieldName].ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        #endregion Public Methods
    }
}
