using System.Collections.Generic;
using System.Linq;
using Renlerio.Common.DataAccess;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.MPC.Common.Compiler;
using Renlerio.MPC.Common.DAL.Interfaces;

namespace Renlerio.MPC.Common.DAL.Services
{
    /// <summary>
    /// Reads the list definitions (CT_ListMaster), the enabled languages (CT_Lang) and the list
    /// tables of a product database for the <see cref="ListCompiler"/>.
    /// </summary>
    internal sealed class ListCompilerDataService : IListCompilerDataService
    {
        /// <summary>
        /// True when the language copy of a list table has a row for the language. The table name
        /// is one <see cref="ListCompilerInfo.BuildListTableName"/> built, already bracketed.
        /// </summary>
        public bool IsListLangSupported(string langListTableName, string langId, DataConnectionInfo connectionInfo)
        {
            var parameters = new ParameterList { { "@langId", langId } };
            return Data.GetValue($"SELECT COUNT(*) FROM {langListTableName} WHERE [LangID] = @langId", parameters, connectionInfo, 0) > 0;
        }

        public IEnumerable<string> GetEnabledLangIds(DataConnectionInfo connectionInfo)
        {
            return Data.GetDataRows("SELECT DISTINCT [LangID] FROM dbo.[CT_Lang] WHERE [IsEnabled] = 1 ORDER BY [LangID]", connectionInfo, dr => dr.GetString(0)).ToList();
        }

        /// <summary>
        /// The lists of the publish set, in list id order. A list has a dependency when it names
        /// the list it depends on; its metadata is the Metadata column's text.
        /// </summary>
        public IEnumerable<ListCompilerInfo> GetLists(int publishSetId, DataConnectionInfo connectionInfo)
        {
            const string sql = "SELECT ListID, ValueColumnName, CASE WHEN ISNULL(DependsOn, N'') = N'' THEN 0 ELSE 1 END, Metadata FROM dbo.CT_ListMaster WHERE PublishSetID = @publishSetID ORDER BY ListID";
            var parameters = new ParameterList { { "@publishSetID", publishSetId } };
            return Data.GetDataRows(sql, parameters, connectionInfo, dr => new ListCompilerInfo(publishSetId,
                dr.GetString(0),
                dr.IsDBNull(1) ? ListCompiler.DefaultValueColumnName : dr.GetString(1),
                dr.GetInt32(2) == 1,
                dr.IsDBNull(3) ? null : dr.GetString(3))).ToList();
        }

        public IEnumerable<string> GetListTableNames(DataConnectionInfo db)
        {
            return Data.GetDataRows("SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = N'dbo' AND TABLE_NAME LIKE N'listt%'", db, dr => dr.GetString(0)).ToList();
        }
    }
}
