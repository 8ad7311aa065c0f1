using System.Collections.Generic;
using Renlerio.Common.DataAccess;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.MPC.Common.Compiler;
using Renlerio.MPC.Common.DAL.Interfaces;
using Renlerio.MPC.Common.DAL.Models;

namespace Renlerio.MPC.Common.DAL.Services
{
    internal class ListCompilerDataService : IListCompilerDataService
    {
        /// <summary>
        /// True when <paramref name="langListTableName"/> (a list's _Lang table, e.g.
        /// dbo.[listt0001_Colors_Lang]) exists and has rows for <paramref name="langId"/>.
        /// </summary>
        public bool IsListLangSupported(string langListTableName, string langId, DataConnectionInfo connectionInfo)
        {
            var exists = Data.GetValue("SELECT CASE WHEN OBJECT_ID(@tableName, N'U') IS NULL THEN 0 ELSE 1 END",
                new ParameterList { { "@tableName", langListTableName } }, connectionInfo, 0);
            // The name is put into the statement only once it is known to name an existing table.
            return exists == 1
                   && Data.GetValue($"SELECT COUNT(*) FROM {langListTableName} WHERE LangID = @langId",
                       new ParameterList { { "@langId", langId } }, connectionInfo, 0) > 0;
        }

        public IEnumerable<string> GetEnabledLangIds(DataConnectionInfo connectionInfo) =>
            Data.GetDataRows("SELECT DISTINCT t.[LangID] FROM dbo.[CT_Lang] t WHERE t.[IsEnabled] = 1", connectionInfo, dr => dr.GetString(0));

        /// <summary> The publish set's lists that are compiled into the site's list scripts: all but runtime lists. </summary>
        public IEnumerable<ListCompilerInfo> GetLists(int publishSetId, DataConnectionInfo connectionInfo)
        {
            const string sql = @"
SELECT ListID, ValueColumnName, DependsOn, CAST(Metadata AS NVARCHAR(MAX))
FROM   dbo.CT_ListMaster
WHERE  PublishSetID = @publishSetId
  AND  (SourceType IS NULL OR SourceType <> @runtimeSourceType)
ORDER BY ListID";

            return Data.GetDataRows(sql, new ParameterList { { "@publishSetId", publishSetId }, { "@runtimeSourceType", (int)ListSourceType.Runtime } }, connectionInfo,
                dr => new ListCompilerInfo(publishSetId, dr.GetString(0), dr.StringOrNull(1), !dr.IsDBNull(2) && dr.GetString(2).Length > 0, dr.StringOrNull(3)));
        }

        /// <summary> The names (without schema) of the database's list tables, listt####_*. </summary>
        public IEnumerable<string> GetListTableNames(DataConnectionInfo db) =>
            Data.GetDataRows("SELECT t.name FROM sys.tables t WHERE t.name LIKE N'listt[0-9][0-9][0-9][0-9][_]%'", db, dr => dr.GetString(0));
    }
}
