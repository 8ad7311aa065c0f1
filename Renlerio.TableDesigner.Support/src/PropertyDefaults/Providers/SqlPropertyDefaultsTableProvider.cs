using System;
using System.Linq;
using System.Data.OleDb;
using System.Collections.Generic;
using Renlerio.TableDesigner.Support.PropertyDefaults.Model;
using Renlerio.DesignCenter.Common.Data;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.TableDesigner.Support.DatabaseHelpers;

namespace Renlerio.TableDesigner.Support.PropertyDefaults.Providers
{
	/// <summary>
	/// Property defaults table provider for MS SQL databases.
	/// </summary>
	public sealed class SqlPropertyDefaultsTableProvider : PropertyDefaultsTableProviderBase
	{
		/// <summary>Creates new instance.</summary>
		/// <param name="pubSetId">Publish set id.</param>
		/// <param name="dbConnectionString">Database connection string.</param>
		private SqlPropertyDefaultsTableProvider(Core.Mpc.DataAccess.Identifiers.PublishSetIdentifier pubSetId, string dbConnectionString)
			: base(pubSetId, dbConnectionString)
		{
		}

		/// <summary>Creates new instance for publish set identified with GUID.</summary>
		/// <param name="publishSetGuid">GUID of publish set.</param>
		/// <param name="dbConnectionString">Database connection string.</param>
		public SqlPropertyDefaultsTableProvider(Guid publishSetGuid, string dbConnectionString)
			: this(SqlCommon.ResolvePubSetId(publishSetGuid, dbConnectionString), dbConnectionString)
		{
		}

		/// <summary>Creates new instance for publish set identified with its number.</summary>
		/// <param name="publishSetId">Publish set Id number.</param>
		/// <param name="dbConnectionString">Database connection string.</param>
		public SqlPropertyDefaultsTableProvider(int publishSetId, string dbConnectionString)
			: this(SqlCommon.ResolvePubSetId(publishSetId, dbConnectionString), dbConnectionString)
		{
		}

		#region Get Method(s)

		/// <summary>Get the entire contents of the 'PROPOPT_D_EDIT' table.</summary>
		/// <returns>Returns all of the properties data.</returns>
		internal override List<ConfigPropertyDefaultsItem> GetPropertyDefaultsItems(string categoryId, PropertyAssignLevel assignLevel)
		{
			// create new list of items
			List<ConfigPropertyDefaultsItem> list = new List<ConfigPropertyDefaultsItem>();
			// A null category yields an empty list without touching the database; "All" is the
			// marker for every category.
			if (categoryId == null) return list;


			using (OleDbConnection conn = new OleDbConnection(ConnectionString))
			{
				conn.Open();

				OleDbCommand cmd = conn.CreateCommand();

				// The category parameter is only added when the generated query filters on it, so
				// the parameter count follows this flag.
				System.Boolean categorySpecified = categoryId != "All";
				cmd.CommandText = SqlPropertyDefaultsGenerator.GetPropertyDefaultsItems(categorySpecified);
				cmd.CommandType = System.Data.CommandType.Text;
				cmd.CommandTimeout = SupportGlobals.CommandTimeout;

				// We have 2 queries joined with UNIONED so we need to add the parameters twice
				cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
				// OleDb placeholders are positional, so each occurrence in the two unioned parts
				// needs its own value even with the same name.
				cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);

				// Add the parameters to the UNIONED queries twice
				cmd.Parameters.AddWithValue("@assignLevel", (char)assignLevel);
				// The same positional rule applies; the order publish set, publish set, level,
				// level, category must match the generated text.
				cmd.Parameters.AddWithValue("@assignLevel", (char)assignLevel);
				if (categorySpecified)
				{
					cmd.Parameters.AddWithValue("@categoryId", categoryId);
				}


				// read the data into the list
				using (OleDbDataReader reader = cmd.ExecuteReader())
				{
					// get column names to ordinals map
					Dictionary<string, int> cnames = reader.GetSchemaTable().Rows.Cast<System.Data.DataRow>()
					                                       .ToDictionary(row => (string)row["ColumnName"], row => (int)row["ColumnOrdinal"]);
					while (reader.Read())
					{
						// get values of all columns and fetch them to the ConfigPropertyDefaultsItem
						Object[] values = new Object[reader.FieldCount];
						reader.GetValues(values);
						list.Add(new ConfigPropertyDefaultsItem(values, cnames));
					}

				}
			}

			return list;
		}

		#endregion

		#region Update Method(s)

		/// <summary>Update given property defaults items in database.</summary>
		/// <param name="items">items to update.</param>
		internal override void UpdatePropertyDefaultsItems(List<ConfigPropertyDefaultsItem> items)
		{
			// A null list does nothing and opens no connection; an empty list opens a transaction
			// and commits it with no rows changed.
			if (items == null) return;

			using (OleDbConnection conn = new OleDbConnection(ConnectionString))
			{
				conn.Open();

				// All items share one transaction, so a failed row leaves none of the earlier rows
				// in this call saved.
				OleDbTransaction sqlTran = conn.BeginTransaction();
				try
				{
					OleDbCommand cmd = conn.CreateCommand();
					cmd.Transaction = sqlTran;

					if (items != null)
					{
						foreach (ConfigPropertyDefaultsItem item in items)
						{
							updatePropertyDefaultsItem(cmd, item);
						}
					}

					sqlTran.Commit();

				}
				catch (OleDbException ex)
				{
					// Only OleDbException is caught here; any other exception leaves the
					// transaction to be released with the connection, without an explicit
					// rollback.
					if (sqlTran != null && sqlTran.Connection != null)
					{
						// Attempt to roll back the transaction. 
						sqlTran.Rollback();
					}

					// Write to log
					Common.Utility.Log.WriteException(ex);
					throw;
				}
			}
		}

		/// <summary>Update single property defaults item.</summary>
		/// <param name="cmd">Command object containing sql connection and transaction.</param>
		/// <param name="item">property defaults item to be updated</param>
		private void updatePropertyDefaultsItem(OleDbCommand cmd, ConfigPropertyDefaultsItem item)
		{
			cmd.CommandText = SqlPropertyDefaultsGenerator.UpdatePropertyDefaultsItem();
			// Parameters must be cleared because the same command carries the previous item's
			// values.
			cmd.Parameters.Clear();

			// Only null or empty becomes NULL here, so a whitespace value such as " " is stored as
			// given.
			cmd.Parameters.AddWithValue("@initialValue", !string.IsNullOrEmpty(item.InitialValue) ? item.InitialValue : (object)DBNull.Value);
			cmd.Parameters.AddWithValue("@min", !string.IsNullOrEmpty(item.Min) ? item.Min : (object)DBNull.Value);
			cmd.Parameters.AddWithValue("@max", !string.IsNullOrEmpty(item.Max) ? item.Max : (object)DBNull.Value);
			string currentUser = Common.Identity.IdentityUtil.GetCurrentUserName();
			// The user name is cut to its first 50 characters; an empty or null name is stored as
			// NULL.
			cmd.Parameters.AddWithValue("@modifiedBy", !string.IsNullOrEmpty(currentUser) ? Core.Utility.StringExt.Left(currentUser, 50) : (object)DBNull.Value);
			cmd.Parameters.AddWithValue("@modifiedOn", DbUtil.ParameterizeDateTime(DateTime.Now, false));
			cmd.Parameters.AddWithValue("@isCalcDefault", isCalcDefault(item.InitialValue));

			// OleDb binds by position, so these key parameters must follow the value parameters in
			// the generated statement's order.
			cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
			cmd.Parameters.AddWithValue("@seriesId", item.SeriesId);
			cmd.Parameters.AddWithValue("@modelId", item.ModelId);
			// A null option id is saved under "All", matching the marker used for the whole
			// category.
			cmd.Parameters.AddWithValue("@optionId", item.OptionId ?? "All");
			cmd.Parameters.AddWithValue("@propId", item.PropertyId);
			cmd.Parameters.AddWithValue("@catId", item.CategoryId);

			cmd.ExecuteNonQuery();
		}

		/// <summary>Tells whether given value counts as calculated default.</summary>
		/// <param name="initialValue">value to be examined</param>
		/// <returns>true for calculated default</returns>
		private bool isCalcDefault(string initialValue)
		{
			// True only when the value both starts with "[" and ends with "]", so "[a]" counts and
			// "[a" or "a]" does not.
			return !string.IsNullOrEmpty(initialValue)
				&& initialValue.StartsWith("[")
				&& initialValue.EndsWith("]");
		}

		#endregion


		/// <summary>Structure with category and published defaults.</summary>
		/// <returns>List of structures.</returns>
		internal override List<ConfigCategory> GetCategories()
		{
			using (OleDbConnection conn = new OleDbConnection(ConnectionString))
			{
				conn.Open();

				OleDbCommand cmd = conn.CreateCommand();
				cmd.CommandText = SqlPropertyDefaultsGenerator.GetCategories();
				cmd.CommandType = System.Data.CommandType.Text;
				cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);

				// create new list
				var list = new List<ConfigCategory>();

				// read the data into the list
				using (OleDbDataReader reader = cmd.ExecuteReader())
				{
					// get column names to ordinals map
					Dictionary<string, int> cnames = reader.GetSchemaTable().Rows.Cast<System.Data.DataRow>()
					                                       .ToDictionary(row => (string)row["ColumnName"], row => (int)row["ColumnOrdinal"]);
					while (reader.Read())
					{
						// get values of all columns and fetch them to the ConfigCategory item
						Object[] values = new Object[reader.FieldCount];
						reader.GetValues(values);
						list.Add(new ConfigCategory(values, cnames));
					}

				}

				// return list
				return list;
			}
		}

		/// <summary>Structure with models.</summary>
		/// <returns>List of structures.</returns>
		internal override List<ConfigModel> GetModels()
		{
			using (OleDbConnection conn = new OleDbConnection(ConnectionString))
			{
				conn.Open();

				OleDbCommand cmd = conn.CreateCommand();
				cmd.CommandText = SqlPropertyDefaultsGenerator.GetModels();
				cmd.CommandType = System.Data.CommandType.Text;
				cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);

				// create new list
				var list = new List<ConfigModel>();

				// read the data into the list
				using (OleDbDataReader reader = cmd.ExecuteReader())
				{
					// get column names to ordinals map
					Dictionary<string, int> cnames = reader.GetSchemaTable().Rows.Cast<System.Data.DataRow>()
					                                       .ToDictionary(row => (string)row["ColumnName"], row => (int)row["ColumnOrdinal"]);
					while (reader.Read())
					{
						// get values of all columns and fetch them to the ConfigModel item
						Object[] values = new Object[reader.FieldCount];
						reader.GetValues(values);
						list.Add(new ConfigModel(values, cnames));
					}

				}

				// return list
				return list;
			}
		}


		/// <summary>Structure with options.</summary>
		/// <param name="categoryId">Category id.</param>
		/// <returns>List of structures.</returns>
		internal override List<ConfigOption> GetOptions(string categoryId)
		{
			using (OleDbConnection conn = new OleDbConnection(ConnectionString))
			{
				conn.Open();

				OleDbCommand cmd = conn.CreateCommand();
				// Any value other than "All" filters by category, and only then is the category
				// parameter added.
				System.Boolean categorySpecified = categoryId != "All";
				cmd.CommandText = SqlPropertyDefaultsGenerator.GetOptions(categorySpecified);
				cmd.CommandType = System.Data.CommandType.Text;
				cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
				if (categorySpecified)
				{
					cmd.Parameters.AddWithValue("@categoryId", categoryId);
				}

				// create new list
				var list = new List<ConfigOption>();

				// read the data into the list
				using (OleDbDataReader reader = cmd.ExecuteReader())
				{
					// get column names to ordinals map
					Dictionary<string, int> cnames = reader.GetSchemaTable().Rows.Cast<System.Data.DataRow>()
					                                       .ToDictionary(row => (string)row["ColumnName"], row => (int)row["ColumnOrdinal"]);
					while (reader.Read())
					{
						// get values of all columns and fetch them to the ConfigOption item
						Object[] values = new Object[reader.FieldCount];
						reader.GetValues(values);
						list.Add(new ConfigOption(values, cnames));
					}

				}

				// return list
				return list;
			}
		}
	}
}
