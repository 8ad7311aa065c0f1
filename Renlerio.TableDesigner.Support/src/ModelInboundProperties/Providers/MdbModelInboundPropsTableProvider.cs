/*
 * Reads and writes model inbound property rows for one publish set in an Access database through
 * MdbOleDbSession. The publish set is resolved once at construction, and every statement binds its
 * PublishSetId. Each operation opens its own session, takes SQL text from
 * MdbModelInboundPropsGenerator, binds parameters and disposes the session on return. Insert and
 * update pass each item to a private helper that builds a fresh command on the shared session.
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
using Renlerio.TableDesigner.Support.Providers;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;

namespace Renlerio.TableDesigner.Support.ModelInboundProperties.Providers
{
    /// <summary>
    /// This class represents the data provider for model inbound properties in an Microsoft Access database (.mdb).
    /// </summary>
    public sealed class MdbModelInboundPropsTableProvider : ModelInboundPropsTableProviderBase
    {
        #region CTOR

        /// <summary>
        /// Both public constructors turn a Guid or int key into a PublishSetIdentifier through
        /// MdbConfigTableProvider.ResolvePubSetId with the same connection string, then chain here.
        /// </summary>
        private MdbModelInboundPropsTableProvider(PublishSetIdentifier pubSetId, string connectionString) : base(pubSetId, connectionString)
        {
        }

        /// <param name="publishSetGuid">The <see cref="T:System.Guid" /> of the publis set.</param>
        /// <param name="connectionString">The connection string of the relevant database.</param>
        public MdbModelInboundPropsTableProvider(Guid publishSetGuid, string connectionString) : this(MdbConfigTableProvider.ResolvePubSetId(publishSetGuid, connectionString), connectionString)
        {
        }

        /// <param name="publishSetId">The <see cref="int"/> of the publish set.</param>
        /// <param name="connectionString">The connection string of the relevant database.</param>
        public MdbModelInboundPropsTableProvider(int publishSetId, string connectionString) : this(MdbConfigTableProvider.ResolvePubSetId(publishSetId, connectionString), connectionString)
        {
        }

        #endregion CTOR

        #region Overridden methods

        /// <summary>
        /// Returns one item per row the query yields for this publish set, or an empty list when
        /// there are none; each item gets the row's raw values plus a column-name-to-ordinal map.
        /// </summary>
        internal override List<ConfigModelInboundPropsItem> GetModelInboundPropsItems()
        {
            List<ConfigModelInboundPropsItem> result = new List<ConfigModelInboundPropsItem>();

            using (MdbOleDbSession dbConn = MdbOleDbSession.Open(this.ConnectionString))
            {
                OleDbCommand cmdGetModelInboundPropsItems = dbConn.CreateCommand(MdbModelInboundPropsGenerator.GetModelInboundPropsItems());
                // OleDb binds parameters by position, not by name, so the AddWithValue order must
                // match the placeholder order in the generated SQL.
                cmdGetModelInboundPropsItems.Parameters.AddWithValue("@publishSetId", this.PublishSetIdent.PublishSetId);

                using (OleDbDataReader dr = cmdGetModelInboundPropsItems.ExecuteReader())
                {
                    // Built once, because every row has the same columns; ToDictionary throws if
                    // two result columns share a name.
                    var columnOrdinals = dr.GetSchemaTable().Rows.Cast<DataRow>().ToDictionary(row => (string)row["ColumnName"],
                                                                                               row => (int)row["ColumnOrdinal"]);
                    while (dr.Read())
                    {
                        object[] values = new object[dr.FieldCount];
                        // GetValues fills the array in column order, so index i lines up with the
                        // ordinal stored for that column's name.
                        dr.GetValues(values);
                        result.Add(new ConfigModelInboundPropsItem(values, columnOrdinals));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A null list returns without opening a session. Items are written one by one with no
        /// transaction, so if item 3 of 5 fails, items 1 and 2 stay inserted and 4 and 5 are never
        /// attempted.
        /// </summary>
        internal override void InsertModelInboundPropsItems(List<ConfigModelInboundPropsItem> newItems)
        {
            if (newItems == null)
            {
                return;
            }
            using (MdbOleDbSession dbConn = MdbOleDbSession.Open(this.ConnectionString))
            {
                try
                {
                    foreach (ConfigModelInboundPropsItem item in newItems)
                    {
                        insertModelInboundPropsItem(dbConn, item);
                    }
                }
                catch (OleDbException e)
                {
                    // Only an OleDbException is logged here; the bare throw rethrows it with its
                    // original stack, and other exception types pass up unlogged.
                    Log.WriteException(e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Same shape as insert: null is a no-op, and each update runs on its own, so a failure
        /// leaves earlier updates applied.
        /// </summary>
        internal override void UpdateModelInboundPropsItems(List<ConfigModelInboundPropsItem> modifiedItems)
        {
            if (modifiedItems == null)
            {
                return;
            }
            using (MdbOleDbSession dbConn = MdbOleDbSession.Open(this.ConnectionString))
            {
                try
                {
                    foreach (ConfigModelInboundPropsItem item in modifiedItems)
                    {
                        updateModelInboundPropsItem(dbConn, item);
                    }
                }
                catch (OleDbException e)
                {
                    Log.WriteException(e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Null or empty ids give false without touching the database. Otherwise two count queries
        /// run, and false is returned as soon as either counts a match; true comes only when both
        /// counts are zero.
        /// </summary>
        internal override bool PropIdExists(string id)
        {
            if (String.IsNullOrEmpty(id))
            {
                return false;
            }
            using (MdbOleDbSession dbConn = MdbOleDbSession.Open(this.ConnectionString))
            {
                try
                {
                    OleDbCommand cmd = dbConn.CreateCommand(MdbModelInboundPropsGenerator.ExistingInboundPropId());
                    cmd.Parameters.AddWithValue("@publishSetId", this.PublishSetIdent.PublishSetId);
                    cmd.Parameters.AddWithValue("@propId", id);
                    // The scalar is unboxed straight to int, so the generated query must return a
                    // non-null 32-bit count.
                    if ((int) cmd.ExecuteScalar() > 0)
                    {
                        return false;
                    }
                    // A new command is created, so no parameters carry over; both are added again
                    // in placeholder order.
                    cmd = dbConn.CreateCommand(MdbModelInboundPropsGenerator.ExistingPropId());
                    cmd.Parameters.AddWithValue("@publishSetID", this.PublishSetIdent.PublishSetId);
                    cmd.Parameters.AddWithValue("@propId", id);
                    if ((int) cmd.ExecuteScalar() > 0)
                    {
                        return false;
                    }
                }
                catch (Exception e)
                {
                    // Unlike insert and update, every exception type is logged here before being
                    // rethrown.
                    Log.WriteException(e);
                    throw;
                }
            }

            return true;
        }

        /// <summary>
        /// The delete is scoped to this publish set and id; when no row matches, ExecuteNonQuery
        /// affects zero rows and nothing is reported.
        /// </summary>
        internal override void DeleteModelInboundProp(string id)
        {
            if (String.IsNullOrEmpty(id))
            {
                return;
            }
            string strSql = MdbModelInboundPropsGenerator.DeleteModelInboundPropItem();

            using (MdbOleDbSession dbConn = MdbOleDbSession.Open(this.ConnectionString))
            {
                try
                {
                    using (OleDbCommand cmd = dbConn.CreateCommand(strSql))
                    {
                        cmd.Parameters.AddWithValue("@publishSetId", this.PublishSetIdent.PublishSetId);
                        cmd.Parameters.AddWithValue("@propId", id);
                        cmd.ExecuteNonQuery();
                    }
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
        /// DataType is bound as its string form, and DefaultValue passes through CheckDbNull before
        /// binding.
        /// </summary>
        private void insertModelInboundPropsItem(MdbOleDbSession dbConn, ConfigModelInboundPropsItem item)
        {
            OleDbCommand cmdIns = dbConn.CreateCommand(MdbModelInboundPropsGenerator.InsertModelInboundPropsItem());
            cmdIns.Parameters.AddWithValue("@publishSetId", this.PublishSetIdent.PublishSetId);
            cmdIns.Parameters.AddWithValue("@propId", item.PropId);
            cmdIns.Parameters.AddWithValue("@isEnabled", item.IsEnabled);
            cmdIns.Parameters.AddWithValue("@dataType", item.DataType.ToStringValue());
            cmdIns.Parameters.AddWithValue("@defaultValue", item.DefaultValue.CheckDbNull());
            cmdIns.Parameters.AddWithValue("@nullability", item.Nullability);
            cmdIns.ExecuteNonQuery();
        }

        /// <summary>
        /// New values are bound first, then the publish set id and OriginalPropId, in the generated
        /// UPDATE's placeholder order; OriginalPropId is bound apart from PropId so a changed id
        /// can be written.
        /// </summary>
        private void updateModelInboundPropsItem(MdbOleDbSession dbConn, ConfigModelInboundPropsItem item)
        {
            OleDbCommand cmdUpdate = dbConn.CreateCommand(MdbModelInboundPropsGenerator.UpdateModelInboundPropsItem());
            cmdUpdate.Parameters.AddWithValue("@newPropId", item.PropId);
            cmdUpdate.Parameters.AddWithValue("@isEnabled", item.IsEnabled);
            cmdUpdate.Parameters.AddWithValue("@dataType", item.DataType.ToStringValue());
            cmdUpdate.Parameters.AddWithValue("@defaultValue", item.DefaultValue.CheckDbNull());
            cmdUpdate.Parameters.AddWithValue("@nullability", item.Nullability);
            cmdUpdate.Parameters.AddWithValue("@publishSetId", this.PublishSetIdent.PublishSetId);
            cmdUpdate.Parameters.AddWithValue("@oldPropId", item.OriginalPropId);
            cmdUpdate.ExecuteNonQuery();
        }

        #endregion
    }
}
