using System;
using System.Linq;

using Renlerio.Common.DataAccess;

using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.Integration.MSCrm.Configuration;

namespace Renlerio.MPC.Common.StateManagement
{
	/// <summary>
	/// Holds the saved connections of one publish set, loaded once when the object is created.
	/// </summary>
	internal class SavedConnectionCache
	{
		private readonly IPublishSetIdentifier _publishSetIdentifier;
		private readonly SavedConnectionSet    _connections;

		/// <summary>
		/// Loads all of the saved connections for a given publish set Id
		/// </summary>
		/// <param name="publishSetIdentifier">The controlling publish set for the connection(s)</param>
		public SavedConnectionCache(IPublishSetIdentifier publishSetIdentifier)
		{
			_publishSetIdentifier  = publishSetIdentifier;
			_connections           = getSavedConnections();
		}

		/// <summary>
		/// Searches saved connections for a connection with a matching ID number
		/// </summary>
		/// <param name="savedConnectionId">The ID of the saved connection the site is looking for</param>
		/// <returns>A SavedConnection if the connection exists; otherwise an Empty connection</returns>
		public SavedConnection GetConnection  ( Guid savedConnectionId )
		{
			return _connections.TryGet(savedConnectionId, out var conn) ? conn : SavedConnection.Empty;
		}

		/// <summary>
		/// Retrieves Saved Connections from the database
		/// </summary>
		private SavedConnectionSet getSavedConnections()
		{
			try
			{
				var savedConns = SavedConnectionSet.LoadFromDatabase(DataContext.Current, _publishSetIdentifier.PublishSetId);

				// Runtime connections get their strings from live settings: the reserved
				// web-config Id takes the current data context, and CRM connections take the CRM
				// SQL setting.
				foreach (var conn in savedConns.Connections.Where(cn => cn.IsRuntimeConnectionString))
				{
					if (SavedConnection.ReservedConnectionId_WebConfig == conn.ConnectionId)
					{
						conn.ConnectionString = DataContext.Current.GetConnectionString();
					}
					else if (SavedConnectionType.MSCRM == conn.ConnectionType)
					{
						conn.ConnectionString = CRMSQLSettings.ConnectionString;
					}
				}

				return savedConns;
			}
			catch (Exception ex)
			{
				// A load failure is logged, not rethrown; callers then get an empty runtime-only
				// set, and every lookup returns SavedConnection.Empty.
				Renlerio.Common.Utility.Log.WriteException(ex, "Unable to retrieve saved connections.");
			}

			return SavedConnectionSet.CreateEmpty(SavedConnectionFilter.RuntimeOnly);
		}
	}
}
