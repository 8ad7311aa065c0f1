using Renlerio.Common;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.WinApps.Common.Data
{
	/// <summary>
	/// Describes a type of database
	/// </summary>
	public enum DatabaseType
	{
		/// <summary>
		/// EnumDisplay gives each member its display text and order.
		/// </summary>
		[EnumDisplay("Renlerio_CONFIG", 0)]
		CONFIG = 0,
		
		[EnumDisplay("Web Configurator", 1)]
		WebConfigurator,
		
		[EnumDisplay("Design Center", 2)]
		DesignCenter,

		/// <summary>
		/// A SQL Server script as such, not one of the databases above: batches separated by GO lines.
		/// </summary>
		Sql,

		MpcConfig = CONFIG,
	}
}
