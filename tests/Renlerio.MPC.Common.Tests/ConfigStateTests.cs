/*
 * Exercises host-level and configuration-level locks kept by ConfigStateMgr over in-memory
 * storage. The tests build user contexts whose integrator XML names a CRM quote header. The header
 * id is part of what a lock is keyed on, so users on different quotes do not block each other. The
 * constructor sets the lock timeout through the site settings, installs a factory over
 * MemoryConfigStateStorage and resets the instance, and Dispose resets it again before the
 * settings scope ends.
 */
using System;
using Renlerio.MPC.Common.StateManagement;
using Xunit;

namespace Renlerio.MPC.Common.Tests
{
    /// <summary> Config state (M15): ConfigStateMgr on MemoryConfigStateStorage, reached as the session context reaches it. </summary>
    public class ConfigStateTests : IDisposable
    {
        private readonly IDisposable _settings;

        public ConfigStateTests()
        {
            // a lock lasts max(60, keepAliveInterval 300 + 30) seconds
            _settings = SiteSettingsFile.Use("<cpq concurrentConfigLockTimeout='60' />");
            ConfigStateMgr.SetInstance(() => new ConfigStateMgr(new MemoryConfigStateStorage()));
            ConfigStateMgr.ResetInstance();
        }

        public void Dispose()
        {
            // Undoes the constructor in reverse order: the manager instance is reset first, then
            // the settings scope is disposed.
            ConfigStateMgr.ResetInstance();
            _settings.Dispose();
        }

        static WebConfiguratorContext user(string userId, string headerId = "Q-7") => new WebConfiguratorContext
        {
            UserId = userId,
            IntegratorXmlContext = $"<mpccontext><hostsystem>CRM</hostsystem><headertype>MSCRM.QUOTE</headertype><headerid>{headerId}</headerid></mpccontext>",
        };

        [Fact]
        public void HostLockKeepsOutOtherUsersUntilReleased()
        {
            var alice = user("alice");
            var bob = user("bob");

            Assert.True(alice.TrySetHostConfigState(ConfigState.UserLocked));
            Assert.Equal(TimeSpan.FromSeconds(330), ConfigStateMgr.StateTimeout);

            Assert.False(bob.TrySetHostConfigState(ConfigState.UserLocked));
            // A refused call still shows who holds the lock: bob sees it as alice's and not as his
            // own.
            Assert.True(bob.HostConfigState.IsLocked);
            Assert.Equal("alice", bob.HostConfigState.UserId);
            Assert.False(bob.HostConfigState.IsCurrentUser);
            // another quote is not locked
            Assert.True(user("bob", "Q-8").TrySetHostConfigState(ConfigState.UserLocked));

            // Removing alice's host state is what lets bob then lock the same quote.
            ConfigStateMgr.Instance.RemoveHostConfigState(alice);
            Assert.True(bob.TrySetHostConfigState(ConfigState.UserLocked));
        }

        [Fact]
        public void ConfigLocksExpireAndAreRemovedTogether()
        {
            var alice = user("alice");
            var mgr = ConfigStateMgr.Instance;
            mgr.SetConfigState(alice, ConfigState.UserLocked, 3);
            mgr.SetConfigState(alice, ConfigState.UserLocked, 4);

            Assert.True(mgr.GetConfigState(user("bob"), 3).IsLocked);
            // With a zero timeout, alice's lock on config 3 counts as expired and NotSet comes
            // back; config 5 was never set at all.
            Assert.Same(UserConfigState.NotSet, mgr.GetConfigState(alice, 3, TimeSpan.Zero));
            Assert.Same(UserConfigState.NotSet, mgr.GetConfigState(alice, 5));
            // A negative config number is refused rather than read as not set.
            Assert.Throws<ArgumentOutOfRangeException>(() => mgr.GetConfigState(alice, -1));
            // without a host header the state is not stored
            Assert.Same(UserConfigState.NotSet, mgr.SetConfigState(new WebConfiguratorContext { UserId = "alice" }, ConfigState.UserLocked, 3));

            // One call clears both configs, 3 and 4, that alice locked.
            mgr.RemoveAllConfigStates(alice);
            Assert.Same(UserConfigState.NotSet, mgr.GetConfigState(alice, 3));
            Assert.Same(UserConfigState.NotSet, mgr.GetConfigState(alice, 4));
        }
    }
}
