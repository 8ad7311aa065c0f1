/*
 * Holds a server, database and login and turns them into an ExpConnectionStringBuilder or a
 * connection string. Special user names select integrated security: "SSPI" or "IMPERSONATE"
 * impersonate, and "REVERT" reverts. Only credentials with both a server and a user name fill the
 * builder; others produce an empty one. It also orders and clones credentials and formats them for
 * logs, passing the password through Diag.SensitiveStringInfo.
 */
using System;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Diagnostics;

namespace Renlerio.Core.Mpc.DataAccess
{
	public class ServerCredentials : IDataCredentials, IComparable, ICloneable, IDiagnosticOutputable
	{
		/// <summary>
		/// Built by the parameterless constructor, so its Server is null and IsValid is false.
		/// </summary>
		public static ServerCredentials Empty { get; } = new ServerCredentials();

		public string Server;
		public string Database;
		public string UserName;
		public string Password;

		/// <summary>
		/// Defaults to user "SSPI" with no server, database or password.
		/// </summary>
		public ServerCredentials() : this(null, "SSPI", null) { }

		public ServerCredentials(string server, string userName, string password, int minPoolSize = -1, int maxPoolSize = -1)
			: this(server, null, userName, password, minPoolSize, maxPoolSize) { }

		/// <summary>
		/// Pool sizes default to -1 and are copied to the builder unchanged.
		/// </summary>
		public ServerCredentials(string server, string database, string userName, string password, int minPoolSize = -1, int maxPoolSize = -1)
		{
			Server = server;
			Database = database;
			UserName = userName;
			Password = password;
			MinPoolSize = minPoolSize;
			MaxPoolSize = maxPoolSize;
		}

		public int MinPoolSize { get; }
		public int MaxPoolSize { get; }

		public bool IsValid => !string.IsNullOrEmpty(Server) && !string.IsNullOrEmpty(UserName);
		public bool IntegratedSecurity => ImpersonateUser || RevertUser;
		public bool ImpersonateUser => "SSPI".AreEqual(UserName) || "IMPERSONATE".AreEqual(UserName);
		public bool RevertUser => "REVERT".AreEqual(UserName);

		public string GetConnectionString()
		{
			var builder = GetConnectionStringBuilder(ConnectionPoolOption.Default);
			return builder.GetConnectionString();
		}

		public string GetConnectionString(ConnectionPoolOption poolOption)
		{
			var builder = GetConnectionStringBuilder(poolOption);
			return builder.GetConnectionString();
		}

		public ExpConnectionStringBuilder GetConnectionStringBuilder(ConnectionPoolOption poolOption)
		{
			var builder = new ExpConnectionStringBuilder();

			// When invalid, as for Empty, the builder comes back with none of these set, including
			// the pool option.
			if (IsValid)
			{
				builder.IntegratedSecurity = IntegratedSecurity;
				builder.Server = Server;
				builder.Database = Database;
				builder.UserName = UserName;
				builder.Password = Password;
				builder.ConnectionPoolOption = poolOption;
				builder.MinPoolSize = MinPoolSize;
				builder.MaxPoolSize = MaxPoolSize;
			}

			return builder;
		}

		public int CompareTo(object obj)
		{
			// Throws if obj is not a ServerCredentials. Ordering is by Server and then by
			// UserName, and a null Server or UserName sorts first. Database and Password are ignored,
			// so credentials that differ only in those compare as 0.
			var oth = (ServerCredentials)obj;
			return !string.Equals(Server, oth.Server) ? string.Compare(Server, oth.Server)
				: !string.Equals(UserName, oth.UserName) ? string.Compare(UserName, oth.UserName) :
				0;
		}

		public string GetLogText()
		{
			// Database is not included in the log text.
			return string.Format("{{DatabaseCredentials: Server={0}; UserName={1}; Password={2}; IntegratedSecurity={3}}}", Server, UserName, Diag.SensitiveStringInfo(Password), IntegratedSecurity);
		}

		public string ToDebugString(string linePrefix = "") =>	string.Format("{0}{{Server: {1}; UserName: {2}; Password: {3}; IntegratedSecurity: {4}}}",
																										linePrefix, Diag.StringInfo(Server), Diag.StringInfo(UserName), Diag.SensitiveStringInfo(Password), IntegratedSecurity);

		object ICloneable.Clone()
		{
			return Clone();
		}

		public ServerCredentials Clone()
		{
			// MemberwiseClone copies every field, including the pool sizes. The string fields are
			// immutable, so reassigning a field on one instance does not affect the other.
			ServerCredentials clone = MemberwiseClone() as ServerCredentials;
			return clone;
		}
	}
}
