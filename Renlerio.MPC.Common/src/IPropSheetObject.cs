/*
 * Declares an object identified by a string id and a sheet row.
 */
namespace Renlerio.MPC.Common
{
	using System.Linq.Expressions;
	public interface IPropSheetObject
	{
		string Id { get; }
		int Row { get; }
	}
}
