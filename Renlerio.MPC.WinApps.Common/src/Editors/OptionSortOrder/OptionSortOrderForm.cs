/*
 * A modal dialog that edits an option sort order string. Setting Value fills the left list with
 * every OptionSortOrderProperty name and the right list with the parsed entries. Reading Value
 * joins the right list back into one string. Each entry is plain text, either "Name ASC", "Name
 * DESC" or "SortPropertyN", and the helpers below recover the parts by substring matching.
 * SortProperty can be added more than once and stays in the available list. Every other property
 * moves between the two lists, so it appears in only one of them.
 */
namespace Renlerio.MPC.WinApps.Common.Editors.OptionSortOrder {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Text;
	using System.Windows.Forms;

	using Renlerio.Common.Configuration.Settings;
	using Renlerio.Common.Configurator;
	using Renlerio.Common.Utility;
	using Renlerio.Core.Utility;

	public partial class OptionSortOrderForm : Form {
		/// <summary>
		/// Items of the direction combo, and also the suffixes written into and matched inside the
		/// sort list entries.
		/// </summary>
		private const String ASCChoice = "ASC";
		private const String DESCChoice = "DESC";

		public OptionSortOrderForm () {
			this.InitializeComponent();

			this.cmbSortDirection.Items.Add(OptionSortOrderForm.ASCChoice);
			this.cmbSortDirection.Items.Add(OptionSortOrderForm.DESCChoice);

			// Starts the form with every property available and the sort list empty, unless Value
			// is set later.
			this.setOptionSortOrder(String.Empty);
		}


		public String Value {
			get {
				return this.getOptionSortOrderString();
			}
			set {
				this.setOptionSortOrder(value);
			}
		}


		/// <summary>
		/// Joins the entries with ", " and trims the trailing separator, so ["OptionId ASC",
		/// "SortProperty1"] gives "OptionId ASC, SortProperty1". An empty list gives null, not an
		/// empty string.
		/// </summary>
		private String getOptionSortOrderString () {

			if (this.lstSort.Items.Count == 0) {
				return null;
			}

			var result = new StringBuilder();

			if (this.lstSort.Items.Count > 0) {

				foreach (var item in this.lstSort.Items) {
					result.Append(item);
					result.Append(", ");
				}
				result.Remove(result.Length - 2, 2);
			}

			return result.ToString();
		}


		/// <summary>
		/// Rebuilds both lists from scratch, so it can be called again on the same form. If the
		/// parser returns null, every property is left available and the sort list stays empty.
		/// </summary>
		private void setOptionSortOrder (String optionSortOrderStr) {
			this.lstAvailable.Items.Clear();
			this.lstSort.Items.Clear();

			foreach (var name in Enum.GetNames(typeof(OptionSortOrderProperty))) {
				this.lstAvailable.Items.Add(name);
			}

			var items = SiteSettings.CPQSettings.OptionSortOrderSettings.ParseOptionSortOrderString(optionSortOrderStr);
			if (items == null) {
				return;
			}

			foreach (var item in items) {
				if (item.Property != OptionSortOrderProperty.SortProperty) {
					this.lstSort.Items.Add(item.Property + " " + (item.Direction == OptionSortDirection.Asc ? OptionSortOrderForm.ASCChoice : OptionSortOrderForm.DESCChoice));

					// Removes the first available name that contains the property name, so the
					// property cannot be added a second time.
					var index = this.lstAvailable.Items.OfType<String>().FirstIndexOf(x => x.Contains(item.Property.ToString()));
					if (index > -1) {
						this.lstAvailable.Items.RemoveAt(index);
					}
				}
				else {
					// SortProperty entries carry their index instead of a direction, and
					// SortProperty stays in the available list.
					this.lstSort.Items.Add(item.Property + item.SortPropertyIndex.ToString());
				}
			}
		}

		/// <summary>
		/// Moves the selected entry by incrementIndex only when the target stays inside the list.
		/// With -1 the selection must be at least 1, and with +1 it must be below Count - 1. The
		/// entry is removed, reinserted and reselected.
		/// </summary>
		private void moveItem (ListBox listBox, Int32 incrementIndex) {
			if ((incrementIndex < 0 && this.lstSort.SelectedIndex >= -incrementIndex) ||
				(incrementIndex > 0 && this.lstSort.SelectedIndex < (listBox.Items.Count - incrementIndex))) {
				var newIndex = listBox.SelectedIndex + incrementIndex;
				var selectedItem = listBox.Items[listBox.SelectedIndex];
				listBox.Items.RemoveAt(listBox.SelectedIndex);
				listBox.Items.Insert(newIndex, selectedItem);
				listBox.SelectedIndex = newIndex;
			}
		}

		/// <summary>
		/// Renumbers the SortProperty entries 1..n in order of their current numbers and keeps each
		/// at its list position. For [SortProperty2, OptionId ASC, SortProperty3] the map is {2:0,
		/// 3:2}, so positions 0 and 2 become SortProperty1 and SortProperty2. SortedDictionary.Add
		/// throws on a repeated number, so the numbers must be unique.
		/// </summary>
		private void resequenceSortPropertyItems () {
			var selectedIndex = this.lstSort.SelectedIndex;

			// Resequence the sort property items...
			var items = new System.Collections.Generic.SortedDictionary<Int32, Int32>();

			var index = 0;
			foreach (String item in this.lstSort.Items) {
				if (item.Contains(OptionSortOrderProperty.SortProperty.ToString())) {
					var sortNumber = item.Replace(OptionSortOrderProperty.SortProperty.ToString(), String.Empty);
					sortNumber = sortNumber.Replace("ASC", String.Empty);
					sortNumber = sortNumber.Replace("DESC", String.Empty);
					sortNumber = sortNumber.Trim();
					items.Add(Int32.Parse(sortNumber), index);
				}
				index++;
			}

			index = 1;
			foreach (var kvp in items) {
				this.lstSort.Items[kvp.Value] = OptionSortOrderProperty.SortProperty.ToString() + index;
				index++;
			}

			// Restores the selection captured before the entries were rewritten.
			this.lstSort.SelectedIndex = selectedIndex;
		}

		/// <summary>
		/// Moves the selected sort entry back to the end of the available list. SortProperty
		/// entries are only dropped, because SortProperty never leaves the available list.
		/// </summary>
		private void removeSelected () {
			if (this.lstSort.SelectedIndex == -1) {
				return;
			}

			var selectedIndex = this.lstSort.SelectedIndex;
			var selected = this.lstSort.SelectedItem.ToString();
			if (selected.Contains(OptionSortOrderProperty.SortProperty.ToString()) == false) {
				selected = selected.Replace("ASC", String.Empty);
				selected = selected.Replace("DESC", String.Empty);
				selected = selected.Trim();
				this.lstAvailable.Items.Add(selected);
			}

			this.lstSort.Items.RemoveAt(this.lstSort.SelectedIndex);

			// Resequence the sort property items...
			this.resequenceSortPropertyItems();

			// Keeps the cursor at the same position. Once the list is empty this gives -1, which
			// clears the selection.
			this.lstSort.SelectedIndex = Math.Min(selectedIndex, (this.lstSort.Items.Count - 1));
		}

		/// <summary>
		/// Adds a SortProperty entry numbered one past the existing count, so two existing entries
		/// make SortProperty3. Any other property is added with ASC by default and taken out of the
		/// available list.
		/// </summary>
		private void addSelected () {
			if (this.lstAvailable.SelectedIndex == -1) {
				return;
			}

			var selectedIndex = this.lstAvailable.SelectedIndex;
			var selected = this.lstAvailable.SelectedItem.ToString();
			if (String.Equals(selected, OptionSortOrderProperty.SortProperty.ToString())) {
				var index = 1;
				foreach (var item in this.lstSort.Items) {
					if (item.ToString().Contains(OptionSortOrderProperty.SortProperty.ToString())) {
						index++;
					}
				}
				this.lstSort.Items.Add(selected + index);
			}
			else {
				this.lstSort.Items.Add(selected + " ASC");

				this.lstAvailable.Items.RemoveAt(this.lstAvailable.SelectedIndex);
				this.lstAvailable.SelectedIndex = this.lstAvailable.Items.Count - 1;
			}

			// Resequence the sort property items...
			this.resequenceSortPropertyItems();

			// Reselects the same position in the available list, which now holds the next name. If
			// the list became empty, the selection is cleared with -1.
			this.lstAvailable.SelectedIndex = Math.Min(Math.Max(0, selectedIndex), (this.lstAvailable.Items.Count - 1));
		}

		/// <summary>
		/// Text for the description label under the available list. Values not listed give an empty
		/// string.
		/// </summary>
		private String getDescriptionForProperty (OptionSortOrderProperty sortProperty) {
			switch (sortProperty) {
				case OptionSortOrderProperty.OptionId:
					return "Sort by Option ID";
				case OptionSortOrderProperty.OptionDesc:
					return "Sort by Option Description.";
				case OptionSortOrderProperty.OptionSelected:
					return "Sort by selected state.";
				case OptionSortOrderProperty.OptionState:
					return "Sort by option state, such as excluded options.";
				case OptionSortOrderProperty.SeqNo:
					return "Sort by option sequence #.";
				case OptionSortOrderProperty.SubCategory:
					return "Sort by subcategory.";
				case OptionSortOrderProperty.SortProperty:
					return "Sort based on designated sort properties; these are configured per category.";
				default:
					return String.Empty;
			}
		}

		private void btnOK_Click (Object sender, EventArgs e) {
			// Setting DialogResult closes the modal dialog. Cancel relies on the DialogResult set
			// on its button instead.
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		private void btnRemove_Click (Object sender, EventArgs e) {
			this.removeSelected();
		}

		private void btnAdd_Click (Object sender, EventArgs e) {
			this.addSelected();
		}

		private void btnSortMoveUp_Click (Object sender, EventArgs e) {
			this.moveItem(this.lstSort, -1);
		}

		private void btnSortMoveDown_Click (Object sender, EventArgs e) {
			this.moveItem(this.lstSort, 1);
		}

		/// <summary>
		/// Rewrites the direction suffix of the selected entry to match the combo, and appends a
		/// suffix if the entry has none. SortProperty entries are skipped because they carry no
		/// direction.
		/// </summary>
		private void cmbSortDirection_SelectedIndexChanged (Object sender, EventArgs e) {
			if (this.lstSort.SelectedIndex != -1) {
				var selected = this.lstSort.SelectedItem.ToString();
				if (!this.lstSort.SelectedItem.ToString().StartsWith(OptionSortOrderProperty.SortProperty.ToString(), StringComparison.OrdinalIgnoreCase)) {
					if (selected.Contains(OptionSortOrderForm.DESCChoice)) {
						if (this.cmbSortDirection.SelectedItem.ToString().Equals(OptionSortOrderForm.DESCChoice) == false) {
							selected = selected.Replace(OptionSortOrderForm.DESCChoice, OptionSortOrderForm.ASCChoice);
						}
					}
					else if (selected.Contains(OptionSortOrderForm.ASCChoice)) {
						if (this.cmbSortDirection.SelectedItem.ToString().Equals(OptionSortOrderForm.ASCChoice) == false) {
							selected = selected.Replace(OptionSortOrderForm.ASCChoice, OptionSortOrderForm.DESCChoice);
						}
					}
					else {
						selected += " " + this.cmbSortDirection.SelectedItem;
					}

					// Writing the entry back can fire the sort list's selection handler, which
					// sets the combo again. The text already matches, so nothing more changes.
					this.lstSort.Items[this.lstSort.SelectedIndex] = selected;
				}
			}
		}

		private void lstAvailable_SelectedIndexChanged (Object sender, EventArgs e) {
			// Adding is allowed only while a name is selected.
			this.btnAdd.Enabled = (this.lstAvailable.SelectedIndex == -1 ? false : true);

			if (this.lstAvailable.SelectedIndex != -1) {
				OptionSortOrderProperty property;
				// Names that do not parse as OptionSortOrderProperty clear the description.
				if (Enum.TryParse<OptionSortOrderProperty>(this.lstAvailable.SelectedItem.ToString(), out property)) {
					this.lblAvailableItemDescription.Text = this.getDescriptionForProperty(property);
				}
				else {
					this.lblAvailableItemDescription.Text = String.Empty;
				}

			}
			else {
				this.lblAvailableItemDescription.Text = String.Empty;
			}
		}

		private void lstAvailable_DoubleClick (Object sender, EventArgs e) {
			this.addSelected();
		}

		private void lstSort_SelectedIndexChanged (Object sender, EventArgs e) {
			this.btnRemove.Enabled = (this.lstSort.SelectedIndex == -1 ? false : true);
			// Up is allowed from index 1, and down only before the last entry.
			this.btnSortMoveUp.Enabled = this.lstSort.SelectedIndex > 0;
			this.btnSortMoveDown.Enabled = this.lstSort.SelectedIndex < (this.lstSort.Items.Count - 1);
			this.cmbSortDirection.Enabled = (this.lstSort.SelectedIndex == -1 ? false : true);
			// Shows DESC only when the entry contains it. SortProperty entries and an empty
			// selection fall back to ASC.
			if (this.lstSort.SelectedIndex != -1 && this.lstSort.SelectedItem.ToString().Contains(OptionSortOrderForm.DESCChoice)) {
				this.cmbSortDirection.SelectedItem = OptionSortOrderForm.DESCChoice;
			}
			else {
				this.cmbSortDirection.SelectedItem = OptionSortOrderForm.ASCChoice;
			}

			if (this.lstSort.SelectedIndex > -1) {
				// Hides the direction controls for SortProperty entries, since the combo handler
				// ignores them.
				if (this.lstSort.SelectedItem.ToString().StartsWith(OptionSortOrderProperty.SortProperty.ToString(), StringComparison.OrdinalIgnoreCase)) {
					this.lblSortDirection.Visible = false;
					this.cmbSortDirection.Visible = false;
				}
				else {
					this.lblSortDirection.Visible = true;
					this.cmbSortDirection.Visible = true;
				}
			}
			else {
				this.lblSortDirection.Visible = true;
				this.cmbSortDirection.Visible = true;
			}
		}

		private void lstSort_DoubleClick (Object sender, EventArgs e) {
			this.removeSelected();
		}
	}
}
