/*
 * Database-backed source that keeps a connection string and can recover the Access database file
 * path from it.
 */
using Renlerio.Common.DataAccess;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    public sealed class MpcDatabaseSource : DataSourceBase
    {
        public MpcDatabaseSource(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString { get; protected set; }

        public string GetAccessDbFilePath()
        {
            // SourcePath is not overridden here, so this reads the base null and the path comes
            // from the connection string.
            var dataSource = SourcePath;

            if (dataSource == null)
            {
                // A missing or non-Access connection string gives null.
                if (ConnectionString == null || !DataUtil.IsAccessDbConnectionString(ConnectionString))
                    return null;

                dataSource = DataUtil.ExtractDataSource(ConnectionString, false);
            }

            return dataSource;
        }
    }
}
