/*
 * Response of type "null" carrying only the shared base fields.
 */
namespace Renlerio.MPC.Common
{
    public class NullConfiguratorResponse : ConfiguratorResponseBase
    {
        public NullConfiguratorResponse()
            : base("null")
        {
        }
    }
}
