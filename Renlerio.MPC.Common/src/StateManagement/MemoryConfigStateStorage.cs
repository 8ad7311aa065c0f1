using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Sdk.ConfigModel.IO;
using Renlerio.Common.DataAccess;
using System.Data;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility;
using System.Web;
using Microsoft.Data.SqlClient;

namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Provides Storage for ConfigurationStates.  Uses memory as a storage media.
    /// </summary>
    public sealed class MemoryConfigStateStorage : IConfigStateStorage
    {
        /// <summary>
        /// This dictionary has no locking, so concurrent requests must not share an instance
        /// without outside synchronisation.
        /// </summary>
        private readonly Dictionary<UserConfigStateKey, UserConfigState> _configStates;

        /// <summary>
        /// Initializes a new instance of the <see cref="MemoryConfigStateStorage"/> class.
        /// </summary>
        public MemoryConfigStateStorage()
        {
            _configStates = new Dictionary<UserConfigStateKey, UserConfigState>();
        }

        /// <summary>
        /// Retrieves the configuration state for the desired configuration key.
        /// </summary>
        /// <param name="context">The context of the associated <see cref="WebConfigurator" />.</param>
        /// <param name="key">The key used to retrieve the config state.</param>
        /// <returns>
        /// The <see cref="UserConfigState"/> object, or <see cref="UserConfigState.NotSet"/> if the config state
        /// has not been set.
        /// </returns>
        public UserConfigState Select(WebConfiguratorContext context, UserConfigStateKey key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            if (_configStates.ContainsKey(key))
            {
                // The stored state is returned as seen by the caller's context, for example to
                // tell whether the caller is its owner.
                return _configStates[key].Impersonate(context);
            }

            return UserConfigState.NotSet;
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

            _configStates[userConfigState.Key] = userConfigState;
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

            // Only states created by the current session are removed. Outside a request the
            // session ID is empty, which matches only states stored with an empty session.
            string sessionId = HttpContext.Current != null ? HttpContext.Current.Session.SessionID : string.Empty;

            // The key is compared with ==, as in the Where clause below. The values are copied
            // with ToList so that entries can be removed while the loop runs.
            foreach (UserConfigState userConfigState in _configStates.Values.ToList().Where(x => key == x.Key && string.Equals(sessionId, x.SessionId)))
            {
                _configStates.Remove(userConfigState.Key);
            }
        }

        /// <summary>
        /// Prunes collection of all config states that are greater than the specified age.
        /// </summary>
        /// <param name="maxAge">The max age of configs to prune.  To clear all states, use <see cref="TimeSpan.Zero" />.</param>
        public void Clear(TimeSpan maxAge)
        {
            // A maxAge of zero removes every state with any measurable age.
            foreach (UserConfigState userConfigState in _configStates.Values.ToList().Where(x => DateTime.UtcNow - x.ModifiedDate > maxAge))
            {
                _configStates.Remove(userConfigState.Key);
            }
        }
    }
}
