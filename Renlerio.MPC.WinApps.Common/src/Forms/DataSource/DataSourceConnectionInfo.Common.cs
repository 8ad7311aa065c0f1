using System;
using Renlerio.Common.DataAccess;

namespace Renlerio.MPC.WinApps.Common.Forms.DataSource
{
	/// <summary>
	/// Defines information related to managing data source collections.
	/// </summary>
	public sealed class DataSourceConnectionInfo
	{
		/// <summary>
		/// Gets or sets the flags that specify the supported data types.
		/// </summary>
		/// <value>The flags.</value>
		public DataSourceConnectionFlags Flags { get; set; }

		/// <summary>
		/// Gets or sets the type of the source of saved connections.
		/// </summary>
		/// <value>The type of the connections source.</value>
		public SavedConnectionsSourceType ConnectionsSourceType { get; set; }

		/// <summary>
		/// Gets or sets the source of saved connections.
		/// </summary>
		/// <value>The connections source.</value>
		public string ConnectionsSource { get; set; }

		/// <summary>
		/// Gets or sets the ID of the publish set.
		/// </summary>
		/// <value>The publish set ID.</value>
		public int PublishSetId { get; set; }

		/// <summary>
		/// Gets or sets the constrain to specified publish set ID.
		/// </summary>
		/// <value>The constrain to specified publish set ID.</value>
		public bool ConstrainToSpecifiedPublishSetId { get; set; }

		/// <summary>
		/// Gets or sets the dialog title.
		/// </summary>
		/// <value>The dialog title.</value>
		public string DialogTitle { get; set; }

		/// <summary>
		/// Gets or sets the title text for the connection list.
		/// </summary>
		/// <value>The connection list title.</value>
		public string ConnectionListTitle { get; set; }

		/// <summary>
		/// Gets or sets the initial selected connection.
		/// </summary>
		/// <value>The selected connection.</value>
		public object InitSelectedConnection { get; set; }

		/// <summary>
		/// Indicates whether to allow managers to copy out the selected connection.
		/// </summary>
		public bool AllowCopyConnectionString { get; set; }

		/// <summary>
		/// Indicates whether to allow managers to import/export saved connections.
		/// </summary>
		public bool AllowImportExport { get; set; }

		/// <summary>
		/// Defaults describe a file-based source with no publish set, where -1 means none is
		/// chosen.
		/// </summary>
		public DataSourceConnectionInfo()
		{
			// set initial values
			this.Flags = DataSourceConnectionFlags.Default;
			this.ConnectionsSourceType = SavedConnectionsSourceType.File;
			// -1 leaves ConstrainToSpecifiedPublishSetId false, so no publish set filter applies
			// unless both are set.
			this.PublishSetId = -1;
			this.AllowCopyConnectionString = true;
			// Import and export stay off unless a caller enables them; none of the factory methods
			// here do.
			this.AllowImportExport = false;
		}

		/// <summary>
		/// Gets a <see cref="DataSourceConnectionInfo"/> object that defines information for managing
		/// Design Center databases.
		/// </summary>
		/// <returns>The <see cref="DataSourceConnectionInfo"/> object.</returns>
		public static DataSourceConnectionInfo DesignCenter()
		{
			// Keeps the file source type from the constructor and points it at the default saved
			// connection location.
			return new DataSourceConnectionInfo
			{
				Flags = DataSourceConnectionFlags.Common_DesignCenterDb,
				ConnectionsSource = SavedConnectionSet.DefaultDCSavedConnectionLocation,
				ConnectionListTitle = "Recent Databases"
			};
		}

		/// <summary>
		/// Get a <see cref="DataSourceConnectionInfo"/> object that defines information for choosing
		/// a Design Center database from the specified connection collection.
		/// </summary>
		/// <param name="designCenterDbConnectionString">The connection string for the Design Center database.</param>
		public static DataSourceConnectionInfo DesignCenterFamily(string designCenterDbConnectionString)
		{
			// Selection only: without ManageConnections the dialog chooses a connection instead of
			// editing the list. The source is a database connection string, not a file path.
			return new DataSourceConnectionInfo
			{
				Flags = DataSourceConnectionFlags.Common_DesignCenterDb,
				ConnectionsSource = designCenterDbConnectionString,
				ConnectionsSourceType = SavedConnectionsSourceType.DesignCenterDb,
				ConnectionListTitle = "Design Center Family Connections",
				DialogTitle = "Select a Design Center Family Connection"
			};
		}

		/// <summary>
		/// Get a <see cref="DataSourceConnectionInfo"/> object that defines information for managing
		/// Design Center family connections.
		/// </summary>
		/// <param name="designCenterDbConnectionString">The connection string for the Design Center database.</param>
		public static DataSourceConnectionInfo DesignCenterFamilyManagement(string designCenterDbConnectionString)
		{
			// Same source as DesignCenterFamily, plus ManageConnections so the list can be edited.
			return new DataSourceConnectionInfo
			{
				Flags = DataSourceConnectionFlags.ManageConnections | DataSourceConnectionFlags.Common_DesignCenterDb,
				ConnectionsSource = designCenterDbConnectionString,
				ConnectionsSourceType = SavedConnectionsSourceType.DesignCenterDb,
				ConnectionListTitle = "Design Center Family Connections",
				DialogTitle = "Manage Design Center Family Connections"
			};
		}
	}
}
