/*
 * Reads all property format definitions from the database described by the connection info.
 */
using System.Collections.Generic;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.DAL.Interfaces
{
    public interface IFormatCompilerDataService
    {
        IEnumerable<PropertyFormatBase> GetFormats(DataConnectionInfo db);
    }
}
