/*
 * Holds 42 as the minimum API version named for the Salesforce composite API.
 */
namespace Renlerio.MPC.Common.Integration.Salesforce
{
    public static class SalesforceConstants
    {
        public const int CompositeApiMinimumApiVersion = 42;
    }
}
