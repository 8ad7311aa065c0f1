/*
 * Consistency models; only HostDependent carries an EnumDisplay label, "Host-dependent".
 */
using Renlerio.Core.Utility;
namespace Renlerio.Common.Configuration
{
	public enum ConsistencyModel
	{
		[EnumDisplay("Host-dependent", 0)]
		HostDependent, 
		
		HostIndependent, 

		Eventual,

		Strong
	}
}
