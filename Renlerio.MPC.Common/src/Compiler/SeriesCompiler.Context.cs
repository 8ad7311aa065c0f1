using System.Collections.Generic;

namespace Renlerio.MPC.Common.Compiler
{
    public sealed partial class SeriesCompiler
    {
        /// <summary>
        /// A category's state formula (CT_SeriesCat): its id and type ("N" for a number, else a
        /// date). Such a category gets an extra OverrideState row after its header.
        /// </summary>
        private sealed class CatStateFormulaData
        {
            public string FormulaId { get; set; }
            public string FormulaType { get; set; }
        }

        /// <summary>
        /// A list or query whose column mappings are written into the prop sheet after the
        /// categories: its id, the list it depends on, its behavior and the mappings.
        /// </summary>
        private sealed class InfoContext
        {
            public string ObjectId { get; set; }
            public string DependsOn { get; set; }
            public int Behavior { get; set; }
            public IReadOnlyList<ListColumnMapping> ColumnMappings { get; set; }
        }
    }
}
