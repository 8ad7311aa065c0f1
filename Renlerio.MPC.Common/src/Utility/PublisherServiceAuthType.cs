/*
 * Publisher service authentication modes: Anonymous, which is value 0 and the default, or Basic.
 */
namespace Renlerio.MPC.Common.Utility
{
    public enum PublisherServiceAuthType
    {
        Anonymous,

        Basic,
    }
}
