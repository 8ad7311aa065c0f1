/*
 * Lists the online authentication kinds: None, Federation and Office365.
 */
using System.Xml.Serialization;

namespace Renlerio.MPC.Common.Integration.MSCrm
{
	public enum MSCrmOnlineAuthType
	{
		None,

		Federation,
		Office365
	}
}
