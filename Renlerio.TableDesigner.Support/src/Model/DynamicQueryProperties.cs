using System;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.TableDesigner.Support.Util;

namespace Renlerio.TableDesigner.Support.Model
{
    /// <summary>
    /// The settings of a dynamic list or query formula apart from its statement and parameters:
    /// where it runs, whether it is conditional or volatile, and (for queries) its result type with
    /// the default and error values. They decide the cell function the formula calls.
    /// </summary>
    public sealed class DynamicQueryProperties
    {
        public DynamicQueryProperties(ConfigTableType tableType, DynamicQuerySourceType sourceType, SavedConnection connection)
        {
            TableType = tableType;
            SourceType = sourceType;
            Connection = connection;
            DataType = FormulaType.Text;
        }

        public ConfigTableType TableType { get; private set; }
        public DynamicQuerySourceType SourceType { get; private set; }
        public SavedConnection Connection { get; set; }

        /// <summary>A conditional formula runs its statement only while <see cref="Condition"/> holds.</summary>
        public bool IsConditional { get; set; }
        public string Condition { get; set; }
        /// <summary>A volatile formula's result is not kept between evaluations.</summary>
        public bool IsVolatile { get; set; }

        public FormulaType DataType { get; set; }
        public string DefaultValue { get; set; }
        public string ErrorValue { get; set; }

        /// <summary>
        /// CreateList… for lists, Query… for queries; then SQL, CRM or Lib by source; then
        /// Volatile and IF as set, e.g. QuerySQLVolatileIF.
        /// </summary>
        public string BuildFunctionName()
        {
            string kind;
            switch (TableType)
            {
                case ConfigTableType.List: kind = "CreateList"; break;
                case ConfigTableType.Query: kind = "Query"; break;
                default: throw new InvalidOperationException(string.Format("A {0} table has no dynamic query function.", TableType));
            }

            string source;
            switch (SourceType)
            {
                case DynamicQuerySourceType.CRMWebService: source = "CRM"; break;
                case DynamicQuerySourceType.DotNetAssembly: source = "Lib"; break;
                default: source = "SQL"; break;
            }

            return kind + source + (IsVolatile ? "Volatile" : string.Empty) + (IsConditional ? "IF" : string.Empty);
        }
    }
}
