namespace Renlerio.Core.Mpc.DataAccess
{
    /// <summary>
    /// Types of connection strings that can be persisted
    /// </summary>
    public enum SavedConnectionType
    {
        /// <summary>
        /// Unknown connection type.
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// Access
        /// </summary>
        Access = 0,

        /// <summary>
        /// SQL Server (native OleDB driver)
        /// </summary>
        SqlServer_OleDb = 1,

        /// <summary>
        /// SQL Server (native client)
        /// </summary>
        SqlServer_Native = 2,

        /// <summary>
        /// ODBC
        /// </summary>
        Odbc = 3,

        /// <summary>
        /// Web.Config in given folder is to be parsed, looking for a key accessed via GetConfigValue as "RenlerioConnect"
        /// </summary>
        Special_WebConfigDb = 4,

        /// <summary>
        /// This is the MSCRM database on the CRM web server - resolved as per the "*_WebConfigDb" above.
        /// </summary>
        Special_MSCrmDb = 5,

        /// <summary>
        /// This is for performing web service invocation to execute the call on the CRM target - resolved via the C:\Program Files\Microsoft CRM\Server\RemoteExecution_Config.xml file.
        /// </summary>
        Special_MSCrmWebSvc = 6,

        /// <summary>
        /// Assembly is to be dynamically loaded and called to establish an MS CRM connection.
        /// </summary>
        Special_Assembly = 7,

        /// <summary>
        /// Renlerio Salesforce Web Service connection
        /// </summary>
        Special_RenlerioSalesforceSvc = 8,
        PublishDatabase = Special_WebConfigDb,
        MSCRM = Special_MSCrmDb,
        DotNetAssembly = Special_Assembly,
        None = Unknown,
        WebConfig = Special_WebConfigDb,
        CrmDb = Special_MSCrmDb,
        Assembly = Special_Assembly,
        OleDb = SqlServer_OleDb,
        CustomFetchQuery = Special_MSCrmWebSvc
    }
}
