using System.Collections.Generic;
using System.Linq;
using Renlerio.MPC.Common.QueryMappingInfo;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common
{
    /// <summary>
    /// A column of a runtime list or query result (Id) and the property token it fills (Target), as
    /// stored in the ColumnMappings of CT_ListMaster and CT_QueryMaster.
    /// </summary>
    public class ListColumnMapping
    {
        public ListColumnMapping(string id, FormulaTokenBase target, string outputParamId = null)
        {
            Id = id;
            Target = target;
            OutputParamId = outputParamId ?? id;
        }

        public string Id { get; }

        /// <summary>
        /// The result column the mapping reads: its alias, else its column name; the id when neither is known.
        /// </summary>
        public string OutputParamId { get; }

        public FormulaTokenBase Target { get; }
    }

    /// <summary>
    /// A mapping as the series compiler places it: with the row, category and data type of the
    /// property sheet row that reads the list or query.
    /// </summary>
    public sealed class ListColumnMappingForPropSheet : ListColumnMapping
    {
        public ListColumnMappingForPropSheet(string id, FormulaTokenBase target, int row, string catId, string typeData, string outputParamId = null)
            : base(id, target, outputParamId)
        {
            Row = row;
            CatId = catId;
            TypeData = typeData;
        }

        public int Row { get; }
        public string CatId { get; }
        public string TypeData { get; }
    }

    public static class ListColumnMappings
    {
        public static IReadOnlyList<ListColumnMapping> Empty { get; } = new ListColumnMapping[0];

        /// <summary>
        /// The column mappings of the stored text (the columnInfo XML that QueryMappings reads) that
        /// name a target; null or unreadable text gives none.
        /// </summary>
        public static IEnumerable<ListColumnMapping> FromStringForRuntime(string mappings)
            => QueryMappings.FromString(mappings).ColumnMappings
                .Where(m => m.Target != null)
                .Select(m => new ListColumnMapping(m.Id, m.Target, string.IsNullOrEmpty(m.Alias) ? m.Name : m.Alias));

        public static IEnumerable<ListColumnMappingForPropSheet> FromStringForRuntimeForPropSheet(string mappings, int row, string catId, string typeData)
            => FromStringForRuntime(mappings)
                .Select(m => new ListColumnMappingForPropSheet(m.Id, m.Target, row, catId, typeData, m.OutputParamId));
    }
}
