using System;
using System.Collections.Generic;
using System.Data;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.MPC.WinApps.Common.Services;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    /// <summary>
    /// Represents detailed published source fields from a CT_PublishSetCatalog instance or a series of CT_PublishSetData
    /// instances comprising a publish set.
    /// </summary>
    public class PublishSetInfo
    {
        /// <summary>
        /// Unique identifier for this publish set.
        /// </summary>
        public Guid Identifier { get; private set; }

        /// <summary>
        /// Name of the publish set.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Date/time (local) the publish set was finished.
        /// </summary>
        public DateTime Date { get; private set; }

        /// <summary>
        /// Windows login name of the user that finished the publish set.
        /// </summary>
        public string User { get; private set; }

        /// <summary>
        /// Name of the machine that ran the publish engine that finished the publish set.
        /// </summary>
        public string Machine { get; private set; }

        /// <summary>
        /// Indicates if the publish set must be re-published due to some change.
        /// </summary>
        public bool PublishRequired { get; private set; }

        /// <summary>
        /// Identifier of the MPC database used as the source of the publish set.
        /// </summary>
        public string SourceDb { get; private set; }

        /// <summary>
        /// Identifier of the MPC database used as the source of the publish set, masked to hide the login credentials.
        /// </summary>
        public string SourceDbMasked { get; private set; }

        /// <summary>
        /// The masked copy is computed once here, with the User ID and Password values replaced by
        /// "******".
        /// </summary>
        internal PublishSetInfo(Guid identifier, string name, DateTime date, string user, string machine, bool publishRequired, string sourceDb)
        {
            Identifier = identifier;
            Name = name;
            Date = date;
            User = user;
            Machine = machine;
            PublishRequired = publishRequired;
            SourceDb = sourceDb;
            SourceDbMasked = StringExt.MaskKeyValueString(sourceDb, new[] { "User ID", "Password" }, "******");
        }

        /// <summary> Retrieves all of the <see cref="PublishSetInfo"/> instances that have been published into the connected Design Center. </summary>
        /// <param name="credentials"> The database credentials </param>
        /// <param name="configDbVersion"> The current version of the MPC DCDB connected to with the <paramref name="credentials"/> value </param>
        public static PublishSetInfo[] GetPublishedPublishSets(DatabaseCredentials credentials, string configDbVersion)
        {
            var publishSets = new List<PublishSetInfo>();

            string querySql;
            // The 05.00.0002 schema keeps publish details in CT_PublishSetData. Every other
            // version reads CT_PublishSetCatalog. The column order must match the reader indexes
            // below.
            if ("05.00.0002" == configDbVersion)
                querySql = "SELECT p.PublishSetGUID, p.Name, d.LastPublished, d.LastPublishedBy, d.LastPublishedMachine, p.IsPublishRequired, d.LastPublishedSourceDB " +
                           "FROM CT_PublishSet p INNER JOIN CT_PublishSetData d ON d.PublishSetID = p.PublishSetID ORDER BY p.Name";
            else
                querySql = "SELECT c.PublishSetGUID, c.Name, c.LastPublished, c.LastPublishedBy, c.LastPublishedMachine, p.IsPublishRequired, c.LastPublishedSourceDB " +
                           "FROM CT_PublishSet p INNER JOIN CT_PublishSetCatalog c ON p.PublishSetID = c.PublishSetID ORDER BY c.Name";

            // Results are ordered by name. A null in any selected column makes the typed Get call
            // throw.
            using (var cmd = new DataCommand(querySql, CommandType.Text))
            {
                cmd.Credentials = credentials;
                using (var dr = Data.GetDataReader(cmd))
                {
                    while (dr.Read())
                    {
                        // The stored time is converted to local time because Date is documented as
                        // local.
                        publishSets.Add(new PublishSetInfo(dr.GetGuid(0), dr.GetString(1), dr.GetDateTime(2).ToLocalTime(),
                            dr.GetString(3), dr.GetString(4), dr.GetBoolean(5), dr.GetString(6)));
                    }
                }

                return publishSets.ToArray();
            }
        }
    }
}
