/*
 * Defines a "..." button column whose cells also show text to the left of the button. The text is
 * the display text of a FormulaTokenBase, read by reflection from the row's data-bound item
 * through the column's DataPropertyName. RecalcRow pads each button so it keeps only the right end
 * of the cell. PaintCell, given row post-paint arguments, draws the token text into the space that
 * is left. SetBoundValue writes a token back by reflection and repaints the grid, and Clear writes
 * null.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Utility;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.WinApps.Common.Controls {
  public class DataGridViewLookupColumn : DataGridViewButtonColumn {
    private const int MaxParamStringLength = 100;

    public DataGridViewLookupColumn() {
      Text = "...";
      CellTemplate = new DataGridViewButtonCell() {
        UseColumnTextForButtonValue = true,
        ToolTipText = null,
        Style = new DataGridViewCellStyle() {
          Font = new Font("Segoe UI", 9, FontStyle.Bold)
        }
      };
    }

    /// <summary>
    /// Padding is derived from Width, so call this again after the column is resized.
    /// </summary>
    public void Recalc() {
      foreach (DataGridViewRow row in DataGridView.Rows) {
        RecalcRow(row);
      }
    }
    public void RecalcRow(DataGridViewRow row) {
      DataGridViewButtonCell cell = (DataGridViewButtonCell)row.Cells[Index];
      // A large left padding pushes the button to the right edge, leaving about 25 px for it; for
      // example, Width 150 gives a left padding of 125.
      cell.Style.Padding = new Padding(Width - 25, 1, 1, 1);
    }
    public void Clear(DataGridViewRow row) {
      SetBoundValue(row.Index, null);
    }

    public void PaintCell(DataGridViewRowPostPaintEventArgs e) {
      string prepText(string v) {
        // Line breaks become spaces so the text stays on one line, and TruncateTo is applied with
        // MaxParamStringLength before measuring.
        string result = string.IsNullOrEmpty(v) ? string.Empty : v.Replace('\n', ' ').Replace('\r', ' ').TruncateTo(MaxParamStringLength, "…");
        return result;
      }

      // A negative row index is the header row, which has no bound item.
      if (e.RowIndex < 0) {
        return;
      }

      Graphics graphics = e.Graphics;
      DataGridViewCell cell = DataGridView[Index, e.RowIndex];
      // ContentBounds.Left is where the padded button starts inside the cell; for example, 125
      // leaves 119 px of text width. Nothing is drawn when the column is too narrow.
      int width = cell.ContentBounds.Left - 6;
      if (width < 1) {
        return;
      }

      object boundObj = GetBoundValue(e.RowIndex);
      if (boundObj == null) {
        return;
      }

      FormulaTokenBase tok = (FormulaTokenBase)boundObj;
      string text = prepText(tok.GetDisplayText());

      SizeF textSize = graphics.MeasureString(text, DataGridView.Font);

      // Selected cells use the selection fore color so the text contrasts with the highlight.
      Color textColor = cell.Selected ? cell.InheritedStyle.SelectionForeColor : DataGridView.ForeColor;
      // System brushes are shared and must not be disposed, so only a newly created SolidBrush is
      // disposed after drawing.
      Brush textBrush = textColor.IsSystemColor ? SystemBrushes.FromSystemColor(textColor) : new SolidBrush(textColor);

      // Compute the drawing rectangle.
      Rectangle cellRect = DataGridView.GetCellDisplayRectangle(Index, e.RowIndex, false);
      // The text is centered vertically; for example, a cell 22 px high with 15 px text gives top
      // + 3.
      Rectangle textRect = new Rectangle(cellRect.Left + 3, cellRect.Top + (cellRect.Height - (int)textSize.Height) / 2, width, (int)textSize.Height);

      // NoWrap with EllipsisCharacter trimming ends text that overflows the width with an ellipsis
      // instead of wrapping it.
      StringFormat format = new StringFormat(StringFormatFlags.NoWrap) { Trimming = StringTrimming.EllipsisCharacter };
      e.Graphics.DrawString(text, DataGridView.Font, textBrush, textRect, format);
      if (!textColor.IsSystemColor) {
        textBrush.Dispose();
      }
    }

    private object getBoundObject(int rowIndex) {
      return DataGridView.Rows[rowIndex].DataBoundItem;
    }
    
    /// <summary>
    /// Returns null for a row with no bound item. Throws when the item's type has no property named
    /// by DataPropertyName.
    /// </summary>
    public FormulaTokenBase GetBoundValue(int rowIndex) {
      object bound = getBoundObject(rowIndex);
      if (bound == null) {
        return null;
      }
      string propName = DataGridView.Columns[Index].DataPropertyName;

      PropertyInfo prop = bound.GetType().GetProperty(propName);
      if (null == prop) {
        throw new System.ApplicationException(string.Format("Property: '{0}' not found on object with type: '{1}'", propName, bound.GetType()));
      }

      return (FormulaTokenBase)prop.GetValue(bound, null);
    }
    /// <summary>
    /// Invalidating the whole grid makes PaintCell redraw the new token text.
    /// </summary>
    public void SetBoundValue(int rowIndex, FormulaTokenBase value) {
      object bound = getBoundObject(rowIndex);
      string propName = DataGridView.Columns[Index].DataPropertyName;

      PropertyInfo prop = bound.GetType().GetProperty(propName);
      if (null == prop) {
        throw new System.ApplicationException(string.Format("Property: '{0}' not found on object with type: '{1}'", propName, bound.GetType()));
      }

      prop.SetValue(bound, value, null);
      DataGridView.Invalidate();
    }
  }
}
