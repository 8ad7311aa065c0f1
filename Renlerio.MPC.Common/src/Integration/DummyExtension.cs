/*
 * Empty extension used wherever an integrator has none of its own to supply.
 */
namespace Renlerio.MPC.Common.Integration
{
    public sealed class DummyExtension : WebIntegratorExtensionBase { }
}
