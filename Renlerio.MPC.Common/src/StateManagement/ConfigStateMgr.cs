using System;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Common.Configuration;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.Common.StateManagement
{
     /// <summary>
    /// Provides access to manage the state of host configs.
    /// </summary>
    public sealed class ConfigStateMgr : IConfigStateMgr
    {
        // Primary instance of IConfigStateMgr used by only ConfigStateMgr.Instance.
        private static IConfigStateMgr _instance = null;

        // Lock syncing of instance access, mod, and dispose.
        private static readonly object _instanceLock = new object();

        // Used to lazy-initialize Instance.
        // ConfigStateMgr.SetInstance will not change the function unless called again.
        private static Func<IConfigStateMgr> _instanceInitializer = null;

        // Provide the storage medium for ConfigStates.
        private readonly IConfigStateStorage _storage;

        /// <summary>
        /// Retrieves the host configuration state.
        /// </summary>
        /// <param name="context">The context of the associated <see cref="WebConfigurator" />.</param>
        /// <param name="stateTimeout">The span of time to keep the state locked.  Default to <see cref="StateTimeout" />.</param>
        /// <returns>
        /// Always returns an instance of UserConfigState.  Use ConfigStateExists to determine if the state has previously been set.
        /// </returns>
        public UserConfigState GetHostConfigState(WebConfiguratorContext context, TimeSpan? stateTimeout = null)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (stateTimeout == null)
            {
                stateTimeout = StateTimeout;
            }

            UserConfigState state = _storage.Select(context, UserConfigStateKey.HostKey(context));

            // A state older than the timeout counts as unlocked. With a StateTimeout of zero,
            // every stored state is treated as expired and NotSet is returned.
            if (state != null && DateTime.UtcNow - state.ModifiedDate < stateTimeout)
            {
                return state;
            }

            return UserConfigState.NotSet;
        }

        /// <summary>
        /// Retrieves the configuration state for the current transaction.
        /// </summary>
        /// <param name="context">The context of the associated <see cref="WebConfigurator" />.</param>
        /// <param name="configId">The unique config Id as associated with the configuration data and state.</param>
        /// <param name="stateTimeout">The span of time to keep the state locked.  Default to <see cref="StateTimeout" />.</param>
        /// <returns>
        /// Always returns an instance of UserConfigState, returns <see cref="UserConfigState.NotSet"/> if the config state
        /// has not been set or has expired.
        /// 
        /// Use UserConfigState.IsPersisted to determine if the state is persisted.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">context</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">configId;Invalid configuration ID.</exception>
        public UserConfigState GetConfigState(WebConfiguratorContext context, int configId, TimeSpan? stateTimeout = null)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (configId < 0)
            {
                throw new ArgumentOutOfRangeException("configId", configId, "Invalid configuration ID.");
            }

            if (stateTimeout == null)
            {
                stateTimeout = StateTimeout;
            }

            UserConfigState state = _storage.Select(context, UserConfigStateKey.ConfigKey(context, configId));

            // The same expiry rule applies as for the host state: only states modified within
            // stateTimeout are returned.
            if (state != null && DateTime.UtcNow - state.ModifiedDate < stateTimeout)
            {
                return state;
            }

            return UserConfigState.NotSet;
        }

        /// <summary>
        /// Sets the host configuration state.
        /// </summary>
        /// <param name="context">The context of the associated <see cref="WebConfigurator" />.</param>
        /// <param name="state">The configuration state.</param>
        /// <returns>The updated <see cref="UserConfigState" /> object.</returns>
        /// <exception cref="ArgumentNullException">context</exception>
        public UserConfigState SetHostConfigState(WebConfiguratorContext context, ConfigState state)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // A config ID of -1 marks the state as host-wide rather than tied to one
            // configuration.
            UserConfigState userConfigState = new UserConfigState(context, state, -1);

            // An invalid key returns NotSet without storing anything, so callers must check the
            // result rather than assume the lock was written.
            if (!userConfigState.Key.IsValid)
            {
                return UserConfigState.NotSet;
            }

            _storage.Set(context, userConfigState);

            return userConfigState;
        }

        /// <summary>
        /// Sets the configuration state.
        /// </summary>
        /// <param name="context">The context of the associated <see cref="WebConfigurator" />.</param>
        /// <param name="state">The configuration state.</param>
        /// <param name="configId">The unique id of the configuration.</param>
        /// <returns>The updated <see cref="UserConfigState" /> object.</returns>
        /// <exception cref="ArgumentNullException">context</exception>
        /// <exception cref="ArgumentOutOfRangeException">configId;Invalid configuration ID.</exception>
        public UserConfigState SetConfigState(WebConfiguratorContext context, ConfigState state, int configId)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (configId < 0)
            {
                throw new ArgumentOutOfRangeException("configId", configId, "Invalid configuration ID.");
            }

            UserConfigState userConfigState = new UserConfigState(context, state, configId);

            if (!userConfigState.Key.IsValid)
            {
                return UserConfigState.NotSet;
            }

            _storage.Set(context, userConfigState);

            return userConfigState;
        }

        /// <summary>
        /// Removes all config states from storage.
        /// </summary>
        /// <param name="context">The context of the associated <see cref="WebConfigurator" />.</param>
        /// <exception cref="System.ArgumentNullException">context</exception>
        public void RemoveAllConfigStates(WebConfiguratorContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // The "all" key has no config ID, which storage treats as matching every configuration
            // of the host entity.
            _storage.Remove(context, UserConfigStateKey.AllKey(context));
        }

        /// <summary>
        /// Removes the host configuration state.
        /// </summary>
        /// <param name="context">The context of the associated <see cref="WebConfigurator" />.</param>
        /// <exception cref="System.ArgumentNullException">context</exception>
        public void RemoveHostConfigState(WebConfiguratorContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            _storage.Remove(context, UserConfigStateKey.HostKey(context));
        }

        /// <summary>
        /// Removes the configuration state.
        /// </summary>
        /// <param name="context">The context of the associated <see cref="WebConfigurator" />.</param>
        /// <param name="configId">The unique id of the configuration.</param>
        /// <exception cref="ArgumentNullException">context</exception>
        /// <exception cref="ArgumentOutOfRangeException">configId;Invalid configuration ID.</exception>
        public void RemoveConfigState(WebConfiguratorContext context, int configId)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (configId < 0)
            {
                throw new ArgumentOutOfRangeException("configId", configId, "Invalid configuration ID.");
            }

            _storage.Remove(context, UserConfigStateKey.ConfigKey(context, configId));
        }

        #region [ Static Methods ]

        /// <summary>
        /// Sets the initializer used to create the instance.
        /// </summary>
        /// <param name="instanceInitializer">The instance initializer.</param>
        public static void SetInstance(Func<IConfigStateMgr> instanceInitializer)
        {
            lock (_instanceLock)
            {
                _instanceInitializer = instanceInitializer;
            }
        }

        /// <summary>
        /// Sets the instance.
        /// </summary>
        /// <param name="configStateMgr">The config state mgr.</param>
        public static void SetInstance(IConfigStateMgr configStateMgr)
        {
            lock (_instanceLock)
            {
                _instance = configStateMgr;
            }
        }

        /// <summary>
        /// Resets the instance from the current initializer.
        /// </summary>
        public static void ResetInstance()
        {
            // The current instance is disposed and cleared. The next read of Instance rebuilds it
            // from the initializer.
            lock (_instanceLock)
            {
                if (_instance != null)
                {
                    try
                    {
                        var disposableInstance = _instance as IDisposable;

                        if (disposableInstance != null)
                        {
                            disposableInstance.Dispose();
                        }
                    }
                    finally
                    {
                        // The instance is cleared even if Dispose throws, so a faulty instance is
                        // never reused.
                        _instance = null;
                    }
                }
            }
        }

        #endregion // Static Methods

        #region [ Properties ]

        /// <summary>
        /// Specifies the config state manager used by the application.
        /// </summary>
        /// <value>The instance config state manager.</value>
        /// <exception cref="Exception">Config state manager is not set.</exception>
        public static IConfigStateMgr Instance
        {
            get
            {
                // Double-checked locking creates the instance once, lazily, from the registered
                // initializer.
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                        {
                            if (_instanceInitializer == null)
                            {
                                throw new Exception("Config State manager not specified for ConfigStateMgr.");
                            }

                            _instance = _instanceInitializer();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// The default required state timeout across all users.
        /// </summary>
        /// <remarks>
        /// This setting controls various ways state is managed on both client and server.
        /// </remarks>
        public static TimeSpan StateTimeout
        {
            get
            {
                SiteSettings settings = ExpSettings.Site;
                int timeout = settings.CPQ.ConcurrentConfigLockTimeout;

                // Zero turns locking timeouts off. Otherwise the timeout is never shorter than the
                // keep-alive interval plus 30 seconds, so client pings renew the lock before it
                // lapses. For example, a timeout of 60 with a keep-alive of 120 gives 150 seconds.
                return timeout == 0 ? TimeSpan.Zero : TimeSpan.FromSeconds(Math.Max(timeout, settings.KeepAliveInterval + 30));
            }
        }

        #endregion // Properties

        #region [ Constructors ]

        public ConfigStateMgr(IConfigStateStorage storage)
        {
            _storage = storage;

            // Purge records that are older than a day.
            _storage.Clear(TimeSpan.FromDays(1));
        }

        #endregion // Constructors
    }
}
