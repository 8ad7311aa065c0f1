using System.Data;

namespace Renlerio.Core.Mpc.DataAccess
{
    /// <summary>
    /// Delegate
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="dr"></param>
    /// <returns></returns>
    public delegate T DataReaderCallback<out T>(IDataReader dr);

    /// <summary>
    /// Delegate
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="K"></typeparam>
    /// <param name="dr"></param>
    /// <param name="state"></param>
    /// <returns></returns>
    public delegate T DataReaderCallback<out T, in K>(IDataReader dr, K state);
}
