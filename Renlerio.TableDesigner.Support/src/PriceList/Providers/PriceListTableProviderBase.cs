/*
 * Abstract base for a price list store reached over OleDb: subclasses implement the table-level
 * reads and writes, and this class chains them into multi-step saves. Each save opens a fresh
 * connection from ConnectionString, binds one command to one transaction and passes that command
 * to the abstract hooks in a fixed order. On OleDbException it rolls back, logs and rethrows. The
 * list of assigned price-list-specific properties and the table adapter are created on first use
 * and kept on the instance, so saves share the cached property list until it is cleared.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;

using Renlerio.Common;
using Renlerio.Common.Utility;
using Renlerio.TableDesigner.Support.Model;
using Renlerio.TableDesigner.Support.PriceList.Model;
using Renlerio.Core.Mpc.DataAccess.Identifiers;

namespace Renlerio.TableDesigner.Support.PriceList.Providers
{
	/// <summary>
	/// The base class for all table providers. This class provides services for individual record
	/// access and update.
	/// </summary>
	public abstract class PriceListTableProviderBase
	{
		#region Private/Internal Data
		/// <summary>
		/// Set once in the constructor; every save method opens its own OleDbConnection with it.
		/// </summary>
		public readonly string ConnectionString;
		#endregion

		#region Table Adapter
		private PriceListTableAdapter _tableAdapter;

		public PriceListTableAdapter GetTableAdapter()
		{
			// Created on the first call with this provider as its argument; later calls return
			// that same adapter.
			return _tableAdapter ?? (_tableAdapter = new PriceListTableAdapter(this));
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="PriceListTableProviderBase" /> class.
		/// </summary>
		/// <param name="id">The publish set id.</param>
		/// <param name="connectionString">The connectionstring
		/// Object for this provider</param>
		protected PriceListTableProviderBase(PublishSetIdentifier id, string connectionString)
		{
			PublishSetIdent = id;
			ConnectionString = connectionString;
		}

		/// <summary>
		/// Gets the publish set id.
		/// </summary>
		/// <value>
		/// The publish set id.
		/// </value>
		protected internal PublishSetIdentifier PublishSetIdent { get; }
		#endregion

		#region Abstract Methods
		internal abstract List<ConfigPriceList> GetPriceLists();
		/// <summary>
		/// GetPriceListByName passes a name here and depends on the result being filtered to that
		/// name.
		/// </summary>
		protected abstract List<ConfigPriceList> ReadPriceLists(string name = null);
		internal abstract void DeletePriceList(ConfigPriceList priceList);
		internal abstract void UpdatePriceList(ConfigPriceList pricelist);

		internal abstract List<ConfigPriceListItem> GetPriceListItems(int priceListId,
			TableViewFilter[] idFilters = null);
		/// <summary>
		/// The command-taking hooks receive the caller's command, which already has the transaction
		/// assigned, so their work commits or rolls back together.
		/// </summary>
		protected abstract void InsertPriceListItem(OleDbCommand cmd, ConfigPriceListItem item);
		protected abstract void UpdatePriceListItem(OleDbCommand cmd, ConfigPriceListItem item);
		protected abstract void DeletePriceListItem(OleDbCommand cmd, ConfigPriceListItem item);
		protected abstract void InsertPriceListProps(OleDbCommand cmd, ConfigPriceListItem item,
			List<string> priceListPropNames);
		/// <summary>
		/// Must return the number of rows affected; SavePriceListItemChanges reads 0 as "no props
		/// row yet" and inserts one instead.
		/// </summary>
		protected abstract int UpdatePriceListProps(OleDbCommand cmd, ConfigPriceListItem item,
			List<string> priceListPropNames);
		protected abstract void DeletePriceListProps(OleDbCommand cmd, ConfigPriceListItem item);
		internal abstract List<PriceListOptionAssociation> GetPriceListOptionAssociations(string modelId,
			string optionId);

		internal abstract int? GetGlobalDefaultPriceListId();
		internal abstract string GetGlobalDefaultPriceListName();
		internal abstract void UpdateDefaultPriceList(int priceListId);

		internal abstract ConfigPriceListItem GetEffectivePrice(DateTime asOfDate, int priceListId,
			string modelId, string optionId);
		internal abstract string GetModelDescription(string modelId);

		public abstract List<string> EnumInboundProperties(string dataType = null);

		/// <summary>
		/// SavePriceListCopy and SaveNewPriceList read PriceListID.Value right after this call, so
		/// an implementation must assign the new id to the passed object.
		/// </summary>
		protected abstract void InsertPriceList(OleDbCommand cmd, ConfigPriceList priceList);

		protected abstract void CopyPriceListItems(OleDbCommand cmd, int srcPriceListId, int newPriceListId);
		protected abstract void CopyPriceListProps(OleDbCommand cmd, int srcPriceListId, int newPriceListId,
			List<string> priceListPropIds);

		internal abstract List<ConfigPriceListItem> GetActualPriceListItems(int priceListId);
		internal abstract bool PriceListItemExists(int priceListId, string seriesId, string modelId,
			string optionId, DateTime effectiveDate);

		internal abstract IEnumerable<string> GetAllPriceListSpecificPropNames();
		/// <summary>
		/// Called only through GetAssignedPriceListSpecificProps, which caches the result.
		/// </summary>
		protected abstract IEnumerable<ConfigPropertyInfo> QueryAssignedPriceListSpecificProps();

		internal abstract bool PriceListPropTableExists();
		protected abstract void CreatePriceListPropTable(List<string> propIds = null);
		internal abstract List<string> GetPriceListPropColumns();
		internal abstract bool PriceListPropColumnExists(string propId);
		internal abstract bool IsPriceListPropDefault(string propId);
		internal abstract IEnumerable<string> GetPriceListCatsForProp(string propId);
		internal abstract IEnumerable<string> GetPriceListPropsForCat(string catId);
		internal abstract IEnumerable<string> GetPriceListItemsForCat(string catId);
		internal abstract int GetPriceListItemsCountForCatAndAssignLevelS(string catId);
		internal abstract int GetPriceListItemsCountForCatAndAssignLevelM(string catId);
		internal abstract void RemovePriceListItemsForCatAndAssignLevelS(string catId);
		internal abstract void RemovePriceListItemsForCatAndAssignLevelM(string catId);
		internal abstract void RemovePriceListItemsInvalidForAssignLevelS();
		internal abstract void RemovePriceListItemsInvalidForAssignLevelM();
		internal abstract void AddPriceListPropColumn(string propId);
		internal abstract void AddPriceListPropColumns(List<string> propIds);
		internal abstract void ClearPriceListPropDataForCategory(string catId, IEnumerable<string> propIds);
		internal abstract void DeletePriceListPropColumn(string propId);
		internal abstract void DeleteEmptyPriceListPropRows(IEnumerable<string> propIds);
		internal abstract void RenamePriceListPropColumn(string oldPropId, string newPropId);
		#endregion

		#region Public methods

		/// <summary>
		/// Returns the first match, or null when the read yields null or an empty list.
		/// </summary>
		internal ConfigPriceList GetPriceListByName(string name)
		{
			var priceLists = ReadPriceLists(name);
			return priceLists?.Count > 0 ? priceLists[0] : null;
		}

		/// <summary>
		/// Runs without a transaction; only OleDbException is logged before rethrowing, and the
		/// using block disposes the connection either way.
		/// </summary>
		internal void CreatePriceList(ConfigPriceList newList)
		{
			using (var conn = new OleDbConnection(ConnectionString))
			{
				conn.Open();
				try
				{
					var cmd = conn.CreateCommand();
					this.InsertPriceList(cmd, newList);
				}
				catch (OleDbException ex)
				{
					Log.WriteException(ex);
					throw;
				}
			}
		}

		/// <summary>
		/// Applies inserts, then updates, then deletes in one transaction; a null collection is
		/// skipped. If all three are null nothing is opened, but empty collections still open a
		/// connection and commit an empty transaction. Only OleDbException reaches the
		/// rollback-and-log path; an ArgumentException from a missing id propagates past the catch.
		/// </summary>
		internal void SavePriceListItemChanges(IEnumerable<ConfigPriceListItem> insertItems,
			IEnumerable<ConfigPriceListItem> updateItems, IEnumerable<ConfigPriceListItem> deleteItems)
		{
			// Bail out if there are no changes to save.
			if (insertItems == null && updateItems == null && deleteItems == null)
			{
				return;
			}

			// Get the list of price list-specific properties, if any are defined.
			var priceListPropInfo = this.GetAssignedPriceListSpecificProps();
			var priceListPropNames = priceListPropInfo.Select(p => p.PropertyName).ToList();
			var havePriceListSpecificProps = priceListPropNames.Any();

			using (var conn = new OleDbConnection(this.ConnectionString))
			{
				conn.Open();
				var trans = conn.BeginTransaction();

				try
				{
					var cmd = conn.CreateCommand();
					cmd.Transaction = trans;

					// Inserts.
					if (insertItems != null)
					{
						foreach (var item in insertItems)
						{
							// The id must be neither null nor Guid.Empty before any hook runs for
							// this item.
							if (item.PriceListItemID == null || item.PriceListItemID == Guid.Empty)
							{
								throw new ArgumentException("Cannot insert a price list item that does not have a PriceListItemId", "insertItems");
							}

							InsertPriceListItem(cmd, item);

							// A props row is written only when at least one value is non-null; an
							// item whose props are all null gets only its item row.
							if (havePriceListSpecificProps && item.PriceListProps.Any(p => p.Value != null))
							{
								InsertPriceListProps(cmd, item, priceListPropNames);
							}
						}
					}

					// Updates.
					if (updateItems != null)
					{
						foreach (var item in updateItems)
						{
							if (item.PriceListItemID == null || item.PriceListItemID == Guid.Empty)
							{
								throw new ArgumentException("Cannot update a price list item that does not have a PriceListItemId", "updateItems");
							}

							this.UpdatePriceListItem(cmd, item);

							if (havePriceListSpecificProps)
							{
								// We need to check whether the price list props were completely
								// cleared out (all values are null); if so, delete them.
								if (item.PriceListProps.All(p => p.Value == null))
								{
									this.DeletePriceListProps(cmd, item);
								}
								else
								{
									// Try to update the price list props first; if no rows are affected,
									// then the price list props do not exist, so we need to insert them.
									if (this.UpdatePriceListProps(cmd, item, priceListPropNames) == 0)
									{
										this.InsertPriceListProps(cmd, item, priceListPropNames);
									}
								}
							}
						}
					}

					// Deletes.
					if (deleteItems != null)
					{
						foreach (var item in deleteItems)
						{
							if (item.PriceListItemID == null || item.PriceListItemID == Guid.Empty)
							{
								throw new ArgumentException("Cannot delete a price list item that does not have a PriceListItemId", "deleteItems");
							}

							// Delete the price list props associated with this item, if there are any.
							if (havePriceListSpecificProps)
							{
								DeletePriceListProps(cmd, item);
							}

							DeletePriceListItem(cmd, item);
						}
					}

					trans.Commit();
				}
				catch (OleDbException ex)
				{
					// After a successful Commit the transaction's Connection is null, so the
					// rollback runs only while the transaction is still pending.
					if (trans?.Connection != null)
					{
						trans.Rollback();
					}
					Log.WriteException(ex);
					throw;
				}
			}
		}

		/// <summary>
		/// Inserts the copy's header, copies the source list's items under the new id, then copies
		/// prop values, all in one transaction.
		/// </summary>
		internal void SavePriceListCopy(int srcPriceListId, ConfigPriceList copy)
		{
			using (var conn = new OleDbConnection(this.ConnectionString))
			{
				conn.Open();
				OleDbTransaction trans = conn.BeginTransaction();

				try
				{
					OleDbCommand cmd = conn.CreateCommand();
					cmd.Transaction = trans;

					// We must insert the price list record before attempting to
					// insert any price list items because of FK constraints.
					this.InsertPriceList(cmd, copy);

					this.CopyPriceListItems(cmd, srcPriceListId, copy.PriceListID.Value);

					// Only copy the optional price list property values if any
					// exist for this price list.
					var priceListPropIds = this.GetPriceListPropColumns();
					if (priceListPropIds.Any())
					{
						this.CopyPriceListProps(cmd, srcPriceListId, copy.PriceListID.Value, priceListPropIds);
					}

					trans.Commit();
				}
				catch (OleDbException ex)
				{
					if (trans != null && trans.Connection != null)
					{
						trans.Rollback();
					}

					Log.WriteException(ex);
					throw;
				}
			}
		}

		/// <summary>
		/// The list must arrive without an id; InsertPriceList supplies it, and the items are then
		/// inserted under that id in the same transaction.
		/// </summary>
		internal void SaveNewPriceList(ConfigPriceList priceList, IEnumerable<ConfigPriceListItem> priceListItems)
		{
			if (priceList.PriceListID.HasValue)
			{
				throw new ArgumentException("PriceListID should be null when saving a new price list.", "priceList");
			}

			// Get the list of price list-specific properties, if any are defined.
			var priceListPropNames = this.GetAssignedPriceListSpecificProps()
				.Select(p => p.PropertyName).ToList();

			using (var conn = new OleDbConnection(this.ConnectionString))
			{
				conn.Open();
				var trans = conn.BeginTransaction();

				try
				{
					var cmd = conn.CreateCommand();
					cmd.Transaction = trans;

					this.InsertPriceList(cmd, priceList);
					saveNewPriceListItems(cmd, priceList.PriceListID.Value, priceListItems, priceListPropNames);

					trans.Commit();
				}
				catch (OleDbException ex)
				{
					if (trans != null && trans.Connection != null)
					{
						trans.Rollback();
					}

					Log.WriteException(ex);
					throw;
				}
			}
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Each item must arrive with a null id. It gets a new Guid and the new list id before
		/// insertion, and these changes stay on the caller's objects even if the transaction later
		/// rolls back.
		/// </summary>
		private void saveNewPriceListItems(OleDbCommand cmd, int priceListID,
			IEnumerable<ConfigPriceListItem> priceListItems, List<string> priceListPropNames)
		{
			foreach (var item in priceListItems)
			{
				if (item.PriceListItemID != null)
				{
					throw new ArgumentException("All PriceListItemIDs should be null when saving new price list items.", "priceListItems");
				}
				item.PriceListItemID = Guid.NewGuid();
				item.PriceListID = priceListID;

				this.InsertPriceListItem(cmd, item);

				// Reads the cached field directly, so it depends on
				// GetAssignedPriceListSpecificProps having run first, as it does in
				// SaveNewPriceList.
				if (this._priceListSpecificProps.Any() && item.PriceListProps.Any(p => p.Value != null))
				{
					// Price list specific properties may exist for the item, but no PriceListItemProps
					// records may exist yet, since it is a new record.
					this.InsertPriceListProps(cmd, item, priceListPropNames);
				}
			}
		}

		#endregion

		#region Static Methods
		/// <summary>
		/// The "0000" format pads to at least four digits without truncating: 7 gives
		/// "price0007_PriceExt", 12345 gives "price12345_PriceExt", and the default 0 gives
		/// "price0000_PriceExt".
		/// </summary>
		public static string GetPriceListPropTableName(int publishSetId = 0)
		{
			return String.Format(
				"price{0:0000}_PriceExt", publishSetId);
		}
		#endregion

		#region Price List Prop Table Helpers

		/// <summary>
		/// The key columns of the props table; IsPriceListPropKeyColumn compares with default
		/// string equality, so a name differing only in case does not match.
		/// </summary>
		private static readonly string[] _priceListPropKeyColumns =
			{ "PriceListItemID", "PriceListID" };

		public static IEnumerable<string> GetPriceListPropKeyColumns()
		{
			return _priceListPropKeyColumns;
		}

		protected static bool IsPriceListPropKeyColumn(string columnName)
		{
			return _priceListPropKeyColumns.Contains(columnName);
		}
		#endregion

		#region Assigned Price List Props
		/// <summary>
		/// Null means not yet loaded; an empty array means loaded with no properties, and it stays
		/// cached.
		/// </summary>
		private ConfigPropertyInfo[] _priceListSpecificProps;

		internal ConfigPropertyInfo[] GetAssignedPriceListSpecificProps()
		{
			return this._priceListSpecificProps ??
				(_priceListSpecificProps = QueryAssignedPriceListSpecificProps().ToArray());
		}

		/// <summary>
		/// Forces the next GetAssignedPriceListSpecificProps call to query again, for use after
		/// property assignments change.
		/// </summary>
		internal void ClearAssignedPriceListSpecificPropCache()
		{
			this._priceListSpecificProps = null;
		}
		#endregion

		#region Price List Prop Table Schema

		/// <summary>
		/// When the table is missing it is created from propIds, which may be null. When it exists,
		/// only absent columns are added, and a null or empty propIds leaves it unchanged.
		/// </summary>
		public void CheckPriceListPropSchema(List<string> propIds = null)
		{
			// Create the PriceListItemProps table, if it does not exist.
			if (!this.PriceListPropTableExists())
			{
				CreatePriceListPropTable(propIds);
			}
			else if (propIds != null && propIds.Any())
			{
				// If propIds were passed, make sure that all propIds have been added
				// as columns to the price list props table.
				this.CreateMissingPriceListPropColumns(propIds);
			}
		}

		protected void CreateMissingPriceListPropColumns(List<string> propIds)
		{
			var propColumns = this.GetPriceListPropColumns();
			// Except is a set difference, so duplicates collapse: propIds [A, B, B] with existing
			// columns [A] yields [B], and only B is added.
			var missingPropIds = propIds.Except(propColumns).ToList();

			if (missingPropIds.Any())
			{
				this.AddPriceListPropColumns(missingPropIds);
			}
		}
		#endregion
	}
}
