using System.Windows.Forms;

namespace Renlerio.MPC.WinApps.Common.Forms.DataSource
{
	/// <summary>
	/// Base of the connection editors and utility panels shown in a data-source host form: keeps the host and
	/// hands on its option and environment flags.
	/// </summary>
	public class DataSourceConnectionControlBase : UserControl
	{
		protected DataSourceConnectionControlBase(IDataSourceConnectionControlHost host)
		{
			Host = host;
		}

		/// <summary>
		/// The form hosting this control; null when the control stands alone.
		/// </summary>
		protected IDataSourceConnectionControlHost Host { get; }

		/// <summary>
		/// The host's option flags (Default without a host).
		/// </summary>
		protected DataSourceConnectionFlags InitFlags => Host?.InitFlags ?? DataSourceConnectionFlags.Default;

		/// <summary>
		/// The environments the control offers; the host's flags unless a control supports none.
		/// </summary>
		protected virtual DataSourceConnectionEnvironmentFlags InitEnvFlags => Host?.EnvFlags ?? DataSourceConnectionEnvironmentFlags.None;

		/// <summary>
		/// True when every bit of flag is set in flags.
		/// </summary>
		protected static bool IsSet(DataSourceConnectionFlags flag, DataSourceConnectionFlags flags)
		{
			return flag != 0 && (flags & flag) == flag;
		}
	}
}
