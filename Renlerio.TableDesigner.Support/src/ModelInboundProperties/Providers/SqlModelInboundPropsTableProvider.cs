/*
 * Reads and writes model inbound property rows for one publish set in a Microsoft SQL database
 * over a plain OleDbConnection. The publish set is resolved once through SqlCommon at
 * construction, and every statement binds its PublishSetId. Each operation opens its own
 * connection and takes SQL text from SqlModelInboundPropsGenerator. Insert and update run all
 * items in one transaction on one reused command, whose text and parameters the private helpers
 * reset for each item.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using Renlerio.Common;
using Renlerio.Common.Utility;
using Renlerio.DesignCenter.Common.Data;
using Renlerio.TableDesigner.Support.DatabaseHelpers;
using Renlerio.TableDesigner.Support.ModelInboundProperties.Model;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;

namespace Renlerio.TableDesigner.Support.ModelInboundProperties.Providers
{
    /// <summary>
    /// This class represents the data provider for model inbound properties in a Microsoft SQL database.
    /// </summary>
    public sealed class SqlModelInboundPropsTableProvider : ModelInboundPropsTableProviderBase
    {
        #region CTOR

        /// <summary>
        /// Both public constructors turn a Guid or int key into a PublishSetIdentifier through
        /// SqlCommon.ResolvePubSetId with the same connection string, then chain here.
        /// </summary>
        private SqlModelInboundPropsTableProvider(PublishSetIdentifier pubSetId, string connectionString) : base(pubSetId, connectionString)
        {
        }

        /// <param name="publishSetGuid">The <see cref="T:System.Guid" /> of the publis set.</param>
        /// <param name="connectionString">The connection string of the relevant database.</param>
        public SqlModelInboundPropsTableProvider(Guid publishSetGuid, string connectionString) : this(SqlCommon.ResolvePubSetId(publishSetGuid, connectionString), connectionString)
        {
        }

        /// <param name="publishSetId">The <see cref="int"/> of the publish set.</param>
        /// <param name="connectionString">The connection string of the relevant database.</param>
        public SqlModelInboundPropsTableProvider(int publishSetId, string connectionString) : this(SqlCommon.ResolvePubSetId(publishSetId, connectionString), connectionString)
        {
        }

        #endregion CTOR

        #region Overridden methods

        /// <summary>
        /// Builds one item per returned row, or an empty list when the publish set has none; the
        /// connection is opened explicitly and closed when the using block ends.
        /// </summary>
        internal override List<ConfigModelInboundPropsItem> GetModelInboundPropsItems()
        {
            List<ConfigModelInboundPropsItem> result = new List<ConfigModelInboundPropsItem>();

            using (OleDbConnection conn = new OleDbConnection(this.ConnectionString))
            {
                conn.Open();
                OleDbCommand cmd = conn.CreateCommand();
                cmd.CommandText = SqlModelInboundPropsGenerator.GetModelInboundPropsItems();
                cmd.CommandType = CommandType.Text;
                // Only this read sets SupportGlobals.CommandTimeout; the other commands here keep
                // the OleDbCommand default of 30 seconds.
                cmd.CommandTimeout = SupportGlobals.CommandTimeout;
                // OleDb binds by position, so parameter order must follow the placeholders in the
                // generated text.
                cmd.Parameters.AddWithValue("@publishSetId", this.PublishSetIdent.PublishSetId);

                using (OleDbDataReader dr = cmd.ExecuteReader())
                {
                    // The column-name-to-ordinal map is taken from the reader's schema once per
                    // query; duplicate column names make ToDictionary throw.
                    var columnOrdinals = dr.GetSchemaTable().Rows.Cast<DataRow>().ToDictionary(row => (string)row["ColumnName"],
                                                                                               row => (int)row["ColumnOrdinal"]);
                    while (dr.Read())
                    {
                        object[] values = new object[dr.FieldCount];
                        // GetValues fills the array in column order, matching the ordinals in
                        // columnOrdinals.
                        dr.GetValues(values);
                        result.Add(new ConfigModelInboundPropsItem(values, columnOrdinals));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A null list is a no-op. Otherwise every item is inserted in one transaction, so either
        /// all rows commit or, on an OleDbException, the rollback undoes the rows already written.
        /// An empty list commits an empty transaction.
        /// </summary>
        internal override void InsertModelInboundPropsItems(List<ConfigModelInboundPropsItem> newItems)
        {
            if (newItems == null)
            {
                return;
            }
            using (OleDbConnection conn = new OleDbConnection(this.ConnectionString))
            {
                conn.Open();
                OleDbTransaction tran = conn.BeginTransaction();
                try
                {
                    OleDbCommand cmd = conn.CreateCommand();
                    // OleDb requires a command on a connection with a pending transaction to be
                    // enlisted in it; without this, ExecuteNonQuery throws
                    // InvalidOperationException.
                    cmd.Transaction = tran;
                    foreach (ConfigModelInboundPropsItem item in newItems)
                    {
                        insertModelInboundPropsItem(cmd, item);
                    }
                    tran.Commit();
                }
                catch (OleDbException e)
                {
                    // Transaction.Connection is null once the transaction is no longer usable, so
                    // Rollback is skipped rather than raising a second exception that would hide
                    // the first.
                    if (tran?.Connection != null)
                    {
                        tran.Rollback();
                    }
                    // Only an OleDbException triggers rollback and logging; the bare throw keeps
                    // the original stack for the caller.
                    Log.WriteException(e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Mirrors insert: one transaction covers every update, so a failing item undoes the
        /// earlier updates in the same call.
        /// </summary>
        internal override void UpdateModelInboundPropsItems(List<ConfigModelInboundPropsItem> modifiedItems)
        {
            if (modifiedItems == null)
            {
                return;
            }
            using (OleDbConnection conn = new OleDbConnection(this.ConnectionString))
            {
                conn.Open();
                OleDbTransaction tran = conn.BeginTransaction();
                try
                {
                    OleDbCommand cmd = conn.CreateCommand();
                    cmd.Transaction = tran;
                    foreach (ConfigModelInboundPropsItem item in modifiedItems)
                    {
                        updateModelInboundPropsItem(cmd, item);
                    }
                    tran.Commit();
                }
                catch (OleDbException e)
                {
                    if (tran?.Connection != null)
                    {
                        tran.Rollback();
                    }
                    Log.WriteException(e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Null or empty ids give false without connecting. Both count queries share one command;
        /// false is returned when either finds the id in this publish set, and true only when both
        /// counts are zero.
        /// </summary>
        internal override bool PropIdExists(string id)
        {
            if (String.IsNullOrEmpty(id))
            {
                return false;
            }
            using (OleDbConnection conn = new OleDbConnection(this.ConnectionString))
            {
                conn.Open();
                try
                {
                    OleDbCommand cmd = conn.CreateCommand();
                    cmd.CommandText = SqlModelInboundPropsGenerator.ExistingInboundPropId();
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@publishSetId", this.PublishSetIdent.PublishSetId);
                    cmd.Parameters.AddWithValue("@propId", id);
                    // The scalar is unboxed straight to int, so the generated query must return a
                    // non-null 32-bit count.
                    if ((int)cmd.ExecuteScalar() > 0)
                    {
                        return false;
                    }
                    // The list must be cleared before reuse; otherwise the two new parameters
                    // would follow the old two and bind to the wrong placeholders.
                    cmd.Parameters.Clear();
                    cmd.CommandText = SqlModelInboundPropsGenerator.ExistingPropId();
                    cmd.CommandType = CommandType.Text;
                    // The different capitalisation of this name has no effect, since OleDb matches
                    // by position.
                    cmd.Parameters.AddWithValue("@publishSetID", this.PublishSetIdent.PublishSetId);
                    cmd.Parameters.AddWithValue("@propId", id);
                    if ((int)cmd.ExecuteScalar() > 0)
                    {
                        return false;
                    }
                }
                catch (Exception e)
                {
                    Log.WriteException(e);
                    throw;
                }
            }
            return true;
        }

        /// <summary>
        /// The delete is limited to this publish set, and an id with no row simply affects zero
        /// rows without error.
        /// </summary>
        internal override void DeleteModelInboundProp(string id)
        {
            if (String.IsNullOrEmpty(id))
            {
                return;
            }
            using (OleDbConnection conn = new OleDbConnection(this.ConnectionString))
            {
                conn.Open();
                try
                {
                    OleDbCommand cmd = conn.CreateCommand();
                    cmd.CommandText = SqlModelInboundPropsGenerator.DeleteModelInboundPropItem();
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@publishSetId", this.PublishSetIdent.PublishSetId);
                    cmd.Parameters.AddWithValue("@propId", id);
                    cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    Log.WriteException(e);
                    throw;
                }
            }
        }

        #endregion Overridden methods

        #region Non-Overridden methods

        /// <summary>
        /// The shared command carries the transaction across every item, so its text is reset and
        /// its parameters cleared on each call; without Clear the list would grow by six per item.
        /// </summary>
        private void insertModelInboundPropsItem(OleDbCommand cmd, ConfigModelInboundPropsItem item)
        {
            cmd.CommandText = SqlModelInboundPropsGenerator.InsertModelInboundPropsItem();
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@publishSetId", this.PublishSetIdent.PublishSetId);
            cmd.Parameters.AddWithValue("@propId", item.PropId);
            cmd.Parameters.AddWithValue("@isEnabled", item.IsEnabled);
            // DataType is stored as its string form, and DefaultValue passes through CheckDbNull
            // before binding.
            cmd.Parameters.AddWithValue("@dataType", item.DataType.ToStringValue());
            cmd.Parameters.AddWithValue("@defaultValue", item.DefaultValue.CheckDbNull());
            cmd.Parameters.AddWithValue("@nullability", item.Nullability);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Clears the shared command, then binds the new values first and the publish set id and
        /// OriginalPropId last, in the generated UPDATE's placeholder order; OriginalPropId is
        /// bound apart from PropId so a changed id can be written.
        /// </summary>
        private void updateModelInboundPropsItem(OleDbCommand cmd, ConfigModelInboundPropsItem item)
        {
            cmd.CommandText = SqlModelInboundPropsGenerator.UpdateModelInboundPropsItem();
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@newPropId", item.PropId);
            cmd.Parameters.AddWithValue("@isEnabled", item.IsEnabled);
            cmd.Parameters.AddWithValue("@dataType", item.DataType.ToStringValue());
            cmd.Parameters.AddWithValue("@defaultValue", item.DefaultValue.CheckDbNull());
            cmd.Parameters.AddWithValue("@nullability", item.Nullability);
            cmd.Parameters.AddWithValue("@publishSetId", this.PublishSetIdent.PublishSetId);
            cmd.Parameters.AddWithValue("@oldPropId", item.OriginalPropId);
            cmd.ExecuteNonQuery();
        }

        #endregion
    }
}
