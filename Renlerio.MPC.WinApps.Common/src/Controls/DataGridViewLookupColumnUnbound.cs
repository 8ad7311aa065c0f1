/*
 * Uses the same button-plus-text layout as the bound lookup column, but each row's text is a
 * Caption stored on the cell itself, so no data source is needed. SetCaption stores a caption and
 * repaints the grid, and PaintCell draws it to the left of the padded button. Clear sets the
 * caption to null, which makes PaintCell draw nothing for that row.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Renlerio.MPC.WinApps.Common.Controls { 
  public class DataGridViewLookupColumnUnbound : DataGridViewButtonColumn {
    public DataGridViewLookupColumnUnbound() {
      Text = "...";
      // The template must be DataGridViewButtonCellEx, because the caption methods and PaintCell
      // quietly skip any other cell type.
      CellTemplate = new DataGridViewButtonCellEx() {
        UseColumnTextForButtonValue = true,
        ToolTipText = null,
        Style = new DataGridViewCellStyle() {
          Font = new Font("Segoe UI", 9, FontStyle.Bold)
        }
      };
    }

    public void Recalc() {
      foreach (DataGridViewRow row in DataGridView.Rows) {
        RecalcRow(row);
      }
    }
    public void RecalcRow(DataGridViewRow row) {
      DataGridViewButtonCell cell = (DataGridViewButtonCell)row.Cells[Index];
      // The same right-edge button padding as the bound column.
      cell.Style.Padding = new Padding(Width - 25, 1, 1, 1);
    }
    public void Clear(DataGridViewRow row) {
      SetCaption(row.Index, null);
    }

    public void PaintCell(DataGridViewRowPostPaintEventArgs e) {
      if (e.RowIndex < 0) {
        return;
      }

      Graphics graphics = e.Graphics;
      DataGridViewCell cell = DataGridView[Index, e.RowIndex];
      int width = cell.ContentBounds.Left - 6;
      if (width < 1) {
        return;
      }

      // A null caption, or a cell of another type, leaves the cell with only its button.
      string text = cell is DataGridViewButtonCellEx c ? c.Caption : null;
      if (text == null) {
        return;
      }

      SizeF textSize = graphics.MeasureString(text, DataGridView.Font);

      Color textColor = cell.Selected ? cell.InheritedStyle.SelectionForeColor : DataGridView.ForeColor;
      Brush textBrush = textColor.IsSystemColor ? SystemBrushes.FromSystemColor(textColor) : new SolidBrush(textColor);

      // Compute the drawing rectangle.
      Rectangle cellRect = DataGridView.GetCellDisplayRectangle(Index, e.RowIndex, false);
      Rectangle textRect = new Rectangle(cellRect.Left + 3, cellRect.Top + (cellRect.Height - (int)textSize.Height) / 2, width, (int)textSize.Height);

      // Unlike the bound column, the caption is drawn as is, with no line-break replacement or
      // truncation.
      graphics.DrawString(text, DataGridView.Font, textBrush, textRect, StringFormat.GenericTypographic);
      if (!textColor.IsSystemColor) {
        textBrush.Dispose();
      }
    }
    
    public string GetCaption(int rowIndex) {
      DataGridViewCell cell = DataGridView.Rows[rowIndex].Cells[Index];
      return cell is DataGridViewButtonCellEx c ? c.Caption : null;
    }
    public void SetCaption(int rowIndex, string caption) {
      DataGridViewCell cell = DataGridView.Rows[rowIndex].Cells[Index];
      // Any other cell type is ignored, so no caption is stored.
      if (!(cell is DataGridViewButtonCellEx c)) {
        return;
      }

      c.Caption = caption;
      DataGridView.Invalidate();
    }
  }

  /// <summary>
  /// Adds a per-cell Caption to a button cell; null means no text is drawn beside the button.
  /// </summary>
  public class DataGridViewButtonCellEx : DataGridViewButtonCell {
    public string Caption { get; set; }
  }
}
