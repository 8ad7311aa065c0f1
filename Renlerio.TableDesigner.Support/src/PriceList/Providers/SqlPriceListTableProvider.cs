/*
 * Reads and writes price lists, their items, per-item property values and the publish set's
 * default price list in a SQL Server database over OLE DB, always scoped to the publish set
 * resolved at construction. Most methods open a connection of their own for each call. The
 * protected Insert, Update, Delete and Copy methods instead run on a command, and any transaction,
 * that the caller supplies. OLE DB binds "?" placeholders by position, so each method adds its
 * parameters in exactly the order the SqlPriceListGenerator statement expects; the parameter names
 * are only labels. The per-publish-set property table is changed with plain DDL, and several
 * readers are iterators whose connection stays open until enumeration ends.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using Renlerio.Common;
using Renlerio.Common.Identity;
using Renlerio.Common.Utility;
using Renlerio.DesignCenter.Common.Data;
using Renlerio.TableDesigner.Support.DatabaseHelpers;
using Renlerio.TableDesigner.Support.Model;
using Renlerio.TableDesigner.Support.PriceList.Model;
using Renlerio.TableDesigner.Support.Providers;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;

namespace Renlerio.TableDesigner.Support.PriceList.Providers
{
    /// <summary>
    /// Price list provider for a SQL Server design database, the twin of
    /// <see cref="MdbPriceListTableProvider"/>. Every call opens its own OleDbConnection and runs
    /// the statements of <see cref="SqlPriceListGenerator"/> (positional "?" parameters, bound in
    /// the order of their placeholders); schema changes to the per-publish-set property table are
    /// plain DDL on the same connection. Every query is scoped to the publish set resolved at
    /// construction.
    /// </summary>
    public sealed class SqlPriceListTableProvider : PriceListTableProviderBase
    {
        /// <summary>
        /// Schema that qualifies the per-publish-set property table in the generated DDL and DML.
        /// </summary>
        private const string SchemaName = "dbo";

        internal SqlPriceListTableProvider(PublishSetIdentifier pubSetId, string connectionString)
            : base(pubSetId, connectionString)
        {
        }

        /// <summary>
        /// Resolves the publish set from its Guid through SqlCommon before the object exists, so
        /// every later query uses the resolved identifier.
        /// </summary>
        public SqlPriceListTableProvider(Guid publishSetGuid, string connectionString)
            : this(SqlCommon.ResolvePubSetId(publishSetGuid, connectionString), connectionString)
        {
        }

        /// <summary>
        /// Same as the Guid constructor, but it resolves the publish set from its numeric id.
        /// </summary>
        public SqlPriceListTableProvider(int publishSetId, string connectionString)
            : this(SqlCommon.ResolvePubSetId(publishSetId, connectionString), connectionString)
        {
        }

        #region Price Lists

        /// <summary>
        /// With no name, ReadPriceLists adds no name condition, so this returns every list of the
        /// publish set.
        /// </summary>
        internal override List<ConfigPriceList> GetPriceLists()
        {
            return ReadPriceLists();
        }

        protected override List<ConfigPriceList> ReadPriceLists(string name = null)
        {
            var ret = new List<ConfigPriceList>();

            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();

                var cmd = dbconn.CreateCommand();
                // The generator adds a name condition only when a name is passed. The parameters
                // below must follow in that order: publish set first, then the name.
                cmd.CommandText = SqlPriceListGenerator.GetPriceListMaster(name != null);
                cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
                if (name != null)
                    cmd.Parameters.AddWithValue("@name", name);

                using (var dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        // Columns 0 to 10 are the common master columns. This query adds base
                        // currency, discount and markup as text at 11 to 13.
                        var item = readPriceListMaster(dr);
                        item.BaseCurrency = dr.IsDBNull(11) ? null : dr.GetString(11);
                        item.DiscountPct = dr.IsDBNull(12) ? null : dr.GetString(12);
                        item.MarkupPct = dr.IsDBNull(13) ? null : dr.GetString(13);
                        ret.Add(item);
                    }
                }
            }
            // Empty when the publish set has no lists, or when no list has the given name.
            return ret;
        }

        /// <summary>
        /// The first eleven columns of CT_PriceListMaster, in the order both master queries select
        /// them.
        /// </summary>
        private static ConfigPriceList readPriceListMaster(OleDbDataReader dr)
        {
            // A NULL Behavior becomes 0 and a NULL IsEnabled counts as enabled. Behavior goes
            // through Convert.ToInt32, so any integer column type maps onto the enum.
            return new ConfigPriceList
            {
                PublishSetID = dr.GetInt32(0),
                PriceListID = dr.GetInt32(1),
                Name = dr.GetString(2),
                HostPriceListID = dr.IsDBNull(3) ? null : dr.GetString(3),
                Description = dr.IsDBNull(4) ? null : dr.GetString(4),
                EffectiveDate = !dr.IsDBNull(5) ? dr.GetDateTime(5) : (DateTime?)null,
                ExpirationDate = !dr.IsDBNull(6) ? dr.GetDateTime(6) : (DateTime?)null,
                Behavior = dr.IsDBNull(7) ? 0 : (PriceListBehavior)Convert.ToInt32(dr.GetValue(7)),
                IsEnabled = dr.IsDBNull(8) || dr.GetBoolean(8),
                Format = dr.IsDBNull(9) ? null : dr.GetString(9),
                FormatDescriptor = dr.IsDBNull(10) ? null : dr.GetString(10)
            };
        }

        /// <summary>
        /// Runs on the caller's command and transaction. The statement ends in SELECT
        /// Scope_Identity(), so the new id comes back from the same call.
        /// </summary>
        protected override void InsertPriceList(OleDbCommand cmd, ConfigPriceList priceList)
        {
            cmd.CommandText = SqlPriceListGenerator.InsertPriceList();

            // Clearing drops parameters left on the shared command by an earlier statement; they
            // would otherwise shift every positional binding.
            cmd.Parameters.Clear();
            addPriceListValues(cmd, priceList);
            // ExecuteScalar returns the value of the trailing SELECT, and that id is written back
            // into the passed object.
            priceList.PriceListID = Convert.ToInt32(cmd.ExecuteScalar());
        }

        /// <summary>
        /// The SET/VALUES part shared by insert and update, from the publish set to the markup. A
        /// missing effective date becomes today; dates are stored without their time.
        /// </summary>
        private void addPriceListValues(OleDbCommand cmd, ConfigPriceList priceList)
        {
            // This sequence must match the column order of both the INSERT column list and the
            // UPDATE SET list, because the binding is positional.
            cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
            cmd.Parameters.AddWithValue("@name", priceList.Name);
            cmd.Parameters.AddWithValue("@hostPriceListId", priceList.HostPriceListID ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("@description", priceList.Description ?? (object)DBNull.Value);
            // Example: an effective date at 2 p.m. is stored as midnight of the same day; with no
            // date set, today at midnight is stored.
            cmd.Parameters.AddWithValue("@effectiveDate", priceList.EffectiveDate.HasValue ? priceList.EffectiveDate.Value.Date : DateTime.Now.Date);
            cmd.Parameters.AddWithValue("@expirationDate", priceList.ExpirationDate.HasValue ? (object)priceList.ExpirationDate.Value.Date : DBNull.Value);
            cmd.Parameters.AddWithValue("@behavior", (int)priceList.Behavior);
            // The Boolean is bound as it is; unlike the reader, no NULL is ever written here.
            cmd.Parameters.AddWithValue("@isEnabled", priceList.IsEnabled);
            cmd.Parameters.AddWithValue("@format", priceList.Format ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("@formatDescriptor", priceList.FormatDescriptor ?? (object)DBNull.Value);
            // Base currency, discount and markup are strings on the model and are stored as text
            // or NULL.
            cmd.Parameters.AddWithValue("@baseCurrency", priceList.BaseCurrency ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("@discountPct", priceList.DiscountPct ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("@markupPct", priceList.MarkupPct ?? (object)DBNull.Value);
        }

        /// <summary>
        /// Removes the price list and, in the same transaction, every default (model, series,
        /// publish set) that names it. As in the Access twin, the defaults are matched on the
        /// list's string Id and the record on its numeric PriceListID.
        /// </summary>
        internal override void DeletePriceList(ConfigPriceList priceList)
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();
                // Both statements share this transaction, so the defaults are cleared only when
                // the list row is also deleted, and a failure in either undoes both.
                OleDbTransaction trans = dbconn.BeginTransaction();
                try
                {
                    var cmd = dbconn.CreateCommand();
                    cmd.Transaction = trans;

                    cmd.CommandText = SqlPriceListGenerator.DeletePriceList();
                    // PriceListID.Value throws when the list has no numeric id, so the list must
                    // already be saved.
                    cmd.Parameters.AddWithValue("@priceListId", priceList.PriceListID.Value);
                    cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
                    cmd.ExecuteNonQuery();

                    // Three UPDATEs in one batch, each with its own publish set and list id pair.
                    cmd.CommandText = SqlPriceListGenerator.RemoveListFromDefaults();
                    cmd.Parameters.Clear();
                    // Six parameters, two per UPDATE: the publish set and then the list id,
                    // repeated for each of the three statements.
                    for (int i = 0; i < 3; i++)
                    {
                        cmd.Parameters.AddWithValue("@publishSetId" + i, PublishSetIdent.PublishSetId);
                        cmd.Parameters.AddWithValue("@priceListId" + i, priceList.Id);
                    }
                    cmd.ExecuteNonQuery();

                    trans.Commit();
                }
                catch (OleDbException dbex)
                {
                    // Rolls back only while the transaction still has a connection. The exception
                    // is then logged and rethrown unchanged; only OleDbException is caught here.
                    if (trans != null && trans.Connection != null)
                        trans.Rollback();

                    Log.WriteException(dbex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs on a connection of its own without a transaction; a single UPDATE needs none.
        /// </summary>
        internal override void UpdatePriceList(ConfigPriceList pricelist)
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();
                try
                {
                    OleDbCommand cmd = dbconn.CreateCommand();
                    cmd.CommandText = SqlPriceListGenerator.UpdatePriceList();

                    addPriceListValues(cmd, pricelist);
                    // The WHERE clause follows the SET list.
                    cmd.Parameters.AddWithValue("@priceListId", pricelist.PriceListID);
                    cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
                    cmd.ExecuteNonQuery();
                }
                catch (OleDbException dbex)
                {
                    Log.WriteException(dbex);
                    throw;
                }
            }
        }

        #endregion

        #region Price List Items

        /// <summary>
        /// Every option of the publish set with its price in the list (if any) and the values of
        /// every price-list-specific property assigned. The generated statement names its list and
        /// publish set as T-SQL variables, declared here from parameters; the filters restrict the
        /// rows by field value (a series or model filter also keeps the 'All' rows).
        /// </summary>
        internal override List<ConfigPriceListItem> GetPriceListItems(int priceListId, TableViewFilter[] idFilters = null)
        {
            // Property names are read first, on a separate query. They shape both the generated
            // SELECT and the columns read from each row.
            var ret = new List<ConfigPriceListItem>();

            List<string> priceListPropIds =
                GetAssignedPriceListSpecificProps()
                    .Select(p => p.PropertyName)
                    .ToList();

            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();

                var cmd = dbconn.CreateCommand();
                // These two bind the DECLARE placeholders at the head of the statement, so they
                // must come before any filter parameter.
                cmd.Parameters.AddWithValue("@publishSetID", PublishSetIdent.PublishSetId);
                cmd.Parameters.AddWithValue("@priceListID", priceListId);

                var conditions = new List<string>();
                // Null filters and filters without a field name or a value are skipped. Each
                // remaining filter adds one condition and exactly one "?" parameter, so conditions
                // and parameters stay in step.
                foreach (var filter in (idFilters ?? new TableViewFilter[0]).Where(f => f != null && !string.IsNullOrEmpty(f.FieldName) && !string.IsNullOrEmpty(f.ValueText)))
                {
                    string column = "items." + filter.FieldName.GetSqlQuotedName();
                    // Example: a SeriesID filter of S1 becomes "(column = ? OR column = 'All')",
                    // so rows assigned to every series stay visible. Any other field matches the
                    // value exactly.
                    bool orAll = filter.FieldName == "SeriesID" || filter.FieldName == "ModelID";
                    conditions.Add(orAll ? "(" + column + " = ? OR " + column + " = 'All')" : column + " = ?");
                    // The name suffix only keeps the names distinct; the position after the two
                    // DECLARE values is what binds it.
                    cmd.Parameters.AddWithValue("@filter" + conditions.Count, filter.ValueText);
                }

                // The generated query is wrapped as a derived table named items so that the WHERE
                // conditions can refer to its columns by name.
                cmd.CommandText = "DECLARE @publishSetID int = ?; DECLARE @priceListID int = ?;\r\n"
                    + "SELECT * FROM (" + SqlPriceListGenerator.GetPriceListItems(PublishSetIdent.PublishSetId, priceListPropIds) + ") items"
                    + (conditions.Count > 0 ? " WHERE " + string.Join(" AND ", conditions) : string.Empty);

                using (OleDbDataReader dr = cmd.ExecuteReader())
                {
                    // Ordinals are looked up once per reader by property name. GetOrdinal throws
                    // if the query returns no column of that name.
                    var columnOrdinalsByPropertyName = priceListPropIds.ToDictionary(p => p, dr.GetOrdinal);

                    while (dr.Read())
                    {
                        var item = readPriceListItem(dr);
                        foreach (string p in priceListPropIds)
                        {
                            int columnOrdinal = columnOrdinalsByPropertyName[p];
                            // Every property value is kept as text, or null for NULL, whatever the
                            // column's type.
                            item.PriceListProps[p] = dr.IsDBNull(columnOrdinal) ? null : Convert.ToString(dr.GetValue(columnOrdinal));
                        }

                        ret.Add(item);
                    }
                }
            }
            // Empty when no option matches; filters joined with AND narrow the rows further.
            return ret;
        }

        /// <summary>
        /// Runs on the caller's command and transaction. The item id is supplied by the caller.
        /// </summary>
        protected override void InsertPriceListItem(OleDbCommand cmd, ConfigPriceListItem item)
        {
            cmd.CommandText = SqlPriceListGenerator.InsertPriceListItem();

            cmd.Parameters.Clear();
            // The item id comes first, ahead of the shared values, matching the INSERT column
            // order; it must already be set on the item.
            cmd.Parameters.AddWithValue("@priceListItemId", item.PriceListItemID);
            addPriceListItemValues(cmd, item);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// The shared values bind the SET list; the item id and publish set then bind the WHERE
        /// clause, in that order.
        /// </summary>
        protected override void UpdatePriceListItem(OleDbCommand cmd, ConfigPriceListItem item)
        {
            cmd.CommandText = SqlPriceListGenerator.UpdatePriceListItem();

            cmd.Parameters.Clear();
            addPriceListItemValues(cmd, item);
            cmd.Parameters.AddWithValue("@priceListItemId", item.PriceListItemID);
            cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// The item's values from the publish set to the markup, stamped with the current user (at
        /// most 50 characters; none is NULL) and time. A missing effective date becomes today.
        /// </summary>
        private void addPriceListItemValues(OleDbCommand cmd, ConfigPriceListItem item)
        {
            // The order, publish set through markup with modified by and modified on between price
            // and discount, is the column order both item statements expect.
            cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
            cmd.Parameters.AddWithValue("@priceListId", item.PriceListID);
            cmd.Parameters.AddWithValue("@seriesId", item.SeriesID);
            cmd.Parameters.AddWithValue("@modelId", item.ModelID);
            cmd.Parameters.AddWithValue("@optionId", item.OptionID);
            // A null category is stored as NULL.
            cmd.Parameters.AddWithValue("@catId", item.CatID != null ? (object)item.CatID : DBNull.Value);
            cmd.Parameters.AddWithValue("@effectiveDate", item.EffectiveDate.HasValue ? item.EffectiveDate.Value.Date : DateTime.Now.Date);
            // A missing price is stored as NULL rather than zero, so the row exists but has no
            // price.
            cmd.Parameters.AddWithValue("@price", item.Price.HasValue ? (object)item.Price.Value : DBNull.Value);

            string user = IdentityUtil.GetCurrentUserName();
            cmd.Parameters.AddWithValue("@modifiedBy", !string.IsNullOrEmpty(user) ? user.Left(50) : (object)DBNull.Value);
            cmd.Parameters.AddWithValue("@modifiedOn", DbUtil.ParameterizeDateTime(DateTime.Now, false));
            cmd.Parameters.AddWithValue("@discountPct", item.DiscountPct.HasValue ? (object)item.DiscountPct.Value : DBNull.Value);
            cmd.Parameters.AddWithValue("@markupPct", item.MarkupPct.HasValue ? (object)item.MarkupPct.Value : DBNull.Value);
        }

        /// <summary>
        /// Matches on the item id within the publish set; only the item row is removed here.
        /// </summary>
        protected override void DeletePriceListItem(OleDbCommand cmd, ConfigPriceListItem item)
        {
            cmd.CommandText = SqlPriceListGenerator.DeletePriceListItem();

            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@priceListItemId", item.PriceListItemID);
            cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
            cmd.ExecuteNonQuery();
        }

        protected override void InsertPriceListProps(OleDbCommand cmd, ConfigPriceListItem item, List<string> priceListPropNames)
        {
            cmd.CommandText = SqlPriceListGenerator.InsertPriceListProps(SchemaName, PublishSetIdent.PublishSetId, priceListPropNames);

            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@priceListItemId", item.PriceListItemID);
            cmd.Parameters.AddWithValue("@priceListId", item.PriceListID);
            for (int idx = 0; idx < priceListPropNames.Count; idx++)
                cmd.Parameters.AddWithValue("@prop" + idx, item.PriceListProps[priceListPropNames[idx]] ?? (object)DBNull.Value);

            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns the number of rows changed: 0 means the item has no property row yet.
        /// </summary>
        protected override int UpdatePriceListProps(OleDbCommand cmd, ConfigPriceListItem item, List<string> priceListPropNames)
        {
            // The property values come first for the SET list and the two ids last for the WHERE
            // clause, the reverse of the insert's order.
            cmd.CommandText = SqlPriceListGenerator.UpdatePriceListProps(SchemaName, PublishSetIdent.PublishSetId, priceListPropNames);

            cmd.Parameters.Clear();
            for (int idx = 0; idx < priceListPropNames.Count; idx++)
                cmd.Parameters.AddWithValue("@prop" + idx, item.PriceListProps[priceListPropNames[idx]] ?? (object)DBNull.Value);

            // Item id before list id, in the order of the WHERE clause.
            cmd.Parameters.AddWithValue("@priceListItemId", item.PriceListItemID);
            cmd.Parameters.AddWithValue("@priceListId", item.PriceListID);
            return cmd.ExecuteNonQuery();
        }

        protected override void DeletePriceListProps(OleDbCommand cmd, ConfigPriceListItem item)
        {
            cmd.CommandText = SqlPriceListGenerator.DeletePriceListProps(SchemaName, PublishSetIdent.PublishSetId);

            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@priceListItemId", item.PriceListItemID);
            // Removes the property row of the item within its list.
            cmd.Parameters.AddWithValue("@priceListId", item.PriceListID);
            cmd.ExecuteNonQuery();
        }

        #endregion

        #region Price List Option Associations

        /// <summary>
        /// Every price list of the publish set, each with whether it prices the option for the
        /// model.
        /// </summary>
        internal override List<PriceListOptionAssociation> GetPriceListOptionAssociations(string modelId, string optionId)
        {
            var associations = new List<PriceListOptionAssociation>();

            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();
                try
                {
                    OleDbCommand cmd = dbconn.CreateCommand();
                    cmd.CommandText = SqlPriceListGenerator.GetPriceListOptionAssociations();

                    // The model and option come first, then the publish set twice, because the
                    // statement uses it in two places; both take the same value.
                    cmd.Parameters.AddWithValue("@modelId", modelId);
                    cmd.Parameters.AddWithValue("@optionId", optionId);
                    cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
                    cmd.Parameters.AddWithValue("@publishSetId2", PublishSetIdent.PublishSetId);

                    using (OleDbDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            // Columns 0 to 10 are the price list master columns. Column 11 is an
                            // integer flag, and any nonzero value means the list prices the
                            // option.
                            var pricelist = readPriceListMaster(dr);
                            associations.Add(new PriceListOptionAssociation
                            {
                                PriceListId = pricelist.PriceListID.Value,
                                PriceListName = pricelist.Name,
                                HasOption = Convert.ToBoolean(dr.GetInt32(11)),
                                PriceList = pricelist
                            });
                        }
                    }
                }
                catch (OleDbException dbex)
                {
                    Log.WriteException(dbex);
                    throw;
                }
            }

            return associations;
        }

        #endregion

        #region Configurator Settings (Default Price List)

        /// <summary>
        /// The stored default is text; NULL or text that is not an integer gives null.
        /// </summary>
        internal override int? GetGlobalDefaultPriceListId()
        {
            object value = readGlobalDefaultPriceList();

            int priceListId;
            // Example: a stored "12" gives 12; a stored "Retail" or NULL gives null.
            return value == null || !int.TryParse(Convert.ToString(value), out priceListId) ? default(int?) : priceListId;
        }

        /// <summary>
        /// The stored default is either a price list id, resolved here to the list's name, or a
        /// name, returned as it is.
        /// </summary>
        internal override string GetGlobalDefaultPriceListName()
        {
            object value = readGlobalDefaultPriceList();
            if (value == null)
                return null;

            int priceListId;
            // Example: a stored "Retail" is returned as it is without a second query. A stored
            // "12" is looked up as list 12 of the publish set.
            if (!int.TryParse(Convert.ToString(value), out priceListId))
                return Convert.ToString(value);

            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();
                try
                {
                    OleDbCommand cmd = dbconn.CreateCommand();
                    cmd.CommandText = SqlPriceListGenerator.GetGlobalPriceListName();
                    cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
                    cmd.Parameters.AddWithValue("@priceListId", priceListId);
                    var name = cmd.ExecuteScalar();

                    // Null when no list with that id exists or its name is NULL.
                    return name == null || name == DBNull.Value ? null : (string)name;
                }
                catch (OleDbException dbex)
                {
                    Log.WriteException(dbex);
                    throw;
                }
            }
        }

        /// <summary>The publish set's DefaultPriceList, or null when it has none.</summary>
        private object readGlobalDefaultPriceList()
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();
                try
                {
                    OleDbCommand cmd = dbconn.CreateCommand();
                    cmd.CommandText = SqlPriceListGenerator.GetGlobalDefaultPriceListId();
                    cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
                    var value = cmd.ExecuteScalar();

                    // ExecuteScalar gives null when no row matches and DBNull for a NULL column;
                    // both come back as null.
                    return value == DBNull.Value ? null : value;
                }
                catch (OleDbException dbex)
                {
                    Log.WriteException(dbex);
                    throw;
                }
            }
        }

        /// <summary>
        /// The id written here is the value that both readers above parse back as an integer.
        /// </summary>
        internal override void UpdateDefaultPriceList(int priceListId)
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();
                try
                {
                    OleDbCommand cmd = dbconn.CreateCommand();
                    cmd.CommandText = SqlPriceListGenerator.UpdateDefaultPriceList();

                    // The new default comes first and the publish set second, matching SET before
                    // WHERE.
                    cmd.Parameters.AddWithValue("@defaultPriceListId", priceListId);
                    cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
                    cmd.ExecuteNonQuery();
                }
                catch (OleDbException dbex)
                {
                    Log.WriteException(dbex);
                    throw;
                }
            }
        }

        #endregion

        #region Copy

        /// <summary>
        /// Copies every item of the source list to the new list in one statement; each copy gets a
        /// new id and the current time and user.
        /// </summary>
        protected override void CopyPriceListItems(OleDbCommand cmd, int srcPriceListId, int newPriceListId)
        {
            // Parameters follow the statement's order: the new list, the time, the user, then the
            // publish set and the source list.
            cmd.CommandText = SqlPriceListGenerator.CopyPriceListItems();

            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@newPriceListId", newPriceListId);
            cmd.Parameters.AddWithValue("@modifiedOn", DbUtil.ParameterizeDateTime(DateTime.Now, false));
            string user = IdentityUtil.GetCurrentUserName();
            // Both the item copy and the item insert stamp the user in the same way.
            cmd.Parameters.AddWithValue("@modifiedBy", !string.IsNullOrEmpty(user) ? user.Left(50) : (object)DBNull.Value);
            cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
            cmd.Parameters.AddWithValue("@srcPriceListId", srcPriceListId);

            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// The ids and property names are part of the generated statement; it has no parameters.
        /// Runs after <see cref="CopyPriceListItems"/>, whose new rows it links to.
        /// </summary>
        protected override void CopyPriceListProps(OleDbCommand cmd, int srcPriceListId, int newPriceListId, List<string> priceListPropIds)
        {
            cmd.CommandText = SqlPriceListGenerator.CopyPriceListProps(SchemaName, PublishSetIdent.PublishSetId, srcPriceListId, newPriceListId, priceListPropIds);

            // Clearing removes the item copy's parameters, which would otherwise be sent with this
            // statement, which has none.
            cmd.Parameters.Clear();
            cmd.ExecuteNonQuery();
        }

        #endregion

        #region Pricing

        /// <summary>
        /// The newest stored item of the list for the model and option that is in effect on
        /// asOfDate; failing that, the option as the model offers it, without a price. Null when
        /// neither exists.
        /// </summary>
        internal override ConfigPriceListItem GetEffectivePrice(DateTime asOfDate, int priceListId, string modelId, string optionId)
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();
                var cmd = dbconn.CreateCommand();
                // First query: a stored item, with asOfDate bound last.
                cmd.CommandText = SqlPriceListGenerator.GetActualEffectivePrice();
                cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
                cmd.Parameters.AddWithValue("@priceListId", priceListId);
                cmd.Parameters.AddWithValue("@modelId", modelId);
                cmd.Parameters.AddWithValue("@optionId", optionId);
                cmd.Parameters.AddWithValue("@asOfDate", DbUtil.ParameterizeDateTime(asOfDate, false));

                using (OleDbDataReader dr = cmd.ExecuteReader())
                {
                    // Returning inside the usings still closes the reader and connection.
                    if (dr.Read())
                        return readPriceListItem(dr);
                }

                // Fallback when no stored item is in effect. The second query builds the row from
                // the model's option, so its price columns are NULL, and its parameters begin with
                // the price list, not the publish set.
                cmd.Parameters.Clear();
                cmd.CommandText = SqlPriceListGenerator.GetVirtualEffectivePrice();
                cmd.Parameters.AddWithValue("@priceListId", priceListId);
                cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
                cmd.Parameters.AddWithValue("@modelId", modelId);
                cmd.Parameters.AddWithValue("@optionId", optionId);

                using (OleDbDataReader dr = cmd.ExecuteReader())
                {
                    if (dr.Read())
                        return readPriceListItem(dr);
                }
            }

            // Reached only when the model does not offer the option in this publish set.
            return null;
        }

        /// <summary>
        /// Maps the seventeen item columns that the item and pricing queries select, in order.
        /// </summary>
        private static ConfigPriceListItem readPriceListItem(OleDbDataReader dr)
        {
            // Item id, effective date, price, modifier, modification time, discount and markup may
            // be NULL. The ids, category, assign level, description and source type are read
            // without a NULL check, so every query that uses this mapper must return them
            // non-NULL. PriceListID and OptionSeqNo go through Convert, so any numeric column type
            // is accepted.
            return new ConfigPriceListItem
            {
                PriceListItemID = !dr.IsDBNull(0) ? dr.GetGuid(0) : (Guid?)null,
                PublishSetID = dr.GetInt32(1),
                PriceListID = Convert.ToInt32(dr.GetValue(2)),
                SeriesID = dr.GetString(3),
                ModelID = dr.GetString(4),
                OptionID = dr.GetString(5),
                CatID = dr.GetString(6),
                EffectiveDate = !dr.IsDBNull(7) ? dr.GetDateTime(7) : (DateTime?)null,
                Price = !dr.IsDBNull(8) ? Convert.ToDecimal(dr.GetValue(8)) : (decimal?)null,
                ModifiedBy = dr.IsDBNull(9) ? null : dr.GetString(9),
                ModifiedOn = !dr.IsDBNull(10) ? dr.GetDateTime(10) : (DateTime?)null,
                AssignLevel = dr.GetString(11),
                OptionDescription = dr.GetString(12),
                OptionSeqNo = Convert.ToInt32(dr.GetValue(13)),
                SourceType = dr.GetString(14),
                DiscountPct = !dr.IsDBNull(15) ? Convert.ToDecimal(dr.GetValue(15)) : (decimal?)null,
                MarkupPct = !dr.IsDBNull(16) ? Convert.ToDecimal(dr.GetValue(16)) : (decimal?)null
            };
        }

        #endregion

        #region Queries

        internal override string GetModelDescription(string modelId)
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();
                try
                {
                    OleDbCommand cmd = dbconn.CreateCommand();
                    cmd.CommandText = SqlPriceListGenerator.GetModelDescription();
                    cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
                    cmd.Parameters.AddWithValue("@modelId", modelId);
                    var value = cmd.ExecuteScalar();
                    // Null when the model is not in the publish set or has no description.
                    return value == null || value == DBNull.Value ? null : (string)value;
                }
                catch (OleDbException dbex)
                {
                    Log.WriteException(dbex);
                    throw;
                }
            }
        }

        /// <summary>
        /// The inbound property ids of both inbound tables as "[MPC.&lt;PropID&gt;]", optionally
        /// only those of one data type.
        /// </summary>
        public override List<string> EnumInboundProperties(string dataType = null)
        {
            var propNames = new List<string>();

            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();
                try
                {
                    OleDbCommand cmd = dbconn.CreateCommand();
                    // The same filter text is added to both halves of the UNION. With a data type
                    // there are therefore two "?" placeholders, bound below one after the other.
                    string filter = (dataType != null) ? " WHERE DataType = ?" : null;
                    // UNION also removes duplicates, so a property found in both tables appears
                    // once.
                    cmd.CommandText = $"SELECT '[MPC.' + PropID + ']' FROM dbo.CT_MappedInboundProp{filter} UNION SELECT '[MPC.' + PropID + ']' FROM dbo.CT_ModelInboundProp{filter}";
                    if (dataType != null)
                    {
                        cmd.Parameters.AddWithValue("@dataType1", dataType);
                        cmd.Parameters.AddWithValue("@dataType2", dataType);
                    }

                    using (OleDbDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                            propNames.Add(dr.GetString(0));
                    }
                }
                catch (OleDbException dbex)
                {
                    Log.WriteException(dbex);
                    throw;
                }
            }

            return propNames;
        }

        internal override bool PriceListItemExists(int priceListId, string seriesId, string modelId, string optionId, DateTime effectiveDate)
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();
                var cmd = dbconn.CreateCommand();
                cmd.CommandText = SqlPriceListGenerator.GetPriceListItemRecordCount();
                cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
                cmd.Parameters.AddWithValue("@priceListId", priceListId);
                cmd.Parameters.AddWithValue("@seriesId", seriesId);
                cmd.Parameters.AddWithValue("@modelId", modelId);
                cmd.Parameters.AddWithValue("@optionId", optionId);
                cmd.Parameters.AddWithValue("@effectiveDate", effectiveDate);
                // Any count above zero means an item with exactly these keys and this date already
                // exists. effectiveDate is bound as given, including its time.
                return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// The stored items of the list only (no options without a price), with their property
        /// values; discount and markup are at ordinals 11 and 12.
        /// </summary>
        internal override List<ConfigPriceListItem> GetActualPriceListItems(int priceListId)
        {
            var ret = new List<ConfigPriceListItem>();

            List<string> priceListPropIds =
                GetAssignedPriceListSpecificProps()
                    .Select(p => p.PropertyName)
                    .ToList();

            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();

                var cmd = dbconn.CreateCommand();
                int publishSetId = PublishSetIdent.PublishSetId;
                // The generated statement is used as it is, with the publish set and the list
                // bound to its placeholders in that order.
                cmd.CommandText = SqlPriceListGenerator.GetActualPriceListItems(publishSetId, priceListPropIds);
                cmd.Parameters.AddWithValue("@publishSetID", publishSetId);
                cmd.Parameters.AddWithValue("@priceListID", priceListId);

                using (OleDbDataReader dr = cmd.ExecuteReader())
                {
                    // Property columns are found by name, so their position after the fixed
                    // columns does not matter.
                    var columnOrdinalsByPropertyName = priceListPropIds.ToDictionary(p => p, dr.GetOrdinal);

                    while (dr.Read())
                    {
                        // This query has no assign level, description, sequence or source columns,
                        // so it cannot use readPriceListItem, and those fields stay unset.
                        var item = new ConfigPriceListItem
                        {
                            PriceListItemID = !dr.IsDBNull(0) ? dr.GetGuid(0) : (Guid?)null,
                            PublishSetID = dr.GetInt32(1),
                            PriceListID = dr.GetInt32(2),
                            SeriesID = dr.GetString(3),
                            ModelID = dr.GetString(4),
                            OptionID = dr.GetString(5),
                            CatID = dr.GetString(6),
                            EffectiveDate = !dr.IsDBNull(7) ? dr.GetDateTime(7) : (DateTime?)null,
                            Price = !dr.IsDBNull(8) ? Convert.ToDecimal(dr.GetValue(8)) : (decimal?)null,
                            ModifiedBy = dr.IsDBNull(9) ? null : dr.GetString(9),
                            ModifiedOn = !dr.IsDBNull(10) ? dr.GetDateTime(10) : (DateTime?)null,
                            DiscountPct = !dr.IsDBNull(11) ? Convert.ToDecimal(dr.GetValue(11)) : (decimal?)null,
                            MarkupPct = !dr.IsDBNull(12) ? Convert.ToDecimal(dr.GetValue(12)) : (decimal?)null,
                        };

                        foreach (string p in priceListPropIds)
                        {
                            int columnOrdinal = columnOrdinalsByPropertyName[p];
                            // As in GetPriceListItems, every property value is kept as text, or
                            // null for NULL.
                            item.PriceListProps[p] = dr.IsDBNull(columnOrdinal) ? null : Convert.ToString(dr.GetValue(columnOrdinal));
                        }

                        ret.Add(item);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Iterator: the connection is open while the caller enumerates. The statement names the
        /// publish set as a T-SQL variable, declared here from a parameter.
        /// </summary>
        internal override IEnumerable<string> GetAllPriceListSpecificPropNames()
        {
            // Nothing runs until the caller starts enumerating. Disposing the enumerator early
            // closes the reader and the connection.
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();

                var cmd = dbconn.CreateCommand();
                // The DECLARE provides the @publishSetID variable that the generated text refers
                // to; its "?" takes the single parameter.
                cmd.CommandText = "DECLARE @publishSetID int = ?;" + SqlPriceListGenerator.GetAllPriceListSpecificPropNames(SchemaName);
                cmd.Parameters.AddWithValue("@publishSetID", PublishSetIdent.PublishSetId);

                using (OleDbDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                        yield return dr.GetString(0);
                }
            }
        }

        /// <summary>
        /// Iterator: the connection is open while the caller enumerates. A property without a type
        /// is Text; its format refines the type.
        /// </summary>
        protected override IEnumerable<ConfigPropertyInfo> QueryAssignedPriceListSpecificProps()
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();

                var cmd = dbconn.CreateCommand();
                cmd.CommandText = SqlPriceListGenerator.GetAssignedPriceListSpecificProps(SchemaName);
                // A single publish set parameter; the schema is built into the statement.
                cmd.Parameters.AddWithValue("@publishSetID", PublishSetIdent.PublishSetId);

                using (OleDbDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        yield return new ConfigPropertyInfo
                        {
                            PropertyName = dr.GetString(0),
                            PropertyLabel = dr.IsDBNull(1) ? null : dr.GetString(1),
                            PropertyType = dr.IsDBNull(2) ? ConfigDataType.Text : dr.GetString(2).ToConfigDataType(dr.IsDBNull(3) ? null : dr.GetString(3)),
                            PropertySeqNo = Convert.ToInt32(dr.GetValue(4))
                        };
                    }
                }
            }
        }

        internal override bool PriceListPropTableExists()
        {
            // The table name is derived from the publish set, so each publish set has a table of
            // its own.
            return SqlCommon.TableExists(ConnectionString, GetPriceListPropTableName(PublishSetIdent.PublishSetId));
        }

        /// <summary>
        /// The table has only its key columns when no property ids are given.
        /// </summary>
        protected override void CreatePriceListPropTable(List<string> propIds = null)
        {
            // A null list becomes an empty sequence, so the generator always receives one.
            executeNonQuery(SqlPriceListGenerator.CreatePriceListPropTable(SchemaName, GetPriceListPropTableName(PublishSetIdent.PublishSetId), propIds ?? Enumerable.Empty<string>()));
        }

        /// <summary>The property columns of the table, without its key columns.</summary>
        internal override List<string> GetPriceListPropColumns()
        {
            // IsPriceListPropKeyColumn removes the key columns; the order is whatever SqlCommon
            // returns.
            return SqlCommon.GetTableColumnNames(ConnectionString, GetPriceListPropTableName(PublishSetIdent.PublishSetId))
                .Where(c => !IsPriceListPropKeyColumn(c))
                .ToList();
        }

        internal override bool PriceListPropColumnExists(string propId)
        {
            return SqlCommon.TableColumnExists(ConnectionString, GetPriceListPropTableName(PublishSetIdent.PublishSetId), propId);
        }

        internal override bool IsPriceListPropDefault(string propId)
        {
            // Bound as the publish set and then the property id; any count above zero means true.
            return Convert.ToInt32(executeScalar(SqlPriceListGenerator.CountPriceListPropDefault(SchemaName), PublishSetIdent.PublishSetId, propId)) > 0;
        }

        internal override IEnumerable<string> GetPriceListCatsForProp(string propId)
        {
            // readStrings binds the publish set first and the property id second.
            return readStrings(SqlPriceListGenerator.GetPriceListCatsForProp(SchemaName), propId);
        }

        internal override IEnumerable<string> GetPriceListPropsForCat(string catId)
        {
            return readStrings(SqlPriceListGenerator.GetPriceListPropsForCat(SchemaName), catId);
        }

        /// <summary>The ids of the category's price list items, as text.</summary>
        internal override IEnumerable<string> GetPriceListItemsForCat(string catId)
        {
            // Values are converted with Convert.ToString whatever the column type.
            return readStrings(SqlPriceListGenerator.GetPriceListItemsForCat(), catId);
        }

        internal override int GetPriceListItemsCountForCatAndAssignLevelS(string catId)
        {
            // Bound as the publish set and then the category, like every category query below.
            return Convert.ToInt32(executeScalar(SqlPriceListGenerator.GetPriceListItemCountForCatAndAssignLevelS(), PublishSetIdent.PublishSetId, catId));
        }

        internal override int GetPriceListItemsCountForCatAndAssignLevelM(string catId)
        {
            return Convert.ToInt32(executeScalar(SqlPriceListGenerator.GetPriceListItemCountForCatAndAssignLevelM(), PublishSetIdent.PublishSetId, catId));
        }

        internal override void RemovePriceListItemsForCatAndAssignLevelS(string catId)
        {
            // Each removal runs on a connection of its own without a transaction.
            executeNonQuery(SqlPriceListGenerator.RemovePriceListItemsForCatAndAssignLevelS(), PublishSetIdent.PublishSetId, catId);
        }

        internal override void RemovePriceListItemsForCatAndAssignLevelM(string catId)
        {
            executeNonQuery(SqlPriceListGenerator.RemovePriceListItemsForCatAndAssignLevelM(), PublishSetIdent.PublishSetId, catId);
        }

        internal override void RemovePriceListItemsInvalidForAssignLevelS()
        {
            // Takes only the publish set; the generated statement decides which rows are invalid.
            executeNonQuery(SqlPriceListGenerator.RemovePriceListItemsInvalidForAssignLevelS(), PublishSetIdent.PublishSetId);
        }

        internal override void RemovePriceListItemsInvalidForAssignLevelM()
        {
            executeNonQuery(SqlPriceListGenerator.RemovePriceListItemsInvalidForAssignLevelM(), PublishSetIdent.PublishSetId);
        }

        /// <summary>
        /// Property columns are nvarchar(250) NULL, as the table is created, so every value is
        /// stored as text.
        /// </summary>
        internal override void AddPriceListPropColumn(string propId)
        {
            // Shares the DDL path with AddPriceListPropColumns.
            AddPriceListPropColumns(new List<string> { propId });
        }

        internal override void AddPriceListPropColumns(List<string> propIds)
        {
            // An empty list returns early, because ALTER TABLE ADD with no column definition is
            // not valid SQL.
            if (propIds.Count == 0) return;

            // Example: the ids Color and Size give one statement that adds two columns, each
            // nvarchar(250) NULL, separated by a comma; all names are quoted with
            // GetSqlQuotedName.
            executeNonQuery(string.Format("ALTER TABLE {0}.{1} ADD {2}", SchemaName, GetPriceListPropTableName(PublishSetIdent.PublishSetId).GetSqlQuotedName(),
                string.Join(", ", propIds.Select(p => p.GetSqlQuotedName() + " nvarchar(250) NULL"))));
        }

        /// <summary>
        /// The table and column names are part of the generated statement; the publish set and
        /// category are bound, in that order.
        /// </summary>
        internal override void ClearPriceListPropDataForCategory(string catId, IEnumerable<string> propIds)
        {
            // Only the listed property columns are cleared, and only in the category's rows.
            executeNonQuery(SqlPriceListGenerator.ClearPriceListPropDataForCategory(SchemaName, GetPriceListPropTableName(PublishSetIdent.PublishSetId), propIds), PublishSetIdent.PublishSetId, catId);
        }

        internal override void DeletePriceListPropColumn(string propId)
        {
            // Dropping the column also discards every stored value of that property for the
            // publish set.
            executeNonQuery(string.Format("ALTER TABLE {0}.{1} DROP COLUMN {2}", SchemaName, GetPriceListPropTableName(PublishSetIdent.PublishSetId).GetSqlQuotedName(), propId.GetSqlQuotedName()));
        }

        internal override void DeleteEmptyPriceListPropRows(IEnumerable<string> propIds)
        {
            // No parameters; the table and column names are built into the statement.
            executeNonQuery(SqlPriceListGenerator.DeleteEmptyPriceListPropRows(SchemaName, GetPriceListPropTableName(PublishSetIdent.PublishSetId), propIds));
        }

        internal override void RenamePriceListPropColumn(string oldPropId, string newPropId)
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();
                // SqlGenerator builds the rename command on this connection; the command is
                // disposed after it runs.
                using (var cmd = SqlGenerator.GetCommand_RenameColumn(dbconn, SchemaName, GetPriceListPropTableName(PublishSetIdent.PublishSetId), oldPropId, newPropId))
                    cmd.ExecuteNonQuery();
            }
        }

        #endregion

        #region Helpers

        /// <summary>Runs a statement whose "?" placeholders take the values in order.</summary>
        private void executeNonQuery(string sql, params object[] values)
        {
            // Each call opens and closes its own connection, so statements run through these
            // helpers are never grouped in one transaction.
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();
                using (var cmd = createCommand(dbconn, sql, values))
                    cmd.ExecuteNonQuery();
            }
        }

        private object executeScalar(string sql, params object[] values)
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();
                // Returning inside the usings still disposes the command and the connection, after
                // the scalar has been read.
                using (var cmd = createCommand(dbconn, sql, values))
                    return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Iterator over the first column of a statement that takes the publish set and one more
        /// value; the connection is open while the caller enumerates.
        /// </summary>
        private IEnumerable<string> readStrings(string sql, string value)
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();
                // The publish set is always the first placeholder and the value the second.
                using (var cmd = createCommand(dbconn, sql, new object[] { PublishSetIdent.PublishSetId, value }))
                using (OleDbDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                        yield return Convert.ToString(dr.GetValue(0));
                }
            }
        }

        private static OleDbCommand createCommand(OleDbConnection dbconn, string sql, object[] values)
        {
            var cmd = dbconn.CreateCommand();
            cmd.CommandText = sql;
            // Null values become DBNull so that they are sent as SQL NULL.
            for (int i = 0; i < values.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            return cmd;
        }

        #endregion
    }
}
