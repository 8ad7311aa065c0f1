/*
 * Declares a hasher that takes values one at a time through HashNext and exposes an int Final.
 */
namespace Renlerio.Common.AbstractDataTypes
{
	public interface IHashCalculator<out TKind>
	{
		TKind HashNext<T>(T nextHashTarget);
		int Final { get; }
	}

}
