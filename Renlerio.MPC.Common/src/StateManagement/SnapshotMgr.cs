/*
 * Saves, reads and deletes configuration snapshots, which are line item XML, in CT_ConfigSnapshot.
 * Rows are scoped to the host system, entity type and entity id, and for most operations also to
 * the current user. The constructor caches each existing snapshot's ConfigID and its time in the
 * user's time zone. Write and the Delete methods update that cache only after the database step
 * succeeds. Write, TryRetrieveXml and the Delete methods log exceptions instead of throwing them.
 * Line item id -1 stands for the configuration of a line item that has not been created yet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Renlerio.Common.AbstractDataTypes;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.MPC.Common.Documents;
using Renlerio.MPC.Common.Utility;
using Microsoft.Data.SqlClient;

namespace Renlerio.MPC.Common.StateManagement
{
    public sealed class SnapshotMgr
    {
        public SnapshotMgr(UserState userState)
        {
            // A null argument falls back to UserState.Get(true).
            _userState = userState ?? UserState.Get(true);
            // Read once; afterwards the cache changes only through this instance's own writes and
            // deletes.
            _snapshots = getExistingFromDb();
        }

        public bool Any()
        {
            return _snapshots.Count > 0;
        }

        public bool Exists(int lineItemId)
        {
            return _snapshots.ContainsKey(lineItemId);
        }

        /// <summary>
        /// When no snapshot exists, the default DateTime is still converted, and the method returns
        /// false.
        /// </summary>
        public bool TryGetTimeStamp(int lineItemId, out CulturedDateTime result)
        {
            var hasTimestamp = _snapshots.TryGetValue(lineItemId, out var timestamp);

            result = timestamp.WithCulture(_userState.UILanguageCulture);
            return hasTimestamp;
        }

        public void Write(SnapshotType type)
        {
            try
            {
                // If the snapshot mode, the snapshot type, permissions or the interaction mode
                // rule this out, it returns silently.
                if (!isValidToWrite(type, ExpSettings.Site.CPQ.SnapshotMode))
                {
                    return;
                }

                var compatEngine = _userState.CompatEngineGraph.GetRootCompatEngine();

                var lineItemId = compatEngine.LineItemId;
                var configXml = new Documents.Configuration(compatEngine)
                    .GetLineItemXml(ConfigurationOptions.Snapshot);
                var writtenOn = writeToDb(type, lineItemId, configXml);
                // writtenOn is DateTime.UtcNow from writeToDb, converted to the user's time zone
                // so that it matches the values loaded by getExistingFromDb.
                _snapshots[lineItemId] = DateTimeUtil.GetUserLocalDateTime(writtenOn, _userState.TimeZone);
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Error saving current configuration snapshot: " + ex.Message);
            }
        }

        /// <summary>
        /// The mode must not be Disabled, and OnSave mode allows only Save snapshots. For example,
        /// an OnSave mode with any other type returns false. The user must also be able to save,
        /// the session must not be in WebService mode, and a configuration must be in progress.
        /// </summary>
        private bool isValidToWrite(SnapshotType type, ConfigSnapshotMode mode)
        {
            return mode != ConfigSnapshotMode.Disabled
                && (mode != ConfigSnapshotMode.OnSave || type == SnapshotType.Save)
                && _userState.UserAccess.CanSave()
                && _userState.InitSettings.InteractionMode != WebConfiguratorInteractionMode.WebService
                && UserState.Util.InConfiguration(_userState);
        }

        public bool TryRetrieveXml(int lineItemId, out string result)
        {
            try
            {
                // Returns false on an error or without view permission. Otherwise it returns true
                // once the query runs, whether or not a row matched.
                return tryRetrieveXmlFromDb(lineItemId, out result);
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Error retrieving configuration snapshot: " + ex.Message);
                result = null;
                return false;
            }
        }

        public void Delete(int lineItemId = -1)
        {
            try
            {
                // The default -1 is replaced by the current root line item, which is itself -1
                // when there is no root engine or it is not in configuration.
                if (-1 == lineItemId) { lineItemId = resolveLineNumber(); }
                if (deleteFromDbImpl(lineItemId, false)) { _snapshots.Remove(lineItemId); }
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Error deleting current configuration snapshot: " + ex.Message);
            }
        }

        public void DeleteNew()
        {
            // Deletes the current user's -1 line item snapshot.
            try { if (deleteFromDbImpl(-1, false)) { _snapshots.Remove(-1); } }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Error deleting new configuration snapshot: " + ex.Message);
            }
        }

        public void DeleteAll(int lineItemId)
        {
            // Deletes the line item's snapshots for every user under the header, and only when the
            // user can save.
            try { if (deleteFromDbImpl(lineItemId, true)) { _snapshots.Remove(lineItemId); } }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Error deleting specific configuration snapshots: " + ex.Message);
            }
        }

        public void DeleteAllForHeader()
        {
            // Deletes every snapshot for the header, whatever its user or line item, and so clears
            // the entire cache.
            try { if (deleteAllForHeaderFromDbImpl()) { _snapshots.Clear(); } }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Error deleting specific configuration snapshots: " + ex.Message);
            }
        }

        private DataCommand createCommand(string sql, int? configId = null, bool factorUser = true)
        {
            var cm = new DataCommand(sql, CommandType.Text);
            var cfg = _userState.ConfigContext;

            // Nulls become empty strings so that the equality filters still compare against a
            // value.
            cm.AddParameter("@hostSystem", DataType.String, 50).Value = cfg.HostSystem ?? string.Empty;
            cm.AddParameter("@hostEntityType", DataType.String, 50).Value = cfg.HostHeaderType ?? string.Empty;
            cm.AddParameter("@hostEntityID", DataType.String, 100).Value = cfg.HostHeaderId ?? string.Empty;

            // Queries built on DefaultParameters need @createdBy; deleteAll passes factorUser
            // false because BaseParameters has no @createdBy.
            if (factorUser) { cm.AddParameter("@createdBy", DataType.String, 255).Value = cfg.UserId; }

            if (configId.HasValue) { cm.AddParameter("@configID", DataType.Int32).Value = configId; }

            return cm;
        }

        private Dictionary<int, DateTime> getExistingFromDb()
        {
            var result = new Dictionary<int, DateTime>();
            try
            {
                const string sql = "SELECT ConfigID, CreatedOn FROM dbo.CT_ConfigSnapshot "
                    + "WHERE " + DefaultParameters;
                using (var cm = createCommand(sql))
                using (var dr = Data.GetDataReader(cm))
                {
                    while (dr.Read())
                    {
                        // Dictionary.Add throws on a repeated ConfigID; the catch then logs it and
                        // returns the entries read so far.
                        result.Add(dr.GetInt32(0), DateTimeUtil.GetUserLocalDateTime(dr.GetDateTime(1), _userState.TimeZone));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Error during retrieval of configuration snapshot information: " + ex.Message);
            }
            return result;
        }

        private DateTime writeToDb(SnapshotType type, int lineItemId, string xml)
        {
            // This upserts: it updates the row matching this user, header and line item if one
            // exists, and otherwise inserts one.
            const string sql = "DECLARE @ID int;"
                + "SELECT @ID = ID FROM CT_ConfigSnapshot WHERE " + DefaultParameters
                + IncludeConfigId + "; "
                + "IF ( @ID IS NOT NULL ) "
                + "BEGIN "
                + " UPDATE CT_ConfigSnapshot SET SnapshotType = @snapshotType, CreatedOn = @createdOn, ConfigXml = @xml WHERE ID = @ID "
                + "END "
                + "ELSE "
                + "BEGIN "
                + " INSERT INTO CT_ConfigSnapshot (SnapshotType, HostSystem, HostEntityType, HostEntityID, ConfigID, ConfigXml, CreatedOn, CreatedBy) "
                + " VALUES (@snapshotType, @hostSystem, @hostEntityType, @hostEntityId, @configID, @xml, @createdOn, @createdBy) "
                + "END";
            // UTC is stored in the database and returned to Write for conversion.
            var createdOn = DateTime.UtcNow;

            using (var cm = createCommand(sql, lineItemId))
            {
                cm.AddParameter("@snapshotType", DataType.Int32).Value = (int)type;
                cm.AddParameter("@createdOn", DataType.DateTime).Value = createdOn;
                cm.AddParameter("@xml", DataType.String, -1).Value = xml;
                Data.Execute(cm);
            }

            return createdOn;
        }

        private bool tryRetrieveXmlFromDb(int lineItemId, out string result)
        {
            result = null;

            // Without view permission, the method returns false without querying.
            if (!_userState.UserAccess.CanView()) { return false; }

            const string sql = "SELECT TOP 1 ConfigXml FROM CT_ConfigSnapshot WHERE " + DefaultParameters
                + IncludeConfigId;
            using (var cm = createCommand(sql, lineItemId))
            {
                result = Data.GetValue<string>(cm);
            }

            return true;
        }

        private bool deleteFromDbImpl(int lineItemId, bool deleteAll)
        {
            // Only the all-users delete requires save permission; deleting the user's own snapshot
            // does not.
            if (deleteAll && !_userState.UserAccess.CanSave()) { return false; }

            var sql = "DELETE FROM CT_ConfigSnapshot WHERE " + (deleteAll ? BaseParameters : DefaultParameters);
            sql += IncludeConfigId;

            using (var cm = createCommand(sql, lineItemId, factorUser: !deleteAll))
            {
                Data.Execute(cm);
            }

            return true;
        }

        private bool deleteAllForHeaderFromDbImpl()
        {
            if (!_userState.UserAccess.CanSave()) { return false; }

            const string sql = "DELETE FROM CT_ConfigSnapshot WHERE " + BaseParameters;
            using (var cm = createCommand(sql))
            {
                Data.Execute(cm);
            }

            return true;
        }

        private int resolveLineNumber()
        {
            var root = _userState.CompatEngineGraph.GetRootCompatEngine();
            // Returns -1 when there is no root engine or it is not in configuration.
            return (root == null || !root.InConfiguration) ? -1 : root.LineItemId;
        }

        private readonly UserState _userState;
        /// <summary>
        /// Maps ConfigID, which is -1 for a new line item, to the creation time in the user's time
        /// zone.
        /// </summary>
        private readonly Dictionary<int, DateTime> _snapshots;

        /// <summary>
        /// Filters by header only, so it matches snapshots of all users.
        /// </summary>
        private const string BaseParameters = "HostSystem = @hostSystem AND HostEntityType = @hostEntityType AND HostEntityID = @hostEntityID";
        private const string DefaultParameters = "HostSystem = @hostSystem AND HostEntityType = @hostEntityType AND HostEntityID = @hostEntityID AND CreatedBy = @createdBy";
        private const string IncludeConfigId = " AND ConfigID = @configID";
    }
}
