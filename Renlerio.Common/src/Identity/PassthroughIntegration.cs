/*
 * Integration kinds with explicit values 1 and 2, so zero names no member.
 */
namespace Renlerio.Common.Identity
{
    public enum PassthroughIntegration
	{
        CRM = 1,
        Ax2012 = 2
    }
}
