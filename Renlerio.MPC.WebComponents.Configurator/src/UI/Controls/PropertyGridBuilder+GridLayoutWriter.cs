/*
 * Declares a value type nested in the grid layout writer that pairs a column index with a
 * FieldColumnPositioning mode.
 */
namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    public sealed partial class PropertyGridBuilder
    {
        internal sealed partial class GridLayoutWriter : LayoutWriterBase
        {
            private struct ColumnPosition
            {
                /// <summary>
                /// Both fields are readonly, so they can be set only through the constructor.
                /// </summary>
                public readonly int Index;
                public readonly FieldColumnPositioning Positioning;

                public ColumnPosition(int index, FieldColumnPositioning positioning)
                {
                    this.Index = index;
                    this.Positioning = positioning;
                }
            }
        }
    }
}
