/*
 * Holds database credentials together with a command timeout; both are fixed by the constructor
 * and have no public setters.
 */
namespace Renlerio.Core.Mpc.DataAccess
{
    public sealed class DataConnectionInfo
    {
        public DataConnectionInfo(DatabaseCredentials databaseCredentials, int commandTimeout)
        {
            DatabaseCredentials = databaseCredentials;
            CommandTimeout = commandTimeout;
        }

        public DatabaseCredentials DatabaseCredentials { get; private set; }
        public int CommandTimeout { get; private set; }
    }
}
