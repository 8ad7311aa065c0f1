/*
 * Declares one lookup that returns a PlatformKey for a given PlatformOfRecord.
 */
namespace Renlerio.MPC.Common.Integration.D365Commerce
{
    public interface ID365CommerceConfigurableContext
    {
        PlatformKey GetKey(PlatformOfRecord d365Commerce);
    }
}
