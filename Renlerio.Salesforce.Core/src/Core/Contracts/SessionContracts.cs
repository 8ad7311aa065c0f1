using System;

namespace Renlerio.Salesforce.Core.Contracts
{
	/// <summary>The user session the current request belongs to.</summary>
	public interface IUserSessionState
	{
		/// <summary>The session id, or null outside a session.</summary>
		String GetSessionId();
	}

	/// <summary>Values kept for the current user session.</summary>
	public interface ISessionVariables
	{
		Object this[String name] { get; set; }
	}

	/// <summary>Read access to the session's property cache.</summary>
	public interface IPropertyCacheAccessor
	{
		Boolean IsInitialized();

		Boolean TryGetValue<T>(String key, out T value);
	}
}
