/*
 * Turns an entity or codeunit kind into a new, concrete Nav proxy object. CreatePageProxy picks
 * one proxy class per MSNavEntityType and hands it the context and the optional credential
 * override. MSNavProxiesManager.getProxy calls it only when its cache has no entry for that type,
 * identifier and credential key, so each instance made here is then reused.
 * CreatePreDefCodeunitProxy does the same for predefined codeunits and also passes on the web
 * service and function names. Neither method caches anything, and every successful call returns a
 * fresh object.
 */
using System;
using System.Security;
using Renlerio.MPC.Common.Integration.MSNav;
using Renlerio.MSNav.Core.Sdk.CodeunitModel;
using Renlerio.MSNav.Core.Sdk.ProxyClasses;
using Renlerio.MSNav.Core.Sdk.ProxyInterfaces;

namespace Renlerio.MSNav.Core.Sdk
{
    /// <summary>
    /// Factory class to create proxies that can perform actions against the underlying MSNav entities.
    /// </summary>
    internal static class NavProxyFactory
    {
        /// <summary>
        /// Creates a proxy that can be used to perform operations on the underlying MSNav page.
        /// </summary>
        /// <param name="navContext">The MSNav context.</param>
        /// <param name="credentialOverride">The network credential that can be used to override the default MSNav web service credentials.</param>
        /// <param name="objectType">The MSNav object type whose proxy is to be generated.</param>
        /// <returns>A <see cref="IMSNavEntityProxy"/> that can be used to perform MSNav operations.</returns>
        /// <exception cref="ArgumentOutOfRangeException">If the given objectType does not match any known MSNav type.</exception>
        /// <exception cref="InvalidOperationException">If the given objectType is unknown.</exception>
        public static IMSNavEntityProxy CreatePageProxy(NavContext navContext, System.Net.NetworkCredential credentialOverride, MSNavEntityType objectType)
        {
            // Each case returns or throws at once, so nothing falls through; a new MSNavEntityType
            // value needs its own case here, or calls for it end in the default branch's
            // exception.
            switch (objectType)
            {
                case MSNavEntityType.Item:
                    return new MSNavItemProxy(navContext, credentialOverride);

                case MSNavEntityType.Customer:
                    return new MSNavCustomerProxy(navContext, credentialOverride);

                case MSNavEntityType.SalesOrder:
                    return new MSNavSalesOrderProxy(navContext, credentialOverride);

                case MSNavEntityType.SalesQuote:
                    return new MSNavSalesQuoteProxy(navContext, credentialOverride);

                // Each production order status has its own proxy class, and the manager's cache
                // key includes the entity type, so a cached proxy for one status is never handed
                // out for another.
                case MSNavEntityType.SimulatedProductionOrder:
                    return new MSNavSimulatedProductionOrderProxy(navContext, credentialOverride);

                case MSNavEntityType.PlannedProductionOrder:
                    return new MSNavPlannedProductionOrderProxy(navContext, credentialOverride);

                case MSNavEntityType.FirmPlannedProductionOrder:
                    return new MSNavFirmPlannedProductionOrderProxy(navContext, credentialOverride);

                case MSNavEntityType.ReleasedProductionOrder:
                    return new MSNavReleasedProductionOrderProxy(navContext, credentialOverride);

                case MSNavEntityType.FinishedProductionOrder:
                    return new MSNavFinishedProductionOrderProxy(navContext, credentialOverride);

                case MSNavEntityType.ProductionOrderComponent:
                    return new MSNavProductionOrderComponentProxy(navContext, credentialOverride);

                case MSNavEntityType.ProductionOrderRoutingLine:
                    return new MSNavProductionOrderRoutingLineProxy(navContext, credentialOverride);

                case MSNavEntityType.ProductionOrderComponentComment:
                    return new MSNavProductionOrderComponentCommentProxy(navContext, credentialOverride);

                case MSNavEntityType.ProductionOrderRoutingComment:
                    return new MSNavProductionOrderRoutingCommentProxy(navContext, credentialOverride);

                case MSNavEntityType.ItemUnitOfMeasure:
                    return new MSNavItemUnitOfMeasureProxy(navContext, credentialOverride);

                case MSNavEntityType.UnitOfMeasure:
                    return new MSNavUnitOfMeasureProxy(navContext, credentialOverride);

                case MSNavEntityType.ItemTrackingCode:
                    return new MSNavItemTrackingCodeProxy(navContext, credentialOverride);

                case MSNavEntityType.InventoryPostingGroup:
                    return new MSNavInventoryPostingGroupProxy(navContext, credentialOverride);

                case MSNavEntityType.GenProdPostingGroup:
                    return new MSNavGenProdPostingGroupProxy(navContext, credentialOverride);

                case MSNavEntityType.VatProdPostingGroup:
                    return new MSNavVatProdPostingGroupProxy(navContext, credentialOverride);

                case MSNavEntityType.WorkCenter:
                    return new MSNavWorkCenterProxy(navContext, credentialOverride);

                case MSNavEntityType.SalesComment:
                    return new MSNavSalesCommentProxy(navContext, credentialOverride);

                // Unknown gets its own InvalidOperationException, apart from the default case, so
                // an unset type (the MSNavEntity constructor's default) can be told apart from a
                // value this switch does not list.
                case MSNavEntityType.Unknown:
                    throw new InvalidOperationException("Cannot create proxies for unknown entity types.");

                // Any other value, including a number cast to MSNavEntityType outside its declared
                // members, ends here as ArgumentOutOfRangeException naming the parameter.
                default:
                    throw new ArgumentOutOfRangeException("objectType");
            }
        }

        /// <summary>
        /// The AfterSave proxy keeps webServiceName and functionName, then uses them to name the
        /// generated client type and the function its generated wrapper method forwards to.
        /// </summary>
        public static IMSNavCodeunitProxy CreatePreDefCodeunitProxy(NavContext navContext, System.Net.NetworkCredential credentialOverride, PreDefinedCodeunitType codeunitType, string webServiceName, string functionName)
        {
            // Only the codeunit type chooses the class; the names are not checked here, so a null
            // or wrong name shows up only once the proxy is used.
            switch (codeunitType)
            {
                case PreDefinedCodeunitType.Unknown:
                    throw new InvalidOperationException("Cannot create proxies for unknown codeunit types.");

                // For example, webServiceName "X" and functionName "F" give client type name
                // "X_PortClient" and a generated _AfterSaveFunction_ that returns F(documentType,
                // documentNo).
                case PreDefinedCodeunitType.AfterSave:
                    return new MSNavAfterSaveCodeunitProxy(navContext, credentialOverride, webServiceName, functionName);

                // Every value other than Unknown and AfterSave ends here.
                default:
                    throw new ArgumentOutOfRangeException("codeunitType");
            }
        }
    }
}
