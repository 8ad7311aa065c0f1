/*
 * Implemented by the host of a connection control: it supplies the selected saved connections, the
 * environment names and the flags the host was initialized with.
 */
using System.Collections.Generic;
using Renlerio.Common.DataAccess;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.MPC.WinApps.Common.Forms.DataSource
{
	public interface IDataSourceConnectionControlHost
	{
		IEnumerable<SavedConnection> GetSelectedConnections();
		IEnumerable<string> GetEnvironmentNames();
		DataSourceConnectionFlags InitFlags { get; }
		DataSourceConnectionEnvironmentFlags EnvFlags { get; }
	}
}
