using System;

namespace Renlerio.Common.DataAccess
{
	/// <summary>
	/// Describes an authentication interface with which to communicate with SQL Server.
	/// </summary>
	public interface IDataCredentials : IComparable, ICloneable
	{
		/// <summary>
		/// Returns this instance's connection string representation in pooled mode.
		/// </summary>
		/// <returns>The SQL Connection string with pooling.</returns>
		// ReSharper disable once UnusedMemberInSuper.Global
		string GetConnectionString();

		/// <summary>
		/// Returns this instance's connection string representation.
		/// </summary>
		/// <param name="poolOption">Determines whether the connection should be pooled.</param>
		/// <returns>The SQL Connection string.</returns>
		string GetConnectionString(ConnectionPoolOption poolOption);

		/// <summary>
		/// Returns true if the credentials are valid; false otherwise.
		/// </summary>
		bool IsValid { get; }

		/// <summary>
		/// Returns true if integrated security (i.e., Windows) authentication is enabled; otherwise,
		/// false if SQL Server authentication is used.
		/// </summary>
		bool IntegratedSecurity { get; }

		/// <summary>
		/// Returns true if user credentials should be impersonated to execute SQL effectively
		/// by the Windows client that is initiating the query; false otherwise.
		/// </summary>
		/// <remarks>
		/// Only applicable if IntegratedSecurity is set to true.  ASP.NET client impersonation
		/// must be enabled through web.config.
		/// </remarks>
		bool ImpersonateUser { get; }

		/// <summary>
		/// Returns true if user credentials that are being impersonated should be 
		/// reverted after calls.
		/// </summary>
		/// <remarks>
		/// Only applicable if ImpersonateUser is set to true.
		/// </remarks>
		bool RevertUser { get; }

		/// <summary>
		/// Returns those aspects of the instance that are loggably relevent.
		/// </summary>
		string GetLogText();
	}
}
