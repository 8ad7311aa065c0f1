using System.Collections.Generic;
using System.Linq;
using Renlerio.Common.DataAccess;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.MPC.Common.DAL.Interfaces;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.DAL.Services
{
    public class FormatCompilerDataService : IFormatCompilerDataService
    {
        /// <summary>
        /// The distinct formats of the properties (CT_Property: TypeData, the design-time
        /// [Format] and the FormatDescriptor), each resolved as MasterProperty resolves it.
        /// </summary>
        public IEnumerable<PropertyFormatBase> GetFormats(DataConnectionInfo db)
        {
            const string sql = @"
SELECT DISTINCT p.TypeData, p.[Format], CAST(p.FormatDescriptor AS NVARCHAR(MAX))
FROM   dbo.CT_Property p
WHERE  p.[Format] IS NOT NULL OR p.FormatDescriptor IS NOT NULL";

            return Data.GetDataRows(sql, db, dr => MasterProperty.GetFormat(toDataType(dr.StringOrNull(0)), dr.StringOrNull(1), dr.StringOrNull(2), null))
                .Where(format => format != null)
                .ToList();
        }

        /// <summary> TypeData starts with N for numbers (D for dates, which are numbers too), B for booleans; the rest is text. </summary>
        private static PropertyDataType toDataType(string typeData)
        {
            switch (string.IsNullOrEmpty(typeData) ? 'T' : char.ToUpperInvariant(typeData[0]))
            {
                case 'N':
                case 'D':
                    return PropertyDataType.Number;
                case 'B':
                    return PropertyDataType.Boolean;
                default:
                    return PropertyDataType.Text;
            }
        }
    }
}
