/*
 * A modal dialog that edits a category's paging and option-reordering settings and exchanges them
 * with the caller as a JSON string through Value. The constructor fills the combo boxes and loads
 * a default settings object into the controls. The Value setter parses JSON into the controls, and
 * the getter rebuilds a settings object from them. Checkbox handlers enable or disable the paging
 * and reordering panels, and the page-size handler offers the option chooser only for a page size
 * of 1.
 */
using System;
using System.Windows.Forms;

using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Controls;
using Renlerio.MPC.WinApps.Common.Controls;

namespace Renlerio.MPC.WinApps.Common.Editors.CategoryDisplaySettings
{
    public partial class CategoryPagingForm : Form
    {
        #region nested helpers

        /// <summary>
        /// Wraps an int so the combo box can show text that differs from the stored number; a value
        /// of 0 shows as "Auto".
        /// </summary>
        private class PageSize
        {
            public PageSize(int value)
            {
                Value = value;
            }

            public int Value { get; }

            public override string ToString()
            {
                if (Value != 0) {
                    return (Value).ToString();
                }

                return "Auto";
            }
        }

        #endregion nested helpers

        #region constructors

        public CategoryPagingForm()
        {
            InitializeComponent();

            // The list is kept in ascending order with 0 first, because setPageSize relies on that
            // order to pick the nearest size.
            cboPageSize.Items.AddRange(new object[]
            {
                new PageSize(0),
                new PageSize(1),
                new PageSize(5),
                new PageSize(10),
                new PageSize(25),
                new PageSize(50),
                new PageSize(75),
                new PageSize(100),
                new PageSize(125),
                new PageSize(150),
                new PageSize(175),
                new PageSize(200)
            });
            BindingHelper.BindEnum<CatPagingMechanism>(cboPagingMechanism, true);
            BindingHelper.BindEnum<CatPagingLocation>(cboPagingLocation, true);
            BindingHelper.BindEnum<CategorySorting.ReorderingMenuPlacement>(cmbReorderMenuLocation, true);
            // Disabled up front because loading an unchecked default does not change
            // chkPagingEnabled and so raises no CheckedChanged event to set the panel.
            pnlPaging.Enabled = false;
            pnlOptionReordering.Enabled = false;
            // Loading a default object gives every combo box a selection, which the Value getter
            // later reads and casts.
            updateUiFromDisplaySettingsObject(new Renlerio.MPC.Common.Controls.CategoryDisplaySettings());
        }

        #endregion constructors

        public string Value
        {
            get
            {
                return getCategoryDisplaySettingsString();
            }

            set
            {
                setCategoryDisplaySettingsString(value);
            }
        }

        /// <summary>
        /// Returns null when both paging and sorting equal their defaults, so an untouched dialog
        /// produces no stored string; otherwise it returns the JSON of the whole settings object.
        /// </summary>
        private string getCategoryDisplaySettingsString()
        {
            Renlerio.MPC.Common.Controls.CategoryDisplaySettings details = new Renlerio.MPC.Common.Controls.CategoryDisplaySettings
            {
                Paging = new CategoryPaging
                {
                    Enabled = chkPagingEnabled.Checked,
                    PageSize = getPageSize(),
                    ShowOptionChooser = chkShowOptionChooser.Checked,
                    Mechanism = (CatPagingMechanism) cboPagingMechanism.SelectedValue,
                    Location = (CatPagingLocation) cboPagingLocation.SelectedValue
                },
                Sorting = new CategorySorting
                {
                    AllowOptionReordering = chkAllowOptionReordering.Checked,
                    ReorderMenuPlacement =
                        (CategorySorting.ReorderingMenuPlacement) cmbReorderMenuLocation.SelectedValue
                }
            };
            if (!CategoryPaging.IsDefault(details.Paging) || !CategorySorting.IsDefault(details.Sorting)) {
                return Serializer.ToJson(details);
            }

            return null;
        }

        private void setCategoryDisplaySettingsString(string value)
        {
            // Empty or blank input only unchecks the two checkboxes; the other controls keep
            // whatever values they already hold.
            if (string.IsNullOrWhiteSpace(value)) {
                chkPagingEnabled.Checked = false;
                chkAllowOptionReordering.Checked = false;
                return;
            }

            try {
                Renlerio.MPC.Common.Controls.CategoryDisplaySettings result = Serializer.FromJsonString<Renlerio.MPC.Common.Controls.CategoryDisplaySettings>(value);
                updateUiFromDisplaySettingsObject(result);
            } catch (Exception ex) {
                // A parse failure is logged with the input string, and the controls are left as
                // they were.
                Log.WriteException(ex, "Unable to load category paging settings from string: " + value);
            }
        }

        private void updateUiFromDisplaySettingsObject(Renlerio.MPC.Common.Controls.CategoryDisplaySettings displaySettings)
        {
            // When paging is not used, the controls are reset to fixed defaults: Auto page size,
            // Ribbons and BottomRight.
            if (displaySettings.UsesPaging) {
                CategoryPaging paging = displaySettings.Paging;

                chkPagingEnabled.Checked = paging.Enabled;
                setPageSize(paging);

                chkShowOptionChooser.Checked = paging.ShowOptionChooser;
                cboPagingMechanism.SelectedValue = paging.Mechanism;
                cboPagingLocation.SelectedValue = paging.Location;
            } else {
                chkPagingEnabled.Checked = false;
                cboPageSize.SelectedIndex = 0;
                chkShowOptionChooser.Checked = false;
                cboPagingMechanism.SelectedValue = CatPagingMechanism.Ribbons;
                cboPagingLocation.SelectedValue = CatPagingLocation.BottomRight;
            }

            // A null Sorting counts as reordering not allowed, and the menu placement falls back
            // to OnReorder.
            bool optionReorderingEnabled = chkAllowOptionReordering.Checked =
                displaySettings.Sorting?.AllowOptionReordering == true;
            pnlOptionReordering.Enabled = optionReorderingEnabled;
            cmbReorderMenuLocation.SelectedValue = displaySettings.Sorting?.ReorderMenuPlacement ??
                                                   CategorySorting.ReorderingMenuPlacement.OnReorder;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes the modal dialog and reports OK to the caller.
            DialogResult = DialogResult.OK;
        }

        private void chkPagingEnabled_CheckedChanged(object sender, EventArgs e)
        {
            pnlPaging.Enabled = chkPagingEnabled.Checked;
        }

        /// <summary>
        /// Selects the largest listed size that does not exceed the stored value, treating
        /// negatives as 0. For 60, the loop passes 1, 5, 10, 25 and 50 (index 5) and stops at 75,
        /// so 50 is chosen. For 0, the first item tested (1) is already larger, so Auto stays
        /// selected. Any value above 200 selects 200.
        /// </summary>
        private void setPageSize(CategoryPaging paging)
        {
            int val = paging.PageSize;
            if (val < 0) { val = 0; }

            int index = 0;
            for (int i = 1; i < cboPageSize.Items.Count; i++) {
                PageSize pageSize = (PageSize)cboPageSize.Items[i];
                if (pageSize.Value <= val) {
                    index = i;
                }

                if (pageSize.Value > val) {
                    break;
                }
            }

            cboPageSize.SelectedIndex = index;
        }

        private int getPageSize()
        {
            int index = cboPageSize.SelectedIndex;
            // Returns the selected item's numeric Value, not its display text, so Auto yields 0.
            return ((PageSize)cboPageSize.Items[index]).Value;
        }

        private void btnReset_Click(object sender, EventArgs e)
        {
            // Reset loads the defaults and then closes with OK, so the caller reads the reset
            // state through Value.
            updateUiFromDisplaySettingsObject(new Renlerio.MPC.Common.Controls.CategoryDisplaySettings());
            DialogResult = DialogResult.OK;
        }

        private void cboPageSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Any size other than exactly 1 also clears the checkbox, so a hidden option chooser
            // is never saved as checked.
            bool enableOptionChooser = getPageSize() == 1;
            chkShowOptionChooser.Enabled = enableOptionChooser;
            if (!enableOptionChooser) {
                chkShowOptionChooser.Checked = false;
            }
        }

        private void chkAllowOptionReordering_CheckedChanged(object sender, EventArgs e)
        {
            pnlOptionReordering.Enabled = chkAllowOptionReordering.Checked;
        }
    }
}
