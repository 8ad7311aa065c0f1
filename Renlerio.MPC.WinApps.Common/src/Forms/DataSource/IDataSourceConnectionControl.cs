using Renlerio.Common.DataAccess;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.MPC.WinApps.Common.Forms.DataSource
{
	/// <summary>
	/// Outcome of the last test connection. None is the zero value and means no test has been run
	/// yet.
	/// </summary>
	public enum DataSourceTestConnectionResult
	{
		/// <summary>
		/// No test connection has been performed.
		/// </summary>
		None,

		/// <summary>
		/// Test connection succeeded, but has some information reported.
		/// </summary>
		Information,

		/// <summary>
		/// Test connection succeeded. No complaints.
		/// </summary>
		Success,

		/// <summary>
		/// Test connection failed.
		/// </summary>
		Error,
	}


	/// <summary>
	/// Contract for a control that edits one saved data-source connection inside a host form.
	/// </summary>
	public interface IDataSourceConnectionControl
	{
		bool Changed { get; }

		SavedConnection ConnectionInfo { get; }

		System.Guid ConnectionId { get; }

		string OrigConnectionName { get; }

		void Init(SavedConnection connectionInfo, string envName);

		void Revert();

		string GetConnectionString(bool maskSensitiveData);
	}
}
