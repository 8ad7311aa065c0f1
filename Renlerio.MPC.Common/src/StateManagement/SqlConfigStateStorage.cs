using System;
using System.Data;
using System.Web;
using Microsoft.Data.SqlClient;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Provides Storage for ConfigurationStates.  Uses DB Table [CT_ConfigState] as a storage medium.
    /// </summary>
    public sealed class SqlConfigStateStorage : IConfigStateStorage
    {
        #region [ Sql ]

        private const string SelectConfigStateSql = "SELECT ConfigID, [State], UserID, UserName, SessionID, HostSystem, CreatedOn, ModifiedOn " +
                                                    "FROM CT_ConfigState " +
                                                    "WHERE HostEntityID = @HostEntityID AND HostEntityType = @HostEntityType " +
                                                    "AND (@ConfigID IS NULL OR ConfigID = @ConfigID)";

        /// <summary>
        /// Upserts on host entity and config ID. The UPDATE keeps CreatedOn and HostSystem and
        /// refreshes ModifiedOn, which restarts the lock timeout.
        /// </summary>
        private const string SetConfigStateSql = "IF EXISTS (SELECT TOP 1 ConfigID FROM CT_ConfigState WHERE HostEntityID = @HostEntityID AND HostEntityType = @HostEntityType AND ConfigID = @ConfigID) " +
                                                "    UPDATE CT_ConfigState " +
                                                "    SET [State] = @State, UserID = @UserID, UserName = @UserName, [SessionID] = @SessionID, ModifiedOn = GETUTCDATE() " +
                                                "    WHERE HostEntityID = @HostEntityID AND HostEntityType = @HostEntityType AND ConfigID = @ConfigID " +
                                                "ELSE " +
                                                "    INSERT INTO CT_ConfigState " +
                                                "    (HostEntityID, HostEntityType, HostSystem, ConfigID, [State], UserID, UserName, SessionID, CreatedOn, ModifiedOn) " +
                                                "    VALUES(@HostEntityID, @HostEntityType, @HostSystem, @ConfigID, @State, @UserID, @UserName, @SessionID, GETUTCDATE(), GETUTCDATE())";

        /// <summary>
        /// Rows are deleted only when they belong to the calling session, so one session cannot
        /// release another user's lock.
        /// </summary>
        private const string RemoveConfigStateSql = "DELETE FROM CT_ConfigState " +
                                                    "WHERE HostEntityID = @HostEntityID AND HostEntityType = @HostEntityType " +
                                                    "AND (@ConfigID IS NULL OR ConfigID = @ConfigID) " +
                                                    "AND SessionID = @SessionID";

        /// <summary>
        /// The age is rounded down to whole days, so a maxAge under one day becomes 0 and deletes
        /// every row modified before now.
        /// </summary>
        private const string ClearConfigStatesSql = "DELETE FROM CT_ConfigState WHERE ModifiedOn < DATEADD(Day, -@AgeDays, GETUTCDATE())";

        #endregion // Sql

        private readonly Func<SqlConnection> _connectionOverride;

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlConfigStateStorage"/> class.
        /// </summary>
        public SqlConfigStateStorage()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlConfigStateStorage"/> class.
        /// </summary>
        /// <param name="connectionOverride">Optional delegate to allow specifying the database connection.</param>
        public SqlConfigStateStorage(Func<SqlConnection> connectionOverride)
        {
            _connectionOverride = connectionOverride;
        }

        /// <summary>
        /// Every statement receives the same parameters. Each SQL text uses only the ones it refers
        /// to.
        /// </summary>
        private DataCommand createCommand(WebConfiguratorContext context, UserConfigStateKey key, string sql)
        {
            DataCommand command = new DataCommand(sql, CommandType.Text, _connectionOverride?.Invoke());

            if (key.ConfigId.HasValue)
            {
                command.AddParameter("@ConfigID", DataType.Int).Value = key.ConfigId.Value;
            }
            else
            {
                command.AddParameter("@ConfigID", DataType.Int).Value = DBNull.Value;
            }

            command.AddParameter("@HostSystem", DataType.String, 50).Value = context.HostSystem ?? string.Empty;
            command.AddParameter("@HostEntityType", DataType.String, 50).Value = key.HostEntityType ?? string.Empty;
            command.AddParameter("@HostEntityID", DataType.String, 100).Value = key.HostEntityId ?? string.Empty;
            command.AddParameter("@UserID", DataType.String, 128).Value = context.UserId ?? string.Empty;
            command.AddParameter("@UserName", DataType.String, 255).Value = string.Empty; // Not used.
            // The session ID is limited to 24 characters, the length of ASP.NET session IDs.
            // Outside a request an empty string is stored.
            command.AddParameter("@SessionID", DataType.String, 24).Value = HttpContext.Current != null ? HttpContext.Current.Session.SessionID : string.Empty;

            return command;
        }

        /// <summary>
        /// Retrieves the configuration state for the desired configuration key.
        /// </summary>
        /// <param name="context">The context of the associated <see cref="WebConfigurator" />.</param>
        /// <param name="key">The key used to retrieve the config state.</param>
        /// <returns>
        /// The <see cref="UserConfigState"/> object.
        /// </returns>
        public UserConfigState Select(WebConfiguratorContext context, UserConfigStateKey key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            using (DataCommand command = createCommand(context, key, SelectConfigStateSql))
            {
                using (SqlDataReader reader = Data.GetDataReader(command))
                {
                    while (reader.Read())
                    {
                        int configId = reader.GetInt32(0);
                        ConfigState state = (ConfigState)reader.GetInt32(1);
                        string userID = reader.GetString(2);
                        string userName = reader.GetString(3);
                        string sessionId = reader.GetString(4);
                        string hostSystem = reader.GetString(5);
                        DateTime createdDate = reader.GetDateTime(6);
                        DateTime modifiedDate = reader.GetDateTime(7);

                        // Only the first row is read. When no config ID is given, several rows may
                        // match, and which one is returned depends on the database's row order.
                        return new UserConfigState(configId, state, context.UserId, userID, userName, sessionId, hostSystem, key.HostEntityType, key.HostEntityId, createdDate, modifiedDate, true);
                    }
                }

                return UserConfigState.NotSet;
            }
        }

        /// <summary>
        /// Stored the configuration state for the specified configuration session in storage.
        /// </summary>
        /// <param name="context">The context of the associated <see cref="WebConfigurator" />.</param>
        /// <param name="userConfigState">The user config state object that should be saved.</param>
        public void Set(WebConfiguratorContext context, UserConfigState userConfigState)
        {
            if (userConfigState == null)
            {
                throw new ArgumentNullException("userConfigState");
            }

            using (DataCommand command = createCommand(context, userConfigState.Key, SetConfigStateSql))
            {
                command.AddParameter("@State", DataType.Int).Value = (int) userConfigState.State;
                Data.Execute(command);
            }
        }

        /// <summary>
        /// Removes the configuration states specified by the key filter.
        /// </summary>
        /// <param name="context">The context of the associated <see cref="WebConfigurator" />.</param>
        /// <param name="key">Filter key used to remove the config state object(s).</param>
        public void Remove(WebConfiguratorContext context, UserConfigStateKey key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            using (DataCommand command = createCommand(context, key, RemoveConfigStateSql))
            {
                Data.Execute(command);
            }
        }

        /// <summary>
        /// Prunes collection of all config states that are greater than the specified age.
        /// </summary>
        /// <param name="maxAge">The max age of configs to prune.  To clear all states, use <see cref="TimeSpan.Zero" />.</param>
        public void Clear(TimeSpan maxAge)
        {
            using (DataCommand command = new DataCommand(ClearConfigStatesSql, CommandType.Text, _connectionOverride?.Invoke()))
            {
                // TotalDays is truncated, so 1.9 days becomes 1.
                command.AddParameter("@AgeDays", DataType.Int).Value = (int) maxAge.TotalDays;
                Data.Execute(command);
            }
        }
    }
}
