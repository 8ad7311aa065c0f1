namespace Renlerio.Common.Web
{
    using System;
    using System.Web;
    using System.Web.SessionState;

    /// <summary>
    /// Provides access to the ASP.NET Session for storing and retrieving data. 
    /// </summary>
    public static class SessionExt
    {
        /// <summary>
        /// Try to a get an object from the ASP.NET session by its key.
        /// </summary>
        /// <typeparam name="T">the type of object to retrieve</typeparam>
        /// <param name="key">the key for the given session object</param>
        /// <param name="result">raf reference to the object found; default(T) if the cast failed or object not found</param>
        /// <returns><b>true</b> when found; otherwise <b>false</b></returns>
        public static bool TryGet<T>(string key, out T result)
        {
            try
            {
                HttpSessionState session = getSession();
                // A missing key yields null, which is treated as not found and returns false.
                // A missing session, or a value that cannot be cast to T, also returns false.
                object value = session[key];
                if (value == null)
                {
                    result = default(T);
                    return false;
                }

                result = (T)value;
                return true;
            }
            catch (Exception)
            {
                result = default(T);
                return false;
            }
        }

        /// <summary>
        /// Sets a given object to the ASP.NET Session state.
        /// </summary>
        /// <param name="key">the key for the session object (which will replace any existing key)</param>
        /// <param name="value">the value to associate with the key in the ASP.NET session</param>
        /// <typeparam name="T">the type of object to set</typeparam>
        public static void Set<T>(string key, T value)
        {
            HttpSessionState session = getSession();
            // Removing the key first forces a fresh entry, so the value replaces any existing one
            // under this key.
            session.Remove(key);
            session[key] = value;
        }

        /// <summary>
        /// Removes a given session object using the provided key.
        /// </summary>
        /// <param name="key">the key if the object to remove from the session</param>
        public static void Remove(string key)
        {
            HttpSessionState session = getSession();
            session.Remove(key);
        }

        private static HttpSessionState getSession()
        {
            // The session is null when no request is active or when session state is disabled for
            // the handler, so every member of this class throws in those cases.
            if (HttpContext.Current == null || HttpContext.Current.Session == null)
            {
                throw new ArgumentException("ASP.NET Session State must be enabled to support the Renlerio Configurator.");
            }

            return HttpContext.Current.Session;
        }
    }
}
