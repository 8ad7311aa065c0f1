using Microsoft.Data.SqlClient;

namespace Renlerio.MPC.Common.DAL.Services
{
    internal static class DataReaderExt
    {
        /// <summary> The column's string, or null for NULL. </summary>
        internal static string StringOrNull(this SqlDataReader dr, int i) => dr.IsDBNull(i) ? null : dr.GetString(i);
    }
}
