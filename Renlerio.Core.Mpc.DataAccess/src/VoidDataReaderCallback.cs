using System.Data;

namespace Renlerio.Core.Mpc.DataAccess
{
    /// <summary>
    /// Delegate
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="dr"></param>
    public delegate void VoidDataReaderCallback<in T>(IDataReader dr, T state);

    /// <summary>
    /// Delegate
    /// </summary>
    /// <param name="dr"></param>
    public delegate void VoidDataReaderCallback(IDataReader dr);
}
