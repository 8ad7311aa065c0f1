/*
 * Represents a formula token naming a list or lookup table, rendered four ways: formula text,
 * display text, a property-sheet function call and a SQL table name. All three properties are set
 * once, either by the constructor or through Create, which turns a bool into the View or Table
 * choice.
 */
#region Usings


using System.Diagnostics;
using Renlerio.Core.Utility;

#endregion

namespace Renlerio.MPC.Common.Utility
{
  [DebuggerDisplay("{GetDisplayText()}")]
  public sealed class SpecialFormulaToken_TableName : SpecialFormulaToken
  {

    public TableType TableType { get; }

    public string TableId { get; }

    public DatabaseObjectType InternalTableUse { get; }

    public enum DatabaseObjectType { View, Table }

    /// <summary>
    /// Any table type other than List is reported as a Lookup special token.
    /// </summary>
    public SpecialFormulaToken_TableName(TableType tableType, string tableId, DatabaseObjectType internalTableUse) : base(tableType == TableType.List ? SpecialFormulaTokenType.ListTableName : SpecialFormulaTokenType.LookupTableName)
    {
      this.TableType = tableType;
      TableId = tableId;
      InternalTableUse = internalTableUse;
    }

    public static SpecialFormulaToken_TableName Create(TableType tableType, string tableId, bool useTableName) { return new SpecialFormulaToken_TableName(tableType, tableId, useTableName ? DatabaseObjectType.Table : DatabaseObjectType.View); }

    /// <summary>
    /// Output matches the pattern SpecialFormulaToken.Parse reads back.
    /// </summary>
    public override string GetFormulaText() { return string.Format("[&{0}:{1};{2}]", this.TableType, TableId, InternalTableUse); }

    /// <summary>
    /// Leaves out InternalTableUse, so View and Table tokens for the same ID display identically.
    /// </summary>
    public override string GetDisplayText() { return string.Format("{0}: {1}", this.TableType, TableId); }

    /// <summary>
    /// For example, a List token with ID X gives GetDbListName("X", "Table") when using Table and
    /// GetDbListName("X") when using View.
    /// </summary>
    public override string GetPropSheetText() { return (this.TableType == TableType.List ? "GetDbListName(\"" : "GetDbLookupTableName(\"") + TableId + (InternalTableUse == DatabaseObjectType.Table ? "\", \"Table\")" : "\")"); }

    /// <summary>
    /// Uses 0 where TokenizedQuery passes a publish set ID.
    /// </summary>
    public override string GetSqlText() { return MPC.Common.Utility.DbTableNameUtil.GetName(this.TableType, 0, TableId, InternalTableUse.ToString()); }
  }
}
