using System.Data;

namespace Renlerio.Common.DataAccess
{
	/// <summary> A callback from a data results reader. </summary>
	public delegate T DataReaderCallback<T>(IDataReader dr);

	/// <summary> A callback from a data results reader with a state. </summary>
	public delegate T DataReaderCallback<T, K>(IDataReader dr, K state);

	/// <summary> A callback from a data results reader. </summary>
    public delegate void VoidDataReaderCallback(IDataReader dr);

	/// <summary> A callback from a data results reader with a state. </summary>
	public delegate void VoidDataReaderCallback<T>(IDataReader dr, T state);
}
