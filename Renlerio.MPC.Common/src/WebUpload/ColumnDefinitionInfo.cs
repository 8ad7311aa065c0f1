/*
 * Describes one spreadsheet column in an upload definition: either an action column with no
 * target, or a property column that maps a source column name to a target property id. Outside
 * derived classes, instances come from the two factory methods because the constructor is
 * protected. The column type is fixed after creation, while both names stay settable.
 */
using System.Diagnostics;

namespace Renlerio.MPC.Common.WebUpload
{
    [DebuggerDisplay("{SourceColumn} -> {TargetPropertyId}")]
    public class ColumnDefinitionInfo
    {
        #region Ctrs
        protected ColumnDefinitionInfo(ColumnDefinitionType type, string sourceColumn, string targetPropertyId)
        {
            Type = type;
            SourceColumn = sourceColumn;
            TargetPropertyId = targetPropertyId;
        } 
        #endregion

        #region Static Factory Methods
        public static ColumnDefinitionInfo CreateActionColumn(string sourceColumn)
        {
            return new ColumnDefinitionInfo(ColumnDefinitionType.Action, sourceColumn, null);
        }

        public static ColumnDefinitionInfo CreatePropertyColumn(string sourceColumn, string targetPropertyId)
        {
            // targetPropertyId may be null; the validator then warns that the column is not mapped
            // to a property.
            return new ColumnDefinitionInfo(ColumnDefinitionType.Property, sourceColumn, targetPropertyId);
        }
        #endregion

        #region Primary properties
        public ColumnDefinitionType Type { get; private set; }

        public string SourceColumn { get; set; }
        public string TargetPropertyId { get; set; }
        #endregion
    }
}
