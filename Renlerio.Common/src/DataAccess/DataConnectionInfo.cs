/*
 * Carries the credentials and command timeout that Data.createCommand copies onto a command when
 * GetDataRows or GetValue are given connection info.
 */
using System.Security.Permissions;
using Renlerio.Common;

namespace Renlerio.Common.DataAccess
{
    public sealed class DataConnectionInfo
    {
        public DataConnectionInfo(
            DatabaseCredentials databaseCredentials,
            int commandTimeout)
        {
            DatabaseCredentials = databaseCredentials;
            CommandTimeout = commandTimeout;
        }

        public DatabaseCredentials DatabaseCredentials { get; private set; }
        public int CommandTimeout { get; private set; }
    }
}
