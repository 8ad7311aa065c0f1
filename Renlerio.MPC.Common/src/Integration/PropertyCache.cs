using System;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.Common.Integration;

/// <summary>
/// Per-session bag of values; keys compare case-insensitively, so "Foo" and "foo" are the same
/// entry.
/// </summary>
public sealed class PropertyCache : Dictionary<string, object>
{
    private PropertyCache()
        : base(StringComparer.InvariantCultureIgnoreCase)
    {
    }

    private const string PROPERTY_CACHE = "EXP_PropCache";

    /// <summary>
    /// Replaces any existing cache with an empty one; returns false and logs if no ASP.NET session
    /// is available.
    /// </summary>
    public static bool Init()
    {
        try
        {
            var session = getSession();
            session.Remove(PROPERTY_CACHE);
            session[PROPERTY_CACHE] = new PropertyCache();
            return true;
        }
        catch (Exception ex)
        {
            Log.WriteException(ex, "An error occurred during the initialization of the PropertyCache; please ensure that ASP.NET Session state is available in the current context.");
            return false;
        }
    }

    public static bool IsInitialized()
    {
        var session = getSession();
        // A missing HttpContext or session yields false here rather than throwing.
        return session?[PROPERTY_CACHE] is PropertyCache;
    }

    /// <summary>
    /// Returns the current session PropertyCache, if any.
    /// </summary>
    public static PropertyCache Current
    {
        get
        {
            var session = getSession();
            return (session[PROPERTY_CACHE] as PropertyCache);
        }
    }

    /// <summary>
    /// Does nothing when no cache is stored; still throws when there is no session.
    /// </summary>
    public static void ClearCurrent()
    {
        var session = getSession();
        var current = (session[PROPERTY_CACHE] as PropertyCache);
        if (current != null)
            session.Remove(PROPERTY_CACHE);
    }

    private static HttpSessionState getSession()
    {
        var httpContext = HttpContext.Current;
        return httpContext?.Session;
    }

    /// <summary>
    /// Retrieves the value of the cached item matching the given key if it is present.  Will NOT return a default
    /// value if the key is not found in the cache; will throw an Exception if the key is missing or the type doesn't match.
    /// </summary>
    public static T GetCacheValue<T>(string key)
    {
        var cache = Current;
        if (cache == null)
            throw new InvalidOperationException("Unable to retrieve PropertyCache from session; PropertyCache not initialized (Key: " + key + ").");
        // Reads Current again, so a cache cleared between the check and this line would surface as
        // a null dereference.
        return Current.GetValue<T>(key);
    }

    /// <summary>
    /// This is same as GetCacheValue() except it returns the default value if requested item is not present in the cache.
    /// </summary>
    public static T GetCacheValueOrDefault<T>(string key, T defaultValue)
    {
        var cache = Current;
        if (cache == null)
            throw new InvalidOperationException("Unable to retrieve PropertyCache from session; PropertyCache not initialized (Key: " + key + ").");
        T value;
        // A missing key yields defaultValue; a stored null also yields defaultValue for reference or
        // nullable types.
        if (!Current.TryGetValue(key, out value))
            return defaultValue;
        return value ?? defaultValue;
    }

    /// <summary>
    /// Retrieves the value of the cached item matching the given key if it is present, returning a true / false result
    /// to denote whether the value could be found.
    /// </summary>
    public static bool TryGetCacheValue<T>(string key, out T value)
    {
        var cache = Current;
        if (cache == null)
            throw new InvalidOperationException("Unable to retrieve PropertyCache from session; PropertyCache not initialized (Key: " + key + ").");
        // Returns false for a missing key; throws if the stored value cannot be cast to T.
        return Current.TryGetValue(key, out value);
    }

    /// <summary>
    /// Retrieves the value of the cached item matching the given key if it is present.  Will NOT return a default
    /// value if the key is not found in the cache; will throw an Exception if the key is missing or the type doesn't match.
    /// </summary>
    public T GetValue<T>(string key)
    {
        object value;
        TryGetValue(key, out value);
        // A key present with a null value is treated the same as a missing key.
        if (value == null)
            throw new Exception("PropertyCache does not contain '" + key + "'.");
        try
        {
            return (T)value;
        }
        catch (InvalidCastException ex)
        {
            throw new Exception("PropertyCache value for '" + key + "' is not of type '" + typeof(T).FullName + ".", ex);
        }
    }

    /// <summary>
    /// Retrieves the value of the cached item matching the given key if it is present and indicates whether the
    /// value could be found.
    /// </summary>
    public bool TryGetValue<T>(string key, out T value)
    {
        // Calls the base Dictionary overload with an object out parameter, not this generic
        // method.
        var found = this.TryGetValue(key, out var tempValue);
        if (found)
        {
            try
            {
                value = (T)tempValue;
            }
            catch (InvalidCastException ex)
            {
                throw new Exception("PropertyCache value for '" + key + "' is not of type '" + typeof(T).FullName + ".", ex);
            }
        }
        else
            value = default(T);
        return found;
    }
}
