/*
 * Root of the web integrator interfaces; it is disposable and exposes an extension.
 */
using System;

namespace Renlerio.MPC.Common.Integration
{
    public interface IWebIntegratorBase : IDisposable
    {
        WebIntegratorExtensionBase Extension { get; }
    }
}
