/*
 * Two operation contracts share the same channel interfaces: inbound feature needs, operation
 * needs and flow, and outbound flow. One operation's Execute returns nothing and the other's
 * returns a TResult. The enums below are the type arguments of those channels, and #nullable
 * enable turns on nullable reference checks for this file.
 */
using Renlerio.Common.AbstractDataTypes.DynamicInterfacing;

#nullable enable

namespace Renlerio.MPC.Common.Integration.Features
{
    public interface IFeatureOperationWithoutResult : IFeatureOperation, IInboundChannel<FeatureNeeds>, IInboundChannel<OperationNeeds>, IInboundChannel<OperationFlow>, IOutboundChannel<OperationFlow>
    {
        void Execute();
    }
    
    /// <summary>
    /// Because TResult is declared out, an operation returning a derived type can stand where one
    /// returning its base is expected.
    /// </summary>
    public interface IFeatureOperationWithResult<out TResult> : IFeatureOperation, IInboundChannel<FeatureNeeds>, IInboundChannel<OperationNeeds>, IInboundChannel<OperationFlow>, IOutboundChannel<OperationFlow>
    {
        TResult Execute();
    }

    public enum FeatureNeeds
    {
        Platform,
        Logger,
        WebIntegrator,
        FeatureCatalog
    }

    public enum OperationNeeds
    {
        Connection
    }

    public enum OperationFlow
    {
        Context,
        Extension
    }
}
