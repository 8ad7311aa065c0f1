using System;
using Renlerio.Common;
using Renlerio.Common.Utility;

namespace Renlerio.Common.DataAccess
{
	/// <summary> User ID/Password/MinPoolSize/MaxPoolSize quad for login to SQL Server </summary>
    public class ServerCredentials : IDataCredentials, IComparable, ICloneable
	{
        public string Server;

		/// <summary> The empty instance of <see cref="ServerCredentials"/></summary>
        public static ServerCredentials Empty { get { return _empty; } }


		/// <summary>
		/// Initializes a new instance of <see cref="ServerCredentials"/>
		/// </summary>
        public ServerCredentials()
            : this(null, "SSPI", null)
		{
		}


		/// <summary>
		/// Initializes a new instance of <see cref="ServerCredentials"/>
		/// </summary>
		/// <param name="userName">User name</param>
		/// <param name="password">Scrambled password</param>
        /// <param name="minPoolSize">Minimum number of connections in pool (-1 -&gt; automatic determination)</param>
        /// <param name="maxPoolSize">Maximum number of connections in pool (-1 -&gt; automatic determination)</param>
        public ServerCredentials(string server, string userName, string password, int minPoolSize = -1, int maxPoolSize = -1)
		{
            Server = server;
			UserName = userName;
			Password = password;
            _minPoolSize = minPoolSize;
            _maxPoolSize = maxPoolSize;
		}

        public string UserName;
        public string Password;

        public int MinPoolSize { get { return _minPoolSize; } }
        private int _minPoolSize;
        public int MaxPoolSize { get { return _maxPoolSize; } }
        private int _maxPoolSize;

        public bool IsValid
        {
            // Valid means a server and a user name are present. The password is not checked, so an
            // integrated-security user name alone is enough.
            get { return !String.IsNullOrEmpty(Server) && !String.IsNullOrEmpty(UserName); }
        }

        public bool IntegratedSecurity
        {
            get { return ImpersonateUser || RevertUser; }
        }

        public bool ImpersonateUser
        {
            // The special user names "SSPI", "IMPERSONATE" and "REVERT" stand for integrated
            // security instead of a SQL login.
            get { return "SSPI".AreEqual(UserName) || "IMPERSONATE".AreEqual(UserName); }
        }

        public bool RevertUser
        {
            get { return "REVERT".AreEqual(UserName); }
        }

        public string GetConnectionString()
        {
            return GetConnectionStringBuilder(ConnectionPoolOption.Default).GetConnectionString();
        }

        public string GetConnectionString(ConnectionPoolOption poolOption)
        {
            return GetConnectionStringBuilder(poolOption).GetConnectionString();
        }

        public ExpConnectionStringBuilder GetConnectionStringBuilder(ConnectionPoolOption poolOption)
        {
            var connStrBuilder = new ExpConnectionStringBuilder();
            // For invalid credentials the builder is returned with none of these values set.
            if (IsValid)
            {
                connStrBuilder.IntegratedSecurity = IntegratedSecurity;
                connStrBuilder.Server = Server;
                connStrBuilder.UserName = UserName;
                connStrBuilder.Password = Password;
                connStrBuilder.ConnectionPoolOption = poolOption;
                connStrBuilder.MinPoolSize = MinPoolSize;
                connStrBuilder.MaxPoolSize = MaxPoolSize;
            }
            return connStrBuilder;
        }

		#region IComparable Members

		public int CompareTo(object obj)
		{
			// The cast throws for any other type; a null Server or UserName sorts before any name.
			// Order is by server first, then by user name.
			ServerCredentials target = (ServerCredentials) obj;
			if (string.Equals(Server, target.Server))
            {
                return string.Equals(UserName, target.UserName) ? 0 : string.Compare(UserName, target.UserName);
			}
			return string.Compare(Server, target.Server);
		}

		#endregion IComparable Members

		#region ILoggable Members

		public string GetLogText()
		{
			// A non-empty password is masked; an empty or null one is written as it is.
			return String.Format("{{DatabaseCredentials: Server={0}; UserName={1}; Password={2}; IntegratedSecurity={3}}}",
				Server, UserName, String.IsNullOrEmpty(Password) ? Password : "********", IntegratedSecurity);
		}

		#endregion ILoggable Members

        #region ICloneable Members

        object ICloneable.Clone() { return Clone(); }

        public ServerCredentials Clone()
        {
            // MemberwiseClone is shallow, but every field is a string or an int, so the clone
            // shares no mutable state.
            var clone = MemberwiseClone() as ServerCredentials;
            return clone;
        }

        #endregion ICloneable Members

		/// <summary>
		/// Built by the parameterless constructor, so Empty has user name "SSPI" and no server, and
		/// IsValid is false.
		/// </summary>
		static readonly ServerCredentials _empty = new ServerCredentials();
    }
}
