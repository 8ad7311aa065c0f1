/*
 * Supplies list compilation data from a given connection: enabled language ids, whether a language
 * list table supports a language, the lists in a publish set, and list table names.
 */
using System.Collections.Generic;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.MPC.Common.Compiler;

namespace Renlerio.MPC.Common.DAL.Interfaces
{
    internal interface IListCompilerDataService
    {
        bool IsListLangSupported(string langListTableName, string langId, DataConnectionInfo connectionInfo);

        IEnumerable<string> GetEnabledLangIds(DataConnectionInfo connectionInfo);

        IEnumerable<ListCompilerInfo> GetLists(int publishSetId, DataConnectionInfo connectionInfo);

        IEnumerable<string> GetListTableNames(DataConnectionInfo db);
    }
}
