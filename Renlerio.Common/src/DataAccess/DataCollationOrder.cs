/*
 * Reads the database collation through the CP_GetCollation stored procedure and keeps it in an
 * immutable object. LoadCurrentCollation takes only the first row, and when the procedure returns
 * no row or any step throws (the throw being logged) it hands back the shared Unspecified
 * instance, so callers always receive a non-null object.
 */
using System;

namespace Renlerio.Common.DataAccess
{
    /// <summary>
    /// Immutable snapshot of the database collation returned by CP_GetCollation.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{CurrentCollation}, {CurrentCollationCode}")]
    public sealed class DataCollationOrder
    {
        private readonly string _currentCollation;
        private readonly string _currentCollationCode;
        private readonly bool _isCaseSensitive;
        private readonly string _caseSensitivityInverse;

        // Will represent a guaranteed non-null, but invalid object.
        private static readonly DataCollationOrder _unspecified = new DataCollationOrder("(unspecified)", string.Empty, true, null);

        /// <summary>
        /// Private, so instances come only from LoadCurrentCollation and the static Unspecified
        /// field.
        /// </summary>
        private DataCollationOrder(string currentCollation, string currentCollationCode, bool isCaseSensitive, string caseSensitivityInverse)
        {
            _currentCollation = currentCollation;
            _currentCollationCode = currentCollationCode;
            _isCaseSensitive = isCaseSensitive;
            _caseSensitivityInverse = caseSensitivityInverse;
        }

        /// <summary>
        /// Unspecified reports IsCaseSensitive as true and an empty code, so those values alone do
        /// not reveal a failed load; comparing by reference with this instance does.
        /// </summary>
        public static DataCollationOrder Unspecified => _unspecified;

        // Get current db collation and case-sensitivity.
        public static DataCollationOrder LoadCurrentCollation()
        {
            // Stays null when no row comes back or any step throws; the final null-coalescing
            // return turns both cases into Unspecified.
            DataCollationOrder dco = null;

            try
            {
                using (DataCommand dm = new DataCommand("CP_GetCollation", System.Data.CommandType.StoredProcedure))
                {
                    // No credentials are set on the command, so the connection comes from the
                    // CallContext string or DataContext.Current, and disposing the reader closes
                    // that connection.
                    using (Microsoft.Data.SqlClient.SqlDataReader dr = Data.GetDataReader(dm))
                    {
                        // Only the first row is read; any further rows are ignored.
                        if (dr.Read())
                        {
                            string currentCollation = dr.GetString(0);
                            string currentCollationCode = dr.GetString(1);
                            // Column 3 alone is checked for NULL; NULLs in columns 0 to 2 throw
                            // and end in Unspecified.
                            string caseSensitivityInverse = dr.IsDBNull(3) ? null : dr.GetString(3);
                            // GetBoolean needs a bit column; any other type throws and the load
                            // ends in Unspecified.
                            bool isCaseSensitive = dr.GetBoolean(2);

                            dco = new DataCollationOrder(
                                currentCollation,
                                currentCollationCode,
                                isCaseSensitive,
                                caseSensitivityInverse);
                        }
                    }
                }
            }
#pragma warning disable CA1031 // original code gobbled
            catch (Exception ex)
#pragma warning restore CA1031
            {
                // Every exception is caught here, SQL and cast errors alike, so nothing reaches
                // the caller.
                Utility.Log.WriteException(ex, "Unable to retrieve current database collation.");
            }

            return dco ?? Unspecified;
        }

        public string CurrentCollation => _currentCollation;
        public string CurrentCollationCode => _currentCollationCode;
        public bool IsCaseSensitive => _isCaseSensitive;
        public string CaseSensitivityInverse => _caseSensitivityInverse;

        /// <summary>
        /// False both when column 3 was NULL and for the Unspecified instance.
        /// </summary>
        public bool HasCaseSensitivityInverse => _caseSensitivityInverse != null;
    }
}
