/*
 * Reads a publish set's config date behavior and property id from CT_Settings once, at
 * construction, and keeps them for later reads. A failed query is logged and, like a missing row,
 * yields the fallback of ConfigDateBehavior.UseCurrentDate with no property id, so Settings is
 * never null.
 */
using System;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Text;
using Renlerio.Common.DataAccess;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Configurator;

namespace Renlerio.MPC.Common.StateManagement
{
	/// <summary>
	/// Caches the config date settings for a publish set.
	/// </summary>
	internal class ConfigDateSettingsCache
	{
		internal ConfigDateSettingsCache(Renlerio.Core.Mpc.DataAccess.Identifiers.PublishSetIdentifier publishSetIdentifier)
		{
			// Must be set before retrieveSettings runs, because the query is built from this
			// identifier.
			this.PublishSetIdentifier = publishSetIdentifier;

			this.Settings = this.retrieveSettings();
		}

		private ConfigDateSettings retrieveSettings()
		{
			ConfigDateSettings settings = null;

			try
			{
				// Doubling single quotes keeps the id valid inside the quoted SQL literals below.
				string publishSetId = Convert.ToString((object)this.PublishSetIdentifier.PublishSetId).Replace("'", "''");
				// Two scalar subqueries in one SELECT always return exactly one row; a setting
				// with no match comes back as NULL rather than as a missing row.
				string sql = @"SELECT " +
					string.Format(@"(SELECT CAST(Setting AS int) FROM CT_Settings WHERE Name = 'ConfigDateBehavior' and PublishSetID = '{0}'), ", publishSetId) +
					string.Format(@"(SELECT Setting FROM CT_Settings WHERE Name = 'ConfigDatePropId' and PublishSetID = '{0}')", 
						publishSetId);

				using (var dbCmd = new DataCommand(sql))
				using (SqlDataReader reader = Renlerio.Common.DataAccess.Data.GetDataReader(dbCmd))
				{
					if (reader.Read())
					{
						// A NULL behavior setting is read as 0.
						ConfigDateBehavior dateBehavior = (ConfigDateBehavior)(reader.IsDBNull(0) ? 0 : reader.GetInt32(0));
						string propertyId = reader.IsDBNull(1) ? null : reader.GetString(1);
						settings = new ConfigDateSettings(dateBehavior, propertyId);
					}
				}
			}
			catch (Exception e)
			{
				Renlerio.Common.Utility.Log.WriteException(e, "Error loading config date settings");
			}

			return settings ?? new ConfigDateSettings(ConfigDateBehavior.UseCurrentDate, null);
		}

		internal Renlerio.Core.Mpc.DataAccess.Identifiers.PublishSetIdentifier PublishSetIdentifier { get; }
		internal ConfigDateSettings Settings { get; }
	}
}
