/*
 * Reads and writes price lists, their items, each item's price-list-specific property values and
 * the default price list settings, all stored in an Access (.mdb) database and reached through
 * OleDb. Most public and internal methods open their own connection and close it before returning.
 * The protected Insert, Update, Delete and Copy overrides instead get a command the base class has
 * already bound to a connection, possibly inside a transaction; they reset its text and parameters
 * and run one or two statements on it. Every statement is limited to the publish set id in
 * PublishSetIdent, and its SQL comes from MdbPriceListSqlGenerator. Adding, deleting or renaming
 * property columns goes through DAO sessions opened on the .mdb path held in _mdbFilePath, except
 * AddPriceListPropColumns, which uses an OleDb session. Table names are cached in _tableNames, and
 * a lock guards filling that cache.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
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
    /// Access-backed price list provider. It fills in the storage operations of
    /// PriceListTableProviderBase. The OleDb provider binds parameters by position rather than by
    /// name, so each method adds its values in the exact order the generated SQL uses its
    /// placeholders.
    /// </summary>
    public sealed class MdbPriceListTableProvider : PriceListTableProviderBase
    {
        /// <summary>
        /// Path of the .mdb file, taken once from the connection string. The DAO sessions need this
        /// path; the OleDb code uses ConnectionString instead.
        /// </summary>
        private readonly string _mdbFilePath;
        /// <summary>
        /// Cache of the database's table names, filled by getTableNames. A null value means the
        /// names have not been loaded yet, or were cleared by a forced refresh.
        /// </summary>
        private HashSet<string> _tableNames;
        /// <summary>
        /// Lock object that makes sure only one thread at a time loads _tableNames.
        /// </summary>
        private readonly object _getTableNamesSync = new object();

        /// <summary>
        /// Takes an already resolved publish set identifier, so this constructor does no lookup of
        /// its own.
        /// </summary>
        internal MdbPriceListTableProvider(PublishSetIdentifier pubSetId, string connectionString)
            : base(pubSetId, connectionString)
        {
            // The path is extracted here, at construction time, so the DAO schema methods below
            // can open the file without parsing the connection string again.
            _mdbFilePath = MdbCommon.ExtractMdbPath(connectionString);
        }

        /// <summary>
        /// Resolves the publish set from its Guid by querying the same database through
        /// MdbConfigTableProvider, then chains to the internal constructor.
        /// </summary>
        public MdbPriceListTableProvider(Guid publishSetGuid, string connectionString)
            : this(MdbConfigTableProvider.ResolvePubSetId(publishSetGuid, connectionString), connectionString)
        {
        }

        /// <summary>
        /// Same as the Guid overload, but resolves the publish set from its integer id.
        /// </summary>
        public MdbPriceListTableProvider(int publishSetId, string connectionString)
            : this(MdbConfigTableProvider.ResolvePubSetId(publishSetId, connectionString), connectionString)
        {
        }

        #region Price Lists

        /// <summary>
        /// Calls ReadPriceLists with no name, so the result is not filtered by name; it still
        /// covers only the current publish set.
        /// </summary>
        internal override List<ConfigPriceList> GetPriceLists()
        {
            return ReadPriceLists();
        }

        protected override List<ConfigPriceList> ReadPriceLists(string name = null)
        {
            var ret = new List<ConfigPriceList>();

            // Each call opens and disposes its own connection; none is shared between calls.
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();

                var cmd = dbconn.CreateCommand();
                cmd.CommandText = MdbPriceListSqlGenerator.GetPriceListMaster(name != null);
                cmd.CommandType = CommandType.Text;
                // The publish set id is always added first, so it must be the first placeholder in
                // both variants of the generated SQL.
                cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
                if (name != null)
                    cmd.Parameters.AddWithValue("@name", name);

                using (var dr = cmd.ExecuteReader())
                {
                    // Rows are read by column position, 0 through 13, so the SELECT must keep this
                    // column order.
                    while (dr.Read())
                    {
                        // When column 7 (Behavior) is null it becomes 0. When column 8 (IsEnabled)
                        // is null it becomes true, because IsDBNull short-circuits the ||.
                        // DiscountPct and MarkupPct are read here as strings, while item rows read
                        // them as decimals.
                        var item = new ConfigPriceList
                        {
                            PublishSetID = dr.GetInt32(0),
                            PriceListID = dr.GetInt32(1),
                            Name = dr.GetString(2),
                            HostPriceListID = dr.IsDBNull(3) ? null : dr.GetString(3),
                            Description = dr.IsDBNull(4) ? null : dr.GetString(4),
                            EffectiveDate = !dr.IsDBNull(5) ? dr.GetDateTime(5) : (DateTime?)null,
                            ExpirationDate = !dr.IsDBNull(6) ? dr.GetDateTime(6) : (DateTime?)null,
                            Behavior = dr.IsDBNull(7) ? 0 : (PriceListBehavior)dr.GetInt32(7),
                            IsEnabled = dr.IsDBNull(8) || dr.GetBoolean(8),
                            Format = dr.IsDBNull(9) ? null : dr.GetString(9),
                            FormatDescriptor = dr.IsDBNull(10) ? null : dr.GetString(10),
                            BaseCurrency = dr.IsDBNull(11) ? null : dr.GetString(11),
                            DiscountPct = dr.IsDBNull(12) ? null : dr.GetString(12),
                            MarkupPct = dr.IsDBNull(13) ? null : dr.GetString(13)
                        };
                        // A query that matches nothing leaves the list empty; null is never
                        // returned.
                        ret.Add(item);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Runs on a command the caller owns. First it inserts the price list, then it reads the
        /// generated key back on that same command and connection.
        /// </summary>
        protected override void InsertPriceList(OleDbCommand cmd, ConfigPriceList priceList)
        {
            // Replacing CommandText is enough to reuse the command. The Clear call below removes
            // any parameters left from the caller's previous statement.
            cmd.CommandText = MdbPriceListSqlGenerator.InsertPriceList();

            cmd.Parameters.Clear();
            // Parameter order follows the insert's column order. Null strings become DBNull so the
            // provider sends SQL NULL instead of failing on a null value.
            cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
            cmd.Parameters.AddWithValue("@name", priceList.Name);
            cmd.Parameters.AddWithValue("@hostPriceListId", priceList.HostPriceListID ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("@description", priceList.Description ?? (object)DBNull.Value);
            // When no effective date is given, today's date is stored. A given date keeps only its
            // date part; for example, 2021-03-04 15:30 is stored as 2021-03-04 00:00.
            cmd.Parameters.AddWithValue("@effectiveDate", priceList.EffectiveDate.HasValue ? priceList.EffectiveDate.Value.Date : DateTime.Now.Date);
            // The expiration date goes through DbUtil.ParameterizeDateTime with the flag true.
            // Unlike the update path, it is not shaped inline here.
            cmd.Parameters.AddWithValue("@expirationDate", DbUtil.ParameterizeDateTime(priceList.ExpirationDate, true));
            cmd.Parameters.AddWithValue("@behavior", (int)priceList.Behavior);
            // The value is boxed before the ?? check. A null-valued nullable therefore boxes to
            // null and is sent as DBNull.
            cmd.Parameters.AddWithValue("@isEnabled", (object)priceList.IsEnabled ?? DBNull.Value);
            cmd.Parameters.AddWithValue("@format", priceList.Format ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("@formatDescriptor", priceList.FormatDescriptor ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("@baseCurrency", priceList.BaseCurrency ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("@discountPct", priceList.DiscountPct ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("@markupPct", priceList.MarkupPct ?? (object)DBNull.Value);
            cmd.ExecuteNonQuery();

            // The statement that reads the auto id takes no parameters, so the insert's parameters
            // are removed before it runs.
            cmd.Parameters.Clear();
            cmd.CommandText = MdbPriceListSqlGenerator.RetrieveAutoIdAfterInsert();
            // The generated key is written back into the passed object, so the caller sees the new
            // PriceListID after the call. The cast requires the scalar to come back as an Int32.
            priceList.PriceListID = (int)cmd.ExecuteScalar();
        }

        /// <summary>
        /// Deletes the price list row and every reference to it in the model, series and global
        /// default tables, all inside one transaction. Either every statement commits, or, on an
        /// OleDbException, none does.
        /// </summary>
        internal override void DeletePriceList(ConfigPriceList priceList)
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();
                // The transaction belongs to this connection. Each statement below runs on one
                // command that is bound to it.
                OleDbTransaction trans = dbconn.BeginTransaction();
                try
                {
                    var cmd = dbconn.CreateCommand();
                    // A command used on a connection with an open transaction must have its
                    // Transaction set; without it, OleDb refuses to execute the command.
                    cmd.Transaction = trans;

                    // first delete the current pricelist
                    deletePriceListRecord(cmd, priceList.PriceListID.Value);
                    // and then remove the references to the price list in the defaults tables
                    removeListFromModelDefaults(cmd, priceList.Id);
                    // The record delete uses PriceListID.Value, which throws
                    // InvalidOperationException when that id is null. The three reference removals
                    // use the string Id instead. All four statements share the command and its
                    // transaction.
                    removeListFromSeriesDefaults(cmd, priceList.Id);
                    removeListFromGlobalDefault(cmd, priceList.Id);

                    // Nothing is visible to other connections until this commit succeeds.
                    trans.Commit();
                }
                catch (OleDbException dbex)
                {
                    // Rollback is attempted only while the transaction is still attached to a
                    // connection. Once commit or rollback has finished, Connection is null.
                    if (trans != null && trans.Connection != null)
                        trans.Rollback();

                    // The exception is logged, then rethrown with throw so the caller gets the
                    // original stack trace.
                    Log.WriteException(dbex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Removes the master row, matching both the numeric id and the publish set. Parameters are
        /// added in that order: id first, then publish set.
        /// </summary>
        private void deletePriceListRecord(OleDbCommand cmd, int priceListId)
        {
            cmd.CommandText = MdbPriceListSqlGenerator.DeletePriceList();

            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@priceListId", priceListId);
            cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Clears the price list id from the model default rows of this publish set. The id travels
        /// as text, the same form in which defaults are read back elsewhere in this class.
        /// </summary>
        private void removeListFromModelDefaults(OleDbCommand cmd, string priceListId)
        {
            cmd.CommandText = MdbPriceListSqlGenerator.RemoveListFromModelDefaults();

            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
            cmd.Parameters.AddWithValue("@priceListId", priceListId);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Same as the model defaults removal, applied to the series default rows.
        /// </summary>
        private void removeListFromSeriesDefaults(OleDbCommand cmd, string priceListId)
        {
            cmd.CommandText = MdbPriceListSqlGenerator.RemoveListFromSeriesDefaults();
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
            cmd.Parameters.AddWithValue("@priceListId", priceListId);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Clears the global default when it points to the deleted list.
        /// GetGlobalDefaultPriceListId reads that default as a string and parses it, which is why
        /// the id is passed as text.
        /// </summary>
        private void removeListFromGlobalDefault(OleDbCommand cmd, string priceListId)
        {
            cmd.CommandText = MdbPriceListSqlGenerator.RemoveListFromGlobalDefault();
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
            cmd.Parameters.AddWithValue("@priceListId", priceListId);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// updates all the fields if the pricelist object
        /// </summary>
        internal override void UpdatePriceList(ConfigPriceList pricelist)
        {
            // Runs on its own connection without a transaction, so the single UPDATE statement is
            // atomic on its own.
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();
                try
                {
                    OleDbCommand cmd = dbconn.CreateCommand();
                    cmd.CommandText = MdbPriceListSqlGenerator.UpdatePriceList();

                    // The first @publishSetId fills a placeholder in the SET part. A second value
                    // with the same name is added after the keys, because with positional binding
                    // every occurrence needs its own entry.
                    cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
                    cmd.Parameters.AddWithValue("@name", pricelist.Name);
                    cmd.Parameters.AddWithValue("@hostPriceListId", pricelist.HostPriceListID ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@description", pricelist.Description ?? (object)DBNull.Value);
                    // A missing effective date becomes today's date, as on insert.
                    cmd.Parameters.AddWithValue("@effectiveDate", pricelist.EffectiveDate.HasValue ? pricelist.EffectiveDate.Value.Date : DateTime.Now.Date);
                    // The expiration date is cut to its date part here, or sent as DBNull when it
                    // is absent.
                    cmd.Parameters.AddWithValue("@expirationDate", pricelist.ExpirationDate.HasValue ? (object)pricelist.ExpirationDate.Value.Date : DBNull.Value);
                    cmd.Parameters.AddWithValue("@behavior", (int)pricelist.Behavior);
                    cmd.Parameters.AddWithValue("@isEnabled", (object)pricelist.IsEnabled ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@format", pricelist.Format ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@formatDescriptor", pricelist.FormatDescriptor ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@baseCurrency", pricelist.BaseCurrency ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@discountPct", pricelist.DiscountPct ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@markupPct", pricelist.MarkupPct ?? (object)DBNull.Value);

                    // The key values come last, after all the assigned columns, matching the
                    // placeholder order in the WHERE clause.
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
        /// Loads every item row of one price list, together with the values of the property columns
        /// currently assigned. The returned list is ordered as the generator's SQL orders it.
        /// </summary>
        internal override List<ConfigPriceListItem> GetPriceListItems(int priceListId, TableViewFilter[] idFilters = null)
        {
            var ret = new List<ConfigPriceListItem>();

            // The assigned property names come from the base class. They decide both which extra
            // columns the SQL selects and which keys each item's PriceListProps receives.
            List<string> priceListPropIds =
                GetAssignedPriceListSpecificProps()
                    .Select(p => p.PropertyName)
                    .ToList();

            // get the card records
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();

                var cmd = dbconn.CreateCommand();
                // The generator builds SQL that already contains the publish set id, the property
                // columns and the optional idFilters. The price list id is then written into the
                // text by replacing the literal "@priceListID", so the replacement is
                // case-sensitive. For example, with priceListId 7, every "@priceListID" becomes
                // "7".
                cmd.CommandText = MdbPriceListSqlGenerator
                    .GetPriceListItemsSQL(PublishSetIdent.PublishSetId, priceListPropIds, idFilters, false)
                    .Replace("@priceListID", priceListId.ToString());
                // This command has no parameters; every value is already in the text.
                cmd.CommandType = CommandType.Text;

                using (OleDbDataReader dr = cmd.ExecuteReader())
                {
                    // Each property column's position is looked up by name once per query rather
                    // than once per row. GetOrdinal throws IndexOutOfRangeException if the SQL did
                    // not select a column with that exact name.
                    var columnOrdinalsByPropertyName = priceListPropIds.ToDictionary(p => p, dr.GetOrdinal);

                    while (dr.Read())
                    {
                        // Columns 0 through 16 have fixed positions. Columns 3 to 6 and 11 to 14
                        // are read without null checks, so the query must never return NULL there;
                        // GetString or GetInt32 would throw on DBNull.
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
                            Price = !dr.IsDBNull(8) ? dr.GetDecimal(8) : (decimal?)null,
                            ModifiedBy = dr.IsDBNull(9) ? null : dr.GetString(9),
                            ModifiedOn = !dr.IsDBNull(10) ? dr.GetDateTime(10) : (DateTime?)null,
                            AssignLevel = dr.GetString(11),
                            OptionDescription = dr.GetString(12),
                            OptionSeqNo = dr.GetInt32(13),
                            SourceType = dr.GetString(14),
                            DiscountPct = !dr.IsDBNull(15) ? dr.GetDecimal(15) : (decimal?)null,
                            MarkupPct = !dr.IsDBNull(16) ? dr.GetDecimal(16) : (decimal?)null,
                        };

                        // Copies every assigned property onto the item under its property name. A
                        // DBNull value becomes null, so each key is present on every item even
                        // when no value is stored.
                        foreach (string p in priceListPropIds)
                        {
                            int columnOrdinal = columnOrdinalsByPropertyName[p];
                            // GetString requires the property columns to be text. A column of
                            // another type throws here.
                            item.PriceListProps[p] = dr.IsDBNull(columnOrdinal) ? null : dr.GetString(columnOrdinal);
                        }

                        ret.Add(item);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Inserts one item row on the caller's command. The Guid key comes from the item; this
        /// method does not create it.
        /// </summary>
        protected override void InsertPriceListItem(OleDbCommand cmd, ConfigPriceListItem item)
        {
            cmd.CommandText = MdbPriceListSqlGenerator.InsertPriceListItem();

            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@priceListItemId", item.PriceListItemID);
            cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
            cmd.Parameters.AddWithValue("@priceListId", item.PriceListID);
            cmd.Parameters.AddWithValue("@seriesId", item.SeriesID);
            cmd.Parameters.AddWithValue("@modelId", item.ModelID);
            cmd.Parameters.AddWithValue("@OptionId", item.OptionID);
            // A null category id is stored as NULL. The series, model and option ids are passed
            // through as given.
            cmd.Parameters.AddWithValue("@CatId", item.CatID != null ? (object)item.CatID : DBNull.Value);
            cmd.Parameters.AddWithValue("@effectiveDate", item.EffectiveDate.HasValue ? item.EffectiveDate.Value.Date : DateTime.Now.Date);
            // Price, discount and markup are sent as culture-formatted strings by
            // sanitizeIntlNumber, not as decimals.
            cmd.Parameters.AddWithValue("@price", sanitizeIntlNumber(item.Price));

            // The audit user is passed through Left(50). A null or empty user name stores NULL in
            // modifiedBy.
            string user = IdentityUtil.GetCurrentUserName();
            cmd.Parameters.AddWithValue("@modifiedBy", !string.IsNullOrEmpty(user) ? user.Left(50) : (object)DBNull.Value);
            // modifiedOn is stamped with the current local time, prepared by
            // DbUtil.ParameterizeDateTime with the flag false.
            cmd.Parameters.AddWithValue("@modifiedOn", DbUtil.ParameterizeDateTime(DateTime.Now, false));
            cmd.Parameters.AddWithValue("@discountPct", sanitizeIntlNumber(item.DiscountPct));
            cmd.Parameters.AddWithValue("@markupPct", sanitizeIntlNumber(item.MarkupPct));

            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Updates one item row on the caller's command. The values come first, then the item Guid,
        /// then the publish set a second time, following the placeholder order of the SET and WHERE
        /// parts.
        /// </summary>
        protected override void UpdatePriceListItem(OleDbCommand cmd, ConfigPriceListItem item)
        {
            cmd.CommandText = MdbPriceListSqlGenerator.UpdatePriceListItem();

            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
            cmd.Parameters.AddWithValue("@priceListId", item.PriceListID);
            cmd.Parameters.AddWithValue("@seriesId", item.SeriesID);
            cmd.Parameters.AddWithValue("@modelId", item.ModelID);
            cmd.Parameters.AddWithValue("@OptionId", item.OptionID);
            cmd.Parameters.AddWithValue("@CatId", item.CatID != null ? (object)item.CatID : DBNull.Value);
            cmd.Parameters.AddWithValue("@effectiveDate", item.EffectiveDate.HasValue ? item.EffectiveDate.Value.Date : DateTime.Now.Date);
            cmd.Parameters.AddWithValue("@price", sanitizeIntlNumber(item.Price));

            string user = IdentityUtil.GetCurrentUserName();
            cmd.Parameters.AddWithValue("@modifiedBy", !string.IsNullOrEmpty(user) ? user.Left(50) : (object)DBNull.Value);
            cmd.Parameters.AddWithValue("@modifiedOn", DbUtil.ParameterizeDateTime(DateTime.Now, false));
            cmd.Parameters.AddWithValue("@discountPct", sanitizeIntlNumber(item.DiscountPct));
            cmd.Parameters.AddWithValue("@markupPct", sanitizeIntlNumber(item.MarkupPct));

            // The row is found by its Guid plus the publish set. PriceListID, SeriesID and the
            // other ids are written into the row as values; they are not used to find it.
            cmd.Parameters.AddWithValue("@priceListItemId", item.PriceListItemID);
            cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Turns a nullable decimal into a parameter value. A missing value becomes DBNull; any
        /// other value becomes a string written with the current culture's number format. For
        /// example, 1234.5 becomes "1234.5" under a culture with a dot decimal separator, and
        /// "1234,5" under one with a comma.
        /// </summary>
        private object sanitizeIntlNumber(decimal? value)
        {
            if (!value.HasValue)
                return DBNull.Value;

            CultureInfo culture = CultureInfo.CurrentCulture;
            return value.Value.ToString(culture);
        }

        /// <summary>
        /// Deletes one item row by its Guid within the current publish set.
        /// </summary>
        protected override void DeletePriceListItem(OleDbCommand cmd, ConfigPriceListItem item)
        {
            cmd.CommandText = MdbPriceListSqlGenerator.DeletePriceListItem();

            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@priceListItemId", item.PriceListItemID);
            cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
            cmd.ExecuteNonQuery();
        }

        protected override void InsertPriceListProps(OleDbCommand cmd, ConfigPriceListItem item, List<string> priceListPropNames)
        {
            cmd.CommandText = MdbPriceListSqlGenerator.InsertPriceListProps(PublishSetIdent.PublishSetId, priceListPropNames);

            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@priceListItemId", item.PriceListItemID);
            cmd.Parameters.AddWithValue("@priceListId", item.PriceListID);

            // The loop index ties each value to its column. Reordering priceListPropNames between
            // generating the SQL and adding the parameters would write the values into the wrong
            // columns.
            for (int idx = 0; idx < priceListPropNames.Count; idx++)
                cmd.Parameters.AddWithValue("@prop" + idx, item.PriceListProps[priceListPropNames[idx]] ?? (object)DBNull.Value);

            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Updates the item's property row. Here the values come before the keys, because the keys
        /// sit in the WHERE part. The returned count is the number of rows changed, so 0 means no
        /// row matched this item and price list.
        /// </summary>
        protected override int UpdatePriceListProps(OleDbCommand cmd, ConfigPriceListItem item, List<string> priceListPropNames)
        {
            cmd.CommandText = MdbPriceListSqlGenerator.UpdatePriceListProps(PublishSetIdent.PublishSetId, priceListPropNames);

            cmd.Parameters.Clear();
            for (int idx = 0; idx < priceListPropNames.Count; idx++)
                cmd.Parameters.AddWithValue("@prop" + idx, item.PriceListProps[priceListPropNames[idx]] ?? (object)DBNull.Value);

            cmd.Parameters.AddWithValue("@priceListItemId", item.PriceListItemID);
            cmd.Parameters.AddWithValue("@priceListId", item.PriceListID);
            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Removes the item's row from the property table by item Guid and price list id. The table
        /// name inside the SQL depends on the publish set.
        /// </summary>
        protected override void DeletePriceListProps(OleDbCommand cmd, ConfigPriceListItem item)
        {
            cmd.CommandText = MdbPriceListSqlGenerator.DeletePriceListProps(PublishSetIdent.PublishSetId);

            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@priceListItemId", item.PriceListItemID);
            cmd.Parameters.AddWithValue("@priceListId", item.PriceListID);
            cmd.ExecuteNonQuery();
        }

        #endregion

        #region Price List Option Associations

        /// <summary>
        /// Returns one entry per price list row the query yields, each carrying a price list and a
        /// flag saying whether it has the given option. Parameters are bound in the order model,
        /// option, publish set.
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
                    cmd.CommandText = MdbPriceListSqlGenerator.GetPriceListOptionAssociations();

                    cmd.Parameters.AddWithValue("@modelId", modelId);
                    cmd.Parameters.AddWithValue("@optionId", optionId);
                    cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);

                    using (OleDbDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            // Columns 0 to 10 follow the same layout and null rules as
                            // ReadPriceLists. BaseCurrency and the percentages are not read here.
                            var pricelist = new ConfigPriceList
                            {
                                PublishSetID = dr.GetInt32(0),
                                PriceListID = dr.GetInt32(1),
                                Name = dr.GetString(2),
                                HostPriceListID = dr.IsDBNull(3) ? null : dr.GetString(3),
                                Description = dr.IsDBNull(4) ? null : dr.GetString(4),
                                EffectiveDate = !dr.IsDBNull(5) ? dr.GetDateTime(5) : (DateTime?)null,
                                ExpirationDate = !dr.IsDBNull(6) ? dr.GetDateTime(6) : (DateTime?)null,
                                Behavior = dr.IsDBNull(7) ? 0 : (PriceListBehavior)dr.GetInt32(7),
                                IsEnabled = dr.IsDBNull(8) || dr.GetBoolean(8),
                                Format = dr.IsDBNull(9) ? null : dr.GetString(9),
                                FormatDescriptor = dr.IsDBNull(10) ? null : dr.GetString(10)
                            };

                            // HasOption comes from integer column 11, and any non-zero value
                            // counts as true. For example, 0 gives false, while 1 or -1 gives
                            // true. A NULL there makes GetInt32 throw.
                            var association = new PriceListOptionAssociation
                            {
                                PriceListId = dr.GetInt32(1),
                                PriceListName = dr.GetString(2),
                                HasOption = Convert.ToBoolean(dr.GetInt32(11)),
                                PriceList = pricelist
                            };

                            associations.Add(association);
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
        /// Reads the publish set's global default, stored as text, and parses it as an int.
        /// </summary>
        internal override int? GetGlobalDefaultPriceListId()
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();
                try
                {
                    OleDbCommand cmd = dbconn.CreateCommand();
                    cmd.CommandText = MdbPriceListSqlGenerator.GetGlobalDefaultPriceListId();
                    cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
                    var value = cmd.ExecuteScalar();

                    // A stored NULL means there is no default.
                    if (value == DBNull.Value)
                        return default(int?);

                    int priceListId;
                    // If no row matches, ExecuteScalar returns null, which casts to a null string;
                    // TryParse then fails and null is returned. For example, "42" gives 42, while
                    // "Retail" gives null.
                    return !int.TryParse((string)value, out priceListId) ? default(int?) : priceListId;
                }
                catch (OleDbException dbex)
                {
                    Log.WriteException(dbex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns a display name for the global default. If the stored text is a number, the
        /// matching price list's name is looked up. If it is not a number, the stored text itself
        /// is returned as the name.
        /// </summary>
        internal override string GetGlobalDefaultPriceListName()
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();
                try
                {
                    OleDbCommand cmd = dbconn.CreateCommand();
                    cmd.CommandText = MdbPriceListSqlGenerator.GetGlobalDefaultPriceListId();
                    cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
                    var value = cmd.ExecuteScalar();

                    if (value == DBNull.Value)
                        return null;

                    int priceListId;
                    // For example, a stored "Retail" is returned unchanged. A stored "12" goes on
                    // to look up the name of price list 12 in a second query.
                    if (!int.TryParse((string)value, out priceListId))
                        return (string)value;

                    // re-execute the command to retrieve the name of item the id refers to
                    cmd.CommandText = MdbPriceListSqlGenerator.GetGlobalPriceListName();
                    // The first query's parameter is cleared, and the publish set is added again
                    // in the order the name query expects it.
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
                    cmd.Parameters.AddWithValue("@priceListId", priceListId);
                    value = cmd.ExecuteScalar();

                    if (value == DBNull.Value)
                        return null;

                    // If the id matches no price list, the scalar is null and this cast returns
                    // null.
                    return (string)value;
                }
                catch (OleDbException dbex)
                {
                    Log.WriteException(dbex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Writes the given id as the publish set's global default. The new value comes first, then
        /// the publish set in the WHERE part. The id is not checked against existing lists here.
        /// </summary>
        internal override void UpdateDefaultPriceList(int priceListId)
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();
                try
                {
                    OleDbCommand cmd = dbconn.CreateCommand();
                    cmd.CommandText = MdbPriceListSqlGenerator.UpdateDefaultPriceList();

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
        /// Copies every item of the source list to the new list in a single statement on the
        /// caller's command, stamping each copy with the current time and user. Parameter order is
        /// new id, modifiedOn, modifiedBy, publish set, then source id.
        /// </summary>
        protected override void CopyPriceListItems(OleDbCommand cmd, int srcPriceListId, int newPriceListId)
        {
            cmd.CommandText = MdbPriceListSqlGenerator.CopyPriceListItems();

            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@newPriceListId", newPriceListId);
            cmd.Parameters.AddWithValue("@modifiedOn", DbUtil.ParameterizeDateTime(DateTime.Now, false));
            string user = IdentityUtil.GetCurrentUserName();
            // As on insert, the user name is passed through Left(50), and an empty user name
            // stores NULL.
            cmd.Parameters.AddWithValue("@modifiedBy", !string.IsNullOrEmpty(user) ? user.Left(50) : (object)DBNull.Value);
            cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
            cmd.Parameters.AddWithValue("@srcPriceListId", srcPriceListId);

            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Copies the source list's property rows to the new list. The generator writes the publish
        /// set, both ids and the property names straight into the SQL, so the command takes no
        /// parameters.
        /// </summary>
        protected override void CopyPriceListProps(OleDbCommand cmd, int srcPriceListId, int newPriceListId, List<string> priceListPropIds)
        {
            cmd.CommandText = MdbPriceListSqlGenerator.CopyPriceListProps(PublishSetIdent.PublishSetId, srcPriceListId, newPriceListId, priceListPropIds);

            // The command is shared, so parameters left from its previous statement must be
            // removed; with positional binding they would otherwise go to this statement.
            cmd.Parameters.Clear();
            cmd.ExecuteNonQuery();
        }

        #endregion

        #region Pricing

        /// <summary>
        /// Looks for a price in two steps. First it looks for an actual item row valid as of the
        /// given date. If none is found, it falls back to the virtual query, which takes no date.
        /// Only the first row of each query is used.
        /// </summary>
        internal override ConfigPriceListItem GetEffectivePrice(DateTime asOfDate, int priceListId, string modelId, string optionId)
        {
            // we first try to locate a unique record with the passed search criteria
            // (item selected from the order, price list id of the model => checked out)
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();
                var cmd = dbconn.CreateCommand();
                cmd.CommandText = MdbPriceListSqlGenerator.GetActualEffectivePrice();
                cmd.CommandType = CommandType.Text;
                // Order is option, publish set, price list, model, then the date.
                cmd.Parameters.AddWithValue("@optionId", optionId);
                cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
                cmd.Parameters.AddWithValue("@priceListId", priceListId);
                cmd.Parameters.AddWithValue("@modelId", modelId);
                cmd.Parameters.AddWithValue("@asOfDate", DbUtil.ParameterizeDateTime(asOfDate, false));

                // The reader is disposed when this block ends, before the command runs its second
                // query on the same connection.
                using (OleDbDataReader dr = cmd.ExecuteReader())
                {
                    // found a unique item record:
                    if (dr.Read())
                        return readPriceListItem(dr);
                }

                // continue searching for virtual (i.e. option assignments)
                // if we couldn't locate an actual item.
                cmd.Parameters.Clear();
                // The same four values are added again, without the date, because the virtual
                // query has no date placeholder.
                cmd.Parameters.AddWithValue("@optionId", optionId);
                cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
                cmd.Parameters.AddWithValue("@priceListId", priceListId);
                cmd.Parameters.AddWithValue("@modelId", modelId);
                cmd.CommandText = MdbPriceListSqlGenerator.GetVirtualEffectivePrice();

                using (OleDbDataReader dr = cmd.ExecuteReader())
                {
                    if (dr.Read())
                        return readPriceListItem(dr);
                }
            }

            // Returns null when neither the actual query nor the virtual query yields a row.
            return null;
        }

        /// <summary>
        /// Builds an item from the 17-column layout that both effective-price queries return.
        /// Columns 3 to 6 and 11 to 14 must not be NULL. PriceListProps is not filled here.
        /// </summary>
        private ConfigPriceListItem readPriceListItem(OleDbDataReader dr)
        {
            return new ConfigPriceListItem
            {
                PriceListItemID = !dr.IsDBNull(0) ? dr.GetGuid(0) : (Guid?)null,
                PublishSetID = dr.GetInt32(1),
                PriceListID = dr.GetInt32(2),
                SeriesID = dr.GetString(3),
                ModelID = dr.GetString(4),
                OptionID = dr.GetString(5),
                CatID = dr.GetString(6),
                EffectiveDate = !dr.IsDBNull(7) ? dr.GetDateTime(7) : (DateTime?)null,
                Price = !dr.IsDBNull(8) ? dr.GetDecimal(8) : (decimal?)null,
                ModifiedBy = dr.IsDBNull(9) ? null : dr.GetString(9),
                ModifiedOn = !dr.IsDBNull(10) ? dr.GetDateTime(10) : (DateTime?)null,
                AssignLevel = dr.GetString(11),
                OptionDescription = dr.GetString(12),
                OptionSeqNo = dr.GetInt32(13),
                SourceType = dr.GetString(14),
                DiscountPct = !dr.IsDBNull(15) ? dr.GetDecimal(15) : (decimal?)null,
                MarkupPct = !dr.IsDBNull(16) ? dr.GetDecimal(16) : (decimal?)null
            };
        }

        #endregion

        #region Queries

        /// <summary>
        /// Returns the model's description for this publish set. Both NULL and a missing row come
        /// back as null, because a null scalar casts to a null string.
        /// </summary>
        internal override string GetModelDescription(string modelId)
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();
                try
                {
                    OleDbCommand cmd = dbconn.CreateCommand();
                    cmd.CommandText = MdbPriceListSqlGenerator.GetModelDescription();

                    cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
                    cmd.Parameters.AddWithValue("@modelId", modelId);
                    var value = cmd.ExecuteScalar();
                    return value != DBNull.Value ? (string)value : null;
                }
                catch (OleDbException dbex)
                {
                    Log.WriteException(dbex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Lists inbound property names from the two inbound-property tables, each written in the
        /// form "[MPC.&lt;PropID&gt;]". For example, PropID "Width" becomes "[MPC.Width]". UNION
        /// removes names that appear in both tables.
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
                    // When a data type is given, the same WHERE clause is added to both halves of
                    // the union. This yields two ? placeholders, so the value is added twice under
                    // different names.
                    string filter = (dataType != null) ? " WHERE DataType = ?" : null;
                    string sql = $"SELECT '[MPC.' + PropID + ']' FROM CT_MappedInboundProp{filter} UNION SELECT '[MPC.' + PropID + ']' FROM CT_ModelInboundProp{filter}";
                    cmd.CommandText = sql;
                    if (dataType != null)
                    {
                        cmd.Parameters.AddWithValue("@dataType1", dataType);
                        cmd.Parameters.AddWithValue("@dataType2", dataType);
                    }

                    // CloseConnection closes the connection when the reader closes. The outer
                    // using also disposes it.
                    using (OleDbDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (dr.Read())
                        {
                            propNames.Add(dr.GetString(0));
                        }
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

        /// <summary>
        /// True when at least one item row matches the publish set, price list, series, model,
        /// option and effective date. The date is passed unchanged, including any time part.
        /// </summary>
        internal override bool PriceListItemExists(int priceListId, string seriesId, string modelId, string optionId, DateTime effectiveDate)
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();
                var cmd = dbconn.CreateCommand();
                cmd.CommandText = MdbPriceListSqlGenerator.GetPriceListItemRecordCount();
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
                cmd.Parameters.AddWithValue("@priceListId", priceListId);
                cmd.Parameters.AddWithValue("@seriesId", seriesId);
                cmd.Parameters.AddWithValue("@modelId", modelId);
                cmd.Parameters.AddWithValue("@optionId", optionId);
                cmd.Parameters.AddWithValue("@effectiveDate", effectiveDate);
                return (int)cmd.ExecuteScalar() > 0;
            }
        }

        /// <summary>
        /// Like GetPriceListItems, but the price list id and publish set are bound as parameters.
        /// The fixed layout has only 13 columns, 0 through 12, so AssignLevel, OptionDescription,
        /// OptionSeqNo and SourceType stay unset.
        /// </summary>
        internal override List<ConfigPriceListItem> GetActualPriceListItems(int priceListId)
        {
            var ret = new List<ConfigPriceListItem>();

            List<string> priceListPropIds =
                GetAssignedPriceListSpecificProps()
                    .Select(p => p.PropertyName)
                    .ToList();

            // get the card records
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();

                var cmd = dbconn.CreateCommand();
                int publishSetId = PublishSetIdent.PublishSetId;
                cmd.CommandText = MdbPriceListSqlGenerator.GetActualPriceListItems(publishSetId, priceListPropIds);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@publishSetID", publishSetId);
                cmd.Parameters.AddWithValue("@priceListID", priceListId);

                using (OleDbDataReader dr = cmd.ExecuteReader())
                {
                    // The property columns are looked up by name, the same way as in
                    // GetPriceListItems, so they can sit anywhere after the fixed columns.
                    var columnOrdinalsByPropertyName = priceListPropIds.ToDictionary(p => p, dr.GetOrdinal);

                    while (dr.Read())
                    {
                        // Here DiscountPct and MarkupPct sit at columns 11 and 12, not at 15 and
                        // 16 as in the full item layout.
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
                            Price = !dr.IsDBNull(8) ? dr.GetDecimal(8) : (decimal?)null,
                            ModifiedBy = dr.IsDBNull(9) ? null : dr.GetString(9),
                            ModifiedOn = !dr.IsDBNull(10) ? dr.GetDateTime(10) : (DateTime?)null,
                            DiscountPct = !dr.IsDBNull(11) ? dr.GetDecimal(11) : (decimal?)null,
                            MarkupPct = !dr.IsDBNull(12) ? dr.GetDecimal(12) : (decimal?)null,
                        };

                        foreach (string p in priceListPropIds)
                        {
                            int columnOrdinal = columnOrdinalsByPropertyName[p];
                            item.PriceListProps[p] = dr.IsDBNull(columnOrdinal) ? null : dr.GetString(columnOrdinal);
                        }

                        ret.Add(item);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// This is an iterator, so nothing runs until enumeration starts. The connection stays open
        /// until enumeration ends or the enumerator is disposed.
        /// </summary>
        internal override IEnumerable<string> GetAllPriceListSpecificPropNames()
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();

                var cmd = dbconn.CreateCommand();
                cmd.CommandText = MdbPriceListSqlGenerator.GetAllPriceListSpecificPropNames();
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@publishSetID", PublishSetIdent.PublishSetId);

                using (OleDbDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        yield return dr.GetString(0);
                    }
                }
            }
        }

        /// <summary>
        /// An iterator, like the one above. Each row becomes a property description. A NULL type
        /// means Text; otherwise column 2 is converted with column 3 as an extra argument, which
        /// may be null. The sequence number in column 4 must not be NULL.
        /// </summary>
        protected override IEnumerable<ConfigPropertyInfo> QueryAssignedPriceListSpecificProps()
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();

                var cmd = dbconn.CreateCommand();
                cmd.CommandText = MdbPriceListSqlGenerator.GetAssignedPriceListSpecificProps();
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@publishSetID", PublishSetIdent.PublishSetId);

                using (OleDbDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        var propInfo = new ConfigPropertyInfo
                        {
                            PropertyName = dr.GetString(0),
                            PropertyLabel = dr.IsDBNull(1) ? null : dr.GetString(1),
                            PropertyType = dr.IsDBNull(2) ? ConfigDataType.Text : dr.GetString(2).ToConfigDataType(dr.IsDBNull(3) ? null : dr.GetString(3)),
                            PropertySeqNo = dr.GetInt32(4)
                        };
                        yield return propInfo;
                    }
                }
            }
        }


        /// <summary>
        /// Forces a fresh read of the table names, so a property table created since the cache was
        /// filled is still found.
        /// </summary>
        internal override bool PriceListPropTableExists()
        {
            string tableName = GetPriceListPropTableName(PublishSetIdent.PublishSetId);
            return tableExists(tableName, forceRefresh: true);
        }

        /// <summary>
        /// Creates the property table for this publish set. A null propIds gives an empty sequence,
        /// so the table gets no property columns. The table-name cache is not updated here.
        /// </summary>
        protected override void CreatePriceListPropTable(List<string> propIds = null)
        {
            string tableName = GetPriceListPropTableName(PublishSetIdent.PublishSetId);
            using (var session = MdbOleDbSession.Open(ConnectionString))
                session.CreatePriceListPropTable(tableName, propIds ?? Enumerable.Empty<string>());
        }

        /// <summary>
        /// Returns the property table's column names, minus those IsPriceListPropKeyColumn marks as
        /// key columns.
        /// </summary>
        internal override List<string> GetPriceListPropColumns()
        {
            string tableName = GetPriceListPropTableName(PublishSetIdent.PublishSetId);

            using (var dao = MdbDaoSession.Open(_mdbFilePath))
            {
                try
                {
                    // ToList runs the whole query inside the try block, while the session is still
                    // open. Any failure then reaches the Rollback below.
                    return dao.GetTableFieldNames(tableName)
                        .Where(f => !IsPriceListPropKeyColumn(f))
                        .ToList();
                }
                catch
                {
                    // Rolls the DAO session back, then rethrows the original exception.
                    dao.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Checks one column on the property table of the current publish set.
        /// </summary>
        internal override bool PriceListPropColumnExists(string propId)
        {
            using (var dao = MdbDaoSession.Open(_mdbFilePath))
            {
                try
                {
                    // Looks up the table name for the current publish set.
                    return dao.ExistsTableColumn(GetPriceListPropTableName(PublishSetIdent.PublishSetId), propId);
                }
                catch
                {
                    dao.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// True when at least one default entry exists for the property in this publish set.
        /// </summary>
        internal override bool IsPriceListPropDefault(string propId)
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();

                var cmd = dbconn.CreateCommand();
                cmd.CommandText = MdbPriceListSqlGenerator.CountPriceListPropDefault();
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@publishSetID", PublishSetIdent.PublishSetId);
                cmd.Parameters.AddWithValue("@propID", propId);
                return (int)cmd.ExecuteScalar() > 0;
            }
        }

        /// <summary>
        /// An iterator over the categories linked to the property. The connection stays open while
        /// the caller enumerates.
        /// </summary>
        internal override IEnumerable<string> GetPriceListCatsForProp(string propId)
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();

                var cmd = dbconn.CreateCommand();
                cmd.CommandText = MdbPriceListSqlGenerator.GetPriceListCatsForProp();
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@publishSetID", PublishSetIdent.PublishSetId);
                cmd.Parameters.AddWithValue("@propID", propId);

                using (OleDbDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        yield return dr.GetString(0);
                    }
                }
            }
        }

        /// <summary>
        /// An iterator over the properties linked to the category, with the same deferred
        /// connection lifetime.
        /// </summary>
        internal override IEnumerable<string> GetPriceListPropsForCat(string catId)
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();

                var cmd = dbconn.CreateCommand();
                cmd.CommandText = MdbPriceListSqlGenerator.GetPriceListPropsForCat();
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@publishSetID", PublishSetIdent.PublishSetId);
                cmd.Parameters.AddWithValue("@catID", catId);

                using (OleDbDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        yield return dr.GetString(0);
                    }
                }
            }
        }

        /// <summary>
        /// Iterator that keeps the connection open during enumeration. The ids of the category's
        /// price list items, as text.
        /// </summary>
        internal override IEnumerable<string> GetPriceListItemsForCat(string catId)
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();

                var cmd = dbconn.CreateCommand();
                cmd.CommandText = MdbPriceListSqlGenerator.GetPriceListItemsForCat();
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@publishSetID", PublishSetIdent.PublishSetId);
                cmd.Parameters.AddWithValue("@catID", catId);

                using (OleDbDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        // Convert.ToString accepts any column type, and a DBNull value becomes an
                        // empty string.
                        yield return Convert.ToString(dr.GetValue(0));
                    }
                }
            }
        }

        /// <summary>
        /// Counts the category's items for the S assign level. The scalar must come back as an
        /// Int32 for the cast to work.
        /// </summary>
        internal override int GetPriceListItemsCountForCatAndAssignLevelS(string catId)
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();

                var cmd = dbconn.CreateCommand();
                cmd.CommandText = MdbPriceListSqlGenerator.GetPriceListItemCountForCatAndAssignLevelS();
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@publishSetID", PublishSetIdent.PublishSetId);
                cmd.Parameters.AddWithValue("@catID", catId);
                return (int)cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Same as above, for the M assign level.
        /// </summary>
        internal override int GetPriceListItemsCountForCatAndAssignLevelM(string catId)
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();

                var cmd = dbconn.CreateCommand();
                cmd.CommandText = MdbPriceListSqlGenerator.GetPriceListItemCountForCatAndAssignLevelM();
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@publishSetID", PublishSetIdent.PublishSetId);
                cmd.Parameters.AddWithValue("@catID", catId);
                return (int)cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Deletes the category's items for the S assign level. It opens its own connection and
        /// uses no transaction.
        /// </summary>
        internal override void RemovePriceListItemsForCatAndAssignLevelS(string catId)
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();

                var cmd = dbconn.CreateCommand();
                cmd.CommandText = MdbPriceListSqlGenerator.RemovePriceListItemsForCatAndAssignLevelS();
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@publishSetID", PublishSetIdent.PublishSetId);
                cmd.Parameters.AddWithValue("@catID", catId);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Same as above, for the M assign level.
        /// </summary>
        internal override void RemovePriceListItemsForCatAndAssignLevelM(string catId)
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();

                var cmd = dbconn.CreateCommand();
                cmd.CommandText = MdbPriceListSqlGenerator.RemovePriceListItemsForCatAndAssignLevelM();
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@publishSetID", PublishSetIdent.PublishSetId);
                cmd.Parameters.AddWithValue("@catID", catId);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes the publish set's items that the generator's query treats as invalid for the S
        /// assign level.
        /// </summary>
        internal override void RemovePriceListItemsInvalidForAssignLevelS()
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();

                var cmd = dbconn.CreateCommand();
                cmd.CommandText = MdbPriceListSqlGenerator.RemovePriceListItemsInvalidForAssignLevelS();
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@publishSetID", PublishSetIdent.PublishSetId);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Same as above, for the M assign level.
        /// </summary>
        internal override void RemovePriceListItemsInvalidForAssignLevelM()
        {
            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();

                var cmd = dbconn.CreateCommand();
                cmd.CommandText = MdbPriceListSqlGenerator.RemovePriceListItemsInvalidForAssignLevelM();
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@publishSetID", PublishSetIdent.PublishSetId);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds one Text column, named after the property, to the property table through DAO. The
        /// column is defined through ConfigTableColumnDef.GetForNew for the PriceExt table type.
        /// </summary>
        internal override void AddPriceListPropColumn(string propId)
        {
            string tableName = GetPriceListPropTableName(PublishSetIdent.PublishSetId);

            using (var dao = MdbDaoSession.Open(_mdbFilePath))
            {
                try
                {
                    dao.AddColumn(tableName, ConfigTableColumnDef.GetForNew(ConfigTableType.PriceExt, propId, ConfigDataType.Text, false, false, false, default(float?)));
                }
                catch
                {
                    dao.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Adds several columns in list order through one OleDb session. An empty list adds
        /// nothing.
        /// </summary>
        internal override void AddPriceListPropColumns(List<string> propIds)
        {
            string tableName = GetPriceListPropTableName(PublishSetIdent.PublishSetId);

            using (var ole = MdbOleDbSession.Open(ConnectionString))
            {
                try
                {
                    // If one column fails, the loop stops; Rollback is called and the exception is
                    // rethrown. Columns later in the list are not attempted.
                    foreach (string propId in propIds)
                        ole.AddPriceListPropColumn(tableName, propId);
                }
                catch
                {
                    ole.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Clears the given property values for the category's rows. The table name and the
        /// property ids are written into the SQL text; the publish set and category are bound as
        /// parameters.
        /// </summary>
        internal override void ClearPriceListPropDataForCategory(string catId, IEnumerable<string> propIds)
        {
            string tableName = GetPriceListPropTableName(PublishSetIdent.PublishSetId);

            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();

                var cmd = dbconn.CreateCommand();
                cmd.CommandText = MdbPriceListSqlGenerator.ClearPriceListPropDataForCategory(tableName, propIds);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@publishSetID", PublishSetIdent.PublishSetId);
                cmd.Parameters.AddWithValue("@catID", catId);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Drops the property's column from this publish set's property table through DAO, and
        /// rolls back on any failure.
        /// </summary>
        internal override void DeletePriceListPropColumn(string propId)
        {
            string tableName = GetPriceListPropTableName(PublishSetIdent.PublishSetId);

            using (var dao = MdbDaoSession.Open(_mdbFilePath))
            {
                try
                {
                    dao.DeleteColumn(tableName, propId);
                }
                catch
                {
                    dao.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Deletes rows whose listed property columns the generated SQL finds empty. Everything,
        /// including the table name, is in the text, so no parameters are added.
        /// </summary>
        internal override void DeleteEmptyPriceListPropRows(IEnumerable<string> propIds)
        {
            string tableName = GetPriceListPropTableName(PublishSetIdent.PublishSetId);

            using (var dbconn = new OleDbConnection(ConnectionString))
            {
                dbconn.Open();

                var cmd = dbconn.CreateCommand();
                cmd.CommandText = MdbPriceListSqlGenerator.DeleteEmptyPriceListPropRows(tableName, propIds);
                cmd.CommandType = CommandType.Text;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Renames a property column through DAO. Any row data already in the column is not touched
        /// here.
        /// </summary>
        internal override void RenamePriceListPropColumn(string oldPropId, string newPropId)
        {
            string tableName = GetPriceListPropTableName(PublishSetIdent.PublishSetId);

            using (var dao = MdbDaoSession.Open(_mdbFilePath))
            {
                try
                {
                    dao.RenameColumn(tableName, oldPropId, newPropId);
                }
                catch
                {
                    dao.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Retrieves the table names of the workspace and caches the result. Each call
        /// to this method after the last refresh (initial retrieval) will thus fetch
        /// the table names from the cache rather than the data source.
        /// </summary>
        /// <param name="forceRefresh">
        /// A value indicating whether the cache shall be refreshed before retrieving
        /// the table names.
        /// </param>
        /// <returns>
        /// A <see cref="HashSet{T}"/> of <see cref="string"/> representing the names.
        /// This set is also assigned the <see cref="_tableNames"/> field.
        /// </returns>
        private HashSet<string> getTableNames(bool forceRefresh)
        {
            // reset cached table names if the caller wants to force querying
            if (forceRefresh)
                _tableNames = null;
            // The cache is checked outside the lock first, so calls that find it filled do not
            // wait on the lock.
            if (_tableNames != null)
                return _tableNames;

            // otherwise, query new list of table names...
            lock (_getTableNamesSync)
            {
                // The check is repeated inside the lock, so threads that waited do not reload
                // names another thread has just loaded.
                if (_tableNames == null)
                {
                    // The names are loaded through a short-lived OleDb session and replace the
                    // cached set.
                    using (var cat = MdbOleDbSession.Open(ConnectionString))
                        _tableNames = cat.GetTableNames();
                }
            }

            // Returns the cached set itself, not a copy.
            return _tableNames;
        }

        /// <summary>
        /// Determines whether a table with the specified name exists in the
        /// underlying data source.
        /// </summary>
        /// <param name="tableName">
        /// The name of the table to be checked for existence.
        /// </param>
        /// <param name="forceRefresh">
        /// A value indicating whether the cache is refreshed when querying table names
        /// in respect to which this method determines whether the specified table exists.
        /// </param>
        /// <returns>
        /// A value indicating whether the specified table exists.
        /// </returns>
        private bool tableExists(string tableName, bool forceRefresh)
        {
            // A null or empty name returns false without reading the cache.
            if (string.IsNullOrEmpty(tableName))
                return false;
            // The match follows the comparer of the set returned by GetTableNames.
            return getTableNames(forceRefresh).Contains(tableName);
        }

        #endregion
    }
}
