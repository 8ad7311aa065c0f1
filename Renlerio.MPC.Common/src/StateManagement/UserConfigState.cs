/*
 * Immutable snapshot of a configuration's ownership and lock state, keyed by host entity id, host
 * entity type and config id. It tracks the viewing user separately from the owner, and
 * IsCurrentUser compares the two. The static and instance factories derive new snapshots, such as
 * read-only locks or the same state seen by another user, instead of changing an existing one.
 */
using System;
using System.Web;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.StateManagement
{
	public class UserConfigState
	{
		/// <summary>
		/// A placeholder with no key, no state flags and no user, marked as persisted.
		/// </summary>
		public static readonly UserConfigState NotSet = new UserConfigState(null, ConfigState.None, string.Empty, true);

		private readonly string _currentUserId;

		private UserConfigState(UserConfigStateKey key, ConfigState state, string currentUserId, bool isPersisted)
		{
			Key = key;
			State = state;
			_currentUserId = currentUserId;
			IsPersisted = isPersisted;
		}

		public UserConfigState(int? configId, ConfigState state, string currentUserId, string userId, string userName, string sessionId,
			string hostSystem, string hostEntityType, string hostEntityId, DateTime createdDate, DateTime modifiedDate, bool isPersisted)
			: this
				(UserConfigStateKey.Create(hostEntityId, hostEntityType, configId),
				 state, currentUserId, isPersisted)
		{
			UserId = userId;
			UserName = userName;
			SessionId = sessionId;
			HostSystem = hostSystem;
			CreatedDate = createdDate;
			ModifiedDate = modifiedDate;
		}

		/// <summary>
		/// Creates a fresh state owned and viewed by the context user, so IsCurrentUser is true;
		/// both timestamps share one UtcNow, and the session id is empty outside a request.
		/// </summary>
		public UserConfigState(WebConfiguratorContext context, ConfigState state, int? configId)
		: this
				(UserConfigStateKey.Create(context.HostHeaderId, context.HostHeaderType, configId),
				 state, context.UserId, true)
		{
			UserId = context.UserId;
			UserName = string.Empty;
			SessionId = HttpContext.Current != null ? HttpContext.Current.Session.SessionID : string.Empty;
			HostSystem = context.HostSystem;
			var now = DateTime.UtcNow;
			CreatedDate = now;
			ModifiedDate = now;
		}

		public static UserConfigState ReadOnlyLock(int? configId = default(int?))
		{
			return new UserConfigState
				(UserConfigStateKey.Create(null, null, configId),
				 ConfigState.UserLocked, string.Empty, false);
		}

		/// <summary>
		/// Keeps the original owner, session, host and dates, but sets the viewer to the context
		/// user, replaces the state with UserLocked alone and marks the result not persisted.
		/// </summary>
		public static UserConfigState ReadOnlyLockBasedOn(WebConfiguratorContext context, UserConfigState userConfigState)
		{
			return new UserConfigState
				(userConfigState.ConfigId,
				 ConfigState.UserLocked, context.UserId, userConfigState.UserId,
				 userConfigState.UserName, userConfigState.SessionId,
				 userConfigState.HostSystem, userConfigState.HostEntityType, userConfigState.HostEntityId,
				 userConfigState.CreatedDate, userConfigState.ModifiedDate, false
				 );
		}

		public UserConfigState Impersonate(WebConfiguratorContext context)
		{
			return new UserConfigState(ConfigId, State, context.UserId, UserId, UserName, SessionId, HostSystem,
				HostEntityType, HostEntityId, CreatedDate, ModifiedDate, IsPersisted);
		}

		public bool IsLocked => State.HasFlag(ConfigState.UserLocked);
		/// <summary>
		/// The comparison ignores case under invariant rules, so "ABC" and "abc" match.
		/// </summary>
		public bool IsCurrentUser => string.Equals(_currentUserId, UserId, StringComparison.InvariantCultureIgnoreCase);
		public bool IsPersisted { get; }

		public UserConfigStateKey Key { get; }
		public int? ConfigId => Key.ConfigId;
		public ConfigState State { get; }
		public string UserId { get; }
		public string UserName { get; }
		public string SessionId { get; }
		public string HostSystem { get; }
		public string HostEntityType => Key.HostEntityType;
		public string HostEntityId => Key.HostEntityId;
		public DateTime CreatedDate { get; }
		public DateTime ModifiedDate { get; }
	}
}
