/*
 * Chooses and stores the lock state for one configuration line item, as a unit that a
 * TransactionContext can commit and roll back. commit refuses when another user holds the host or
 * config lock. It then reads the line item's configuration document and asks
 * WebIntegratorProxyFactory for a preferred state. Finally it either applies that state or copies
 * the state of another configuration. Lock states are written through ConfigStateMgr.Instance and
 * then synced into the CompatEngine, and if syncing throws, the stored state is removed before the
 * exception is rethrown.
 */
using System;
using System.ComponentModel;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Sdk.ConfigModel;
using Renlerio.MPC.Common.Sdk.ConfigModel.IO;

namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Transactional configuration state lock that reverts to a previous state on failure and rolls back to the previous state
    /// when deferred without a call to Commit().
    /// </summary>
    public class PreferredConfigStateLock : ITransactionUnit
    {
        #region [ Constructors ]

        /// <summary>
        /// Only the references are checked here; configId is range-checked when commit runs.
        /// </summary>
        public PreferredConfigStateLock(WebConfiguratorContext context, CompatEngineGraph graph, CompatEngine compatEngine, int configId)
        {
            _webConfigContext = context ?? throw new ArgumentNullException("context");
            _graph = graph ?? throw new ArgumentNullException("graph");
            _compatEngine = compatEngine ?? throw new ArgumentNullException("compatEngine");
            _configId = configId;
        }

        #endregion // Constructors

        #region [ Methods ]

        /// <summary>
        /// Commit works only once: a second call throws because _userConfigState is already set,
        /// even when the first call returned NotSet.
        /// </summary>
        public void Commit()
        {
            if (_userConfigState != null)
            {
                throw new Exception("Configuration state transaction has already been initialized");
            }

            _userConfigState = commit(_webConfigContext, _graph, _compatEngine, _configId);
        }

        /// <summary>
        /// Removes whatever Commit stored and then releases every reference this object held.
        /// Without a prior Commit, _userConfigState is null and nothing is removed.
        /// </summary>
        public void Rollback()
        {
            rollback(_webConfigContext, _userConfigState);
            _userConfigState = null;
            _webConfigContext = null;
            _graph = null;
            _compatEngine = null;
        }

        /// <summary>
        /// Runs the same steps as Commit without creating a unit, so nothing is kept for a later
        /// rollback.
        /// </summary>
        public static UserConfigState SetPreferredConfigState(WebConfiguratorContext webConfigContext, CompatEngineGraph graph, CompatEngine compatEngine, int configId)
        {
            return commit(webConfigContext, graph, compatEngine, configId);
        }

        private static UserConfigState commit(WebConfiguratorContext webConfigContext, CompatEngineGraph graph, CompatEngine compatEngine, int configId)
        {
            if (configId < 0)
            {
                throw new ArgumentOutOfRangeException("configId", configId, "Invalid configuration ID.");
            }

            // If config state is locked and not current user, return NotSet as we cannot
            // save a new state.
            if (webConfigContext.HostConfigState.IsLocked && !webConfigContext.HostConfigState.IsCurrentUser)
            {
                return UserConfigState.NotSet;
            }

            // GetConfigState gives NotSet when nothing is stored or the stored state is older than
            // StateTimeout, so an expired lock held by another user no longer blocks.
            UserConfigState currentConfigState = ConfigStateMgr.Instance.GetConfigState(webConfigContext, configId);

            // If config state is locked and not current user, return NotSet
            // as we cannot save a new state.
            if (currentConfigState.IsLocked && !currentConfigState.IsCurrentUser)
            {
                return UserConfigState.NotSet;
            }

            string configDocument = graph.ConfigurationDocument.GetLineItemConfiguration(configId);

            if (configDocument == null)
            {
                throw new Exception("Unable to retrieve configuration for configuration ID.");
            }

            // The configuration is read with runtime option data ignored, and a null result is
            // treated as a failure.
            Configuration config = ConfigurationReaderFactory.Read(configDocument, false, ReadConfigurationFlags.IgnoreRuntimeOptionData);

            if (config == null)
            {
                throw new Exception("Unable to read configuration.");
            }

            var configSet = new ConfigurationSet(graph.XmlConfiguration, false);
            ConfigContext configContext = new ConfigContext(webConfigContext, config, configSet);

            PreferredConfigStateResult psr = WebIntegratorProxyFactory.RetrievePreferredConfigState(configContext);

            // Without a source config ID the preferred state is applied directly; with one, the
            // state of that other configuration is copied.
            if (!psr.CopyStateFromConfigId.HasValue)
            {
                return setPreferredState(webConfigContext, compatEngine, configId, psr.State);
            }

            return setPreferredStateFromConfig(webConfigContext, compatEngine, configId, psr.CopyStateFromConfigId.Value, psr.State);
        }

        private static UserConfigState setPreferredState(WebConfiguratorContext webConfigContext, CompatEngine compatEngine, int configId, PreferredConfigState preferredConfigState)
        {
            UserConfigState state;

            // Default and ConfigLock lock only this configuration. GlobalLock locks the host state
            // and resyncs both the host and the engine.
            switch (preferredConfigState)
            {
                case PreferredConfigState.Default:
                case PreferredConfigState.ConfigLock:
                    state = ConfigStateMgr.Instance.SetConfigState(webConfigContext, ConfigState.UserLocked, configId);
                    // If syncing fails, the state just written is removed, so the stored lock is
                    // not left behind when the sync throws.
                    try
                    {
                        compatEngine.SyncConfigState(refreshDataOnResync: false);
                    }
                    catch
                    {
                        rollback(webConfigContext, state);
                        throw;
                    }
                    break;

                case PreferredConfigState.GlobalLock:
                    state = ConfigStateMgr.Instance.SetHostConfigState(webConfigContext, ConfigState.UserLocked);
                    try
                    {
                        webConfigContext.SyncHostConfigState(refreshDataOnResync: false);
                        compatEngine.SyncConfigState(refreshDataOnResync: false);
                    }
                    catch
                    {
                        rollback(webConfigContext, state);
                        throw;
                    }
                    break;

                case PreferredConfigState.ConfigReadOnly:
                    // The engine sets read-only itself, and nothing is written here through
                    // ConfigStateMgr, so this branch has no rollback on failure.
                    state = compatEngine.SetReadOnlyConfigState();
                    break;

                default:
                    throw new InvalidEnumArgumentException("preferredConfigState", (int)preferredConfigState, typeof(PreferredConfigState));
            }

            return state;
        }

        private static UserConfigState setPreferredStateFromConfig(WebConfiguratorContext webConfigContext, CompatEngine compatEngine, int configId, int basedOnConfigId, PreferredConfigState preferredConfigState)
        {
            UserConfigState state;
            // The source state may be NotSet when nothing is stored for that configuration or its
            // state has expired.
            UserConfigState basedOnConfigState = ConfigStateMgr.Instance.GetConfigState(webConfigContext, basedOnConfigId);

            switch (preferredConfigState)
            {
                case PreferredConfigState.Default:
                case PreferredConfigState.ConfigLock:
                // GlobalLock is handled like ConfigLock here: the source config's state is copied
                // onto this config only, and the host state is left alone.
                case PreferredConfigState.GlobalLock:
                    state = ConfigStateMgr.Instance.SetConfigState(webConfigContext, basedOnConfigState.State, configId);
                    try
                    {
                        compatEngine.SyncConfigState(refreshDataOnResync: false);
                    }
                    catch
                    {
                        rollback(webConfigContext, state);
                        throw;
                    }
                    break;

                case PreferredConfigState.ConfigReadOnly:
                    state = compatEngine.SetReadOnlyConfigState(basedOnConfigState);
                    break;

                default:
                    throw new InvalidEnumArgumentException("preferredConfigState", (int)preferredConfigState, typeof(PreferredConfigState));
            }

            return state;
        }

        private static void rollback(WebConfiguratorContext webConfigContext, UserConfigState userConfigState)
        {
            // Nothing is removed for a null state, a null key or a state that was not persisted.
            if (userConfigState?.Key == null || !userConfigState.IsPersisted)
            {
                return;
            }

            // A state with a config ID removes either the host entry or that one config entry, and
            // a state without one removes all states for the context. Storage removals also match
            // the current session ID, so only rows written in this session are deleted.
            if (userConfigState.ConfigId.HasValue)
            {
                if (userConfigState.Key.IsHostKey)
                {
                    ConfigStateMgr.Instance.RemoveHostConfigState(webConfigContext);
                }
                else
                {
                    ConfigStateMgr.Instance.RemoveConfigState(webConfigContext, userConfigState.ConfigId.Value);
                }
            }
            else
            {
                ConfigStateMgr.Instance.RemoveAllConfigStates(webConfigContext);
            }
        }

        #endregion // Methods

        #region [ Fields ]

        private readonly int _configId;

        /// <summary>
        /// Stays null until Commit runs. It serves as the already-committed flag and holds the
        /// state that Rollback removes.
        /// </summary>
        private UserConfigState _userConfigState = null;

        private WebConfiguratorContext _webConfigContext;
        private CompatEngineGraph _graph;
        private CompatEngine _compatEngine;

        #endregion // Fields
    }
}
