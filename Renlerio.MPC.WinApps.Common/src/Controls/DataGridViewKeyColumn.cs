/*
 * Defines a frozen text column whose cells use a bold, black-on-papaya-white style by default.
 * Four shared static styles let callers switch a cell between a normal look and a disabled look,
 * each with a read-only variant. In the read-only variants the selection colors equal the normal
 * colors, so a selected cell looks the same as an unselected one.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Renlerio.MPC.WinApps.Common.Controls {
  public class DataGridViewKeyColumn : DataGridViewTextBoxColumn{
    public DataGridViewKeyColumn() {
      // A frozen column stays in place when the grid scrolls horizontally.
      Frozen = true;
      CellTemplate = new DataGridViewTextBoxCell() { Style = _defaultStyle };
    }

    private static readonly DataGridViewCellStyle _defaultStyle = new DataGridViewCellStyle() {
      BackColor = Color.PapayaWhip,
      ForeColor = Color.Black,
      Font = new Font("Segoe UI", 9, FontStyle.Bold)
    };
    /// <summary>
    /// The copy constructor takes the back color, fore color and font from _defaultStyle, so only
    /// the selection colors differ.
    /// </summary>
    private static readonly DataGridViewCellStyle _defaultStyleReadOnly = new DataGridViewCellStyle(_defaultStyle) {
      SelectionBackColor = Color.PapayaWhip,
      SelectionForeColor = Color.Black
    };
    private static readonly DataGridViewCellStyle _disabledStyle = new DataGridViewCellStyle() {
      BackColor = SystemColors.Control,
      ForeColor = SystemColors.GrayText,
      Font = new Font("Segoe UI", 9, FontStyle.Bold)
    };
    private static readonly DataGridViewCellStyle _disabledStyleReadOnly = new DataGridViewCellStyle(_disabledStyle) {
      SelectionBackColor = SystemColors.Control,
      SelectionForeColor = SystemColors.GrayText,
    };

    /// <summary>
    /// Each property returns the shared static instance, so changing one of these styles changes
    /// every cell that uses it.
    /// </summary>
    public static DataGridViewCellStyle DefaultStyle { get { return _defaultStyle; } }
    public static DataGridViewCellStyle DefaultStyleReadOnly { get { return _defaultStyleReadOnly; } }
    public static DataGridViewCellStyle DisabledStyle { get { return _disabledStyle; } }
    public static DataGridViewCellStyle DisabledStyleReadOnly { get { return _disabledStyleReadOnly; } }

    public void PaintCell(DataGridViewRowPostPaintEventArgs e) {
    }
  }
}
