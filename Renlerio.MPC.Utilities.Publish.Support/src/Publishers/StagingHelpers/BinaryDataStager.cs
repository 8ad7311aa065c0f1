/*
 * Stages binary column contents for publishing. Each query in a fixed list runs through the
 * publish context's query engine, and one shared reader callback turns every returned row into a
 * manifest binary entry plus a .bin file in the binaries staging folder. The notify delegate is
 * called before and after each row. A false reply stops the current reader and skips the remaining
 * queries, so Stage returns false.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;

using Renlerio.Common.DataAccess;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.MPC.Utilities.Publish.Support.Publishers.StagingHelpers
{
    internal static class BinaryDataStager
    {
        #region Public Types

        /// <summary>
        /// Progress sink; returning false asks the staging run to stop.
        /// </summary>
        public delegate bool NotifyDelegate(string message, PublishEventType eventType, bool detailOnly);

        #endregion

        public static bool Stage(PublishManifest manifest, MpcContext pubContext, NotifyDelegate notify)
        {
            // One callback serves every query, and the table, key and field names for each query
            // arrive through info. Columns are read by position, so each query must select the
            // key, the display name and the binary content in that order.
            var callback = new DataReaderCallback<bool, BinaryQueryInfo>((dr, info) => {
                while (dr.Read())
                {
                    var publishManifest_keyFieldValue = dr.GetString(0);
                    var publishManifest_displayName = dr.GetString(1);
                    if (!notify("Staging binary data: " + publishManifest_displayName, PublishEventType.Detail, false))
                        return false;

                    // Calling GetBytes with a null buffer yields the full field length, which
                    // sizes the array for the second call that copies the data.
                    var length = (int)dr.GetBytes(2, 0L, null, 0, 0);
                    var bytes = new byte[length];
                    dr.GetBytes(2, 0L, bytes, 0, length);

                    // Example: publish set G, table CT_DotNetAssembly and key 42 give
                    // G_CT_DotNetAssembly_42.bin.
                    var publishManifest_staticFileName = pubContext.TargetInfo.Ident.PublishSetGuid + "_" + info.TableName + "_" + publishManifest_keyFieldValue + ".bin";
                    manifest.AddBinary(new PublishManifestBinaryInfo(publishManifest_displayName, publishManifest_keyFieldValue, publishManifest_staticFileName, info.TableName, info.KeyFieldName, info.FieldName, info.ForInsertOnPublish));
                    File.WriteAllBytes(Path.Combine(pubContext.GetStagingFolder(NamedStagingFolder.Binaries), publishManifest_staticFileName), bytes);

                    if (!notify("Staged binary data:  " + publishManifest_displayName, PublishEventType.Detail, false))
                        return false;
                }

                return true;
            });

            var success = true;
            foreach (BinaryQueryInfo qInfo in getQueries())
            {
                using (var cmd = new OleDbCommand(qInfo.SQL))
                {
                    cmd.CommandTimeout = TableStageParams.CommandTimeout;
                    // The &= keeps a failure sticky, and the check below then breaks out so later
                    // queries are skipped.
                    success &= pubContext.QueryEngine.GetData<bool, BinaryQueryInfo>(cmd, qInfo, callback, false);
                }

                if (!success)
                    break;
            }

            return success;
        }

        private static IEnumerable<BinaryQueryInfo> getQueries()
        {
            // Only assembly rows with non-null content are selected; DisplayName joins name and
            // version, so A and 1.0 give "A, Version 1.0".
            yield return new BinaryQueryInfo()
            {
                TableName = "CT_DotNetAssembly",
                KeyFieldName = "DotNetAssemblyID",
                FieldName = "Content",
                SQL = "SELECT DotNetAssemblyID, AssemblyName + ', Version ' + Version AS DisplayName, Content FROM CT_DotNetAssembly WHERE Content IS NOT NULL",
                ForInsertOnPublish = false,
            };
        }

        #region Private Types

        private class BinaryQueryInfo
        {
            public string TableName, KeyFieldName, FieldName, SQL;
            public bool ForInsertOnPublish;
        }

        #endregion
    }
}
