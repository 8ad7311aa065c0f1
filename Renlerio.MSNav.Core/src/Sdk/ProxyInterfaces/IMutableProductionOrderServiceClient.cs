/*
 * Adds update and create to the production order client; both pass the order by ref, so the
 * caller's variable may be reassigned.
 */
using System.ServiceModel;
using Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;

namespace Renlerio.MSNav.Core.Sdk.ProxyInterfaces
{
    public interface IMutableProductionOrderServiceClient : IProductionOrderServiceClient
    {
        DynamicProxyObject UpdateProductionOrder(ref DynamicProxyObject prodOrderObject);

        DynamicProxyObject CreateProductionOrder(ref DynamicProxyObject prodOrderObject);
    }
}
