using System;
using Renlerio.Common.AbstractDataTypes.DynamicInterfacing;

namespace Renlerio.MPC.Common.Integration.Features
{
    /// <summary>
    /// An implementation of an integrator feature (e.g. configuration storage) that a
    /// <see cref="WebIntegratorFeatureManager"/> registers: it is handed the feature catalog, the
    /// logger and the web integrator through its <see cref="FeatureNeeds"/> channels, and is
    /// disposed with the manager.
    /// </summary>
    public interface IFeatureImplementation : IInboundChannel<FeatureNeeds>, IDisposable
    {
    }

    /// <summary>
    /// One operation of a feature implementation, used once: its inputs are imported through its
    /// channels, it is executed, its context is exported, and it is disposed.
    /// </summary>
    public interface IFeatureOperation : IChannelInterface, IDisposable
    {
    }
}

namespace Renlerio.MPC.Common.Integration.Features.Storage
{
    /// <summary> Loads one configuration (the result of Execute) from a storage feature. </summary>
    public interface ILoadOperation<out TRead> : IFeatureOperationWithResult<TRead>
    {
    }

    /// <summary> Saves one configuration entry through a storage feature. </summary>
    public interface ISaveOperation : IFeatureOperationWithoutResult
    {
    }
}
