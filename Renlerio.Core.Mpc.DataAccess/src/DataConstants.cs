namespace Renlerio.Core.Mpc.DataAccess
{
    /// <summary>
    /// Data access constants
    /// </summary>
    public static class DataConstants
    {
        /// <summary>
        /// The minimum version of the Renlerio database required to run any portion of the smart client
        /// </summary>
        public const string RequiredDbVersion = @"08.00.0053";

        /// <summary>
        /// The minimum version of the Renlerio config database required to run any portion of the smart client
        /// </summary>
        public const string RequiredConfigDbVersion = @"06.00.0000";

        /// <summary>
        /// Name of the standard Renlerio database (as commonly used in a master db connection string via PeopleSoft)
        /// </summary>
        public const string DefaultDatabaseName = @"Renlerio";

        /// <summary>
        /// Name of the standard Renlerio database (as commonly used in a master db connection string via PeopleSoft)
        /// </summary>
        public const string ConfigDatabaseName = @"Renlerio_CONFIG";

        #region Attributes
        /// <summary>
        /// SQL security attribute.
        /// </summary>
        public const string SSPI = @"SSPI";

        /// <summary>
        /// Impersonate user attribute.
        /// </summary>
        public const string IMPERSONATE = @"IMPERSONATE";

        /// <summary>
        /// Revert user attribute.
        /// </summary>
        public const string REVERT = @"REVERT";

        /// <summary>
        /// Default number of seconds to wait for a SQL operation to complete before timing out.
        /// 15 is typical and we're simply codifying it so it can be easily changed in one place.
        /// </summary>
        public const int DefaultConnectionTimeout = 15;
        #endregion Attributes

        #region Metadata
        /// <summary>
        /// Minimum SQL version
        /// </summary>
        public const int MinSqlServerVersion = 10;
        #endregion Metadata
    }
}
