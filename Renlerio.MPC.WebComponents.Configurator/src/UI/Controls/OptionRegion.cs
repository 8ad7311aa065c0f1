using System.Web.UI;
using System.Web.UI.WebControls;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    /// <summary>
    /// The region of a page section that holds its option tables; the section fills it with one
    /// table per option group, laid out in ColumnCount columns, and renders it after its header.
    /// </summary>
    public sealed class OptionRegion : Control
    {
        public OptionRegion()
        {
            ColumnCount = 1;
            ColumnWidth = Unit.Empty;
            OptionDisplayOrientation = OptionDisplayOrientation.AcrossThenDown;
        }

        /// <summary>
        /// Number of option columns; at least 1, since the columns are indexed from 0.
        /// </summary>
        public int ColumnCount { get; set; }
        /// <summary>
        /// Width of each column; empty shares the width evenly.
        /// </summary>
        public Unit ColumnWidth { get; set; }
        public OptionDisplayOrientation OptionDisplayOrientation { get; set; }
    }
}
