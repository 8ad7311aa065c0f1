/*
 * Holds one compile-time string constant, StaticMoniker, for the D365 Commerce integration.
 */
namespace Renlerio.MPC.Common.Integration.D365Commerce
{
    public static class D365CommerceConstants
    {
        public const string StaticMoniker = "D365Com";
    }
}
