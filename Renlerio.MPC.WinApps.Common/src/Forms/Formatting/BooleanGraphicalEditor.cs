/*
 * Lets the user pick a pair of image resources to show for true and false values. The constructor
 * fills the list with the built-in patterns. Each row carries its BooleanPattern in Tag and shows
 * the image looked up by the pattern's true key. When the user clicks a row, the handler stores
 * that pattern and raises OnFormatPropertyChanged, and FormatMetadata then reads the stored
 * pattern plus the report checkbox. SetFormats goes the other way: it finds the row whose true and
 * false keys both match and selects it with _matching set, so the click handler leaves the state
 * alone.
 */
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.WinApps.Common.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
    public partial class BooleanGraphicalEditor : BooleanEditorBase
    {
        /// <summary>
        /// Stays null until a list item is selected or matched; FormatMetadata
        /// dereferences it without a check.
        /// </summary>
        private BooleanPattern _selectedPattern;
        /// <summary>
        /// True while code, not the user, changes the list selection, so
        /// lvImages_SelectedIndexChanged neither replaces _selectedPattern nor raises the change
        /// event.
        /// </summary>
        private bool _matching;

        public BooleanGraphicalEditor()
        {
            InitializeComponent();

            if(!DesignMode)
            {
                var imageList = new ImageList();
                lvImages.SmallImageList = imageList;

                foreach(var pattern in getCustomPatterns())
                {
                    // The list only shows the true image, keyed by its resource name; a name with
                    // no resource adds nothing, and the row's ImageKey then finds no image.
                    var trueImage = (Image)Resources.ResourceManager.GetObject(pattern.TrueDisplay);
                    if(trueImage != null)
                    {
                        imageList.Images.Add(pattern.TrueDisplay, trueImage);
                    }

                    var item = lvImages.Items.Add(new ListViewItem {
                        Text = pattern.DisplayName,
                        ImageKey = pattern.TrueDisplay,
                        Tag = pattern,
                    });
                }
            }

            // Selecting the first row fires lvImages_SelectedIndexChanged with _matching false,
            // which is how _selectedPattern gets its initial value.
            lvImages.Items[0].Selected = true;
        }

        public override Type FormatMetadataType
        {
            get { return typeof(BooleanGraphicalPropertyFormat); }
        }

        public override PropertyFormatBase FormatMetadata
        {
            get
            {
                // A new format object is built on every read from the current pattern, checkbox
                // and culture.
                var format = new BooleanGraphicalPropertyFormat() { Culture = GetSelectedCultureName() };
                format.TrueValue = _selectedPattern.TrueDisplay;
                format.FalseValue = _selectedPattern.FalseDisplay;
                format.IsValidOnReports = chkAllowFormatOnReports.Checked;
                return format;
            }
        }

        public override string DesignCenterFormat
        {
            get { return null; }
        }

        public override void SetFormats(string designCenterFormat, PropertyFormatBase formatMetadata)
        {
            var meta = formatMetadata as BooleanGraphicalPropertyFormat;
            if(meta == null)
                return;

            // Suppresses the selection handler while loading saved formats; the matched pattern
            // is stored by tryFindMatch and the change event is raised once here instead.
            _matching = true;
            tryFindMatch(meta.TrueValue, meta.FalseValue);
            OnFormatPropertyChanged();
            _matching = false;

            // Setting Checked raises CheckedChanged, which notifies again whenever the value
            // actually changes.
            chkAllowFormatOnReports.Checked = meta.IsValidOnReports;
        }

        /// <summary>
        /// When SetFormats finds no matching pattern the selection is cleared, so this reports
        /// false even though _selectedPattern still holds the earlier pattern.
        /// </summary>
        public override bool IsValid
        {
            get { return lvImages.SelectedItems.Count > 0; }
        }

        protected override object ApplyFormat(bool value)
        {
            // Returns the resource object named by the true or false key, which is the preview
            // image for that value.
            return _selectedPattern == null ? null : Resources.ResourceManager.GetObject(value ? _selectedPattern.TrueDisplay : _selectedPattern.FalseDisplay);
        }

        private void tryFindMatch(string trueDisplay, string falseDisplay)
        {
            var index = findMatchingFormat(trueDisplay, falseDisplay);

            _matching = true;
            // The selection is cleared first, so an unmatched pair leaves no row selected instead
            // of keeping the old one.
            lvImages.SelectedIndices.Clear();
            if(-1 != index)
            {
                lvImages.Items[index].Selected = true;
                _selectedPattern = (BooleanPattern)lvImages.Items[index].Tag;
            }
            _matching = false;
        }

        private int findMatchingFormat(string trueDisplay, string falseDisplay)
        {
            var matchingIndex = -1;
            // Both keys must match exactly. For example, ("BooleanTrue02", "BooleanFalse08") skips
            // "Checkmark - 1", whose false key differs, and returns index 4.
            for(var i = 0; i < lvImages.Items.Count; i++)
            {
                var item = lvImages.Items[i];
                var pattern = (BooleanPattern)item.Tag;
                if((pattern.TrueDisplay == trueDisplay) && (pattern.FalseDisplay == falseDisplay))
                {
                    matchingIndex = i;
                    break;
                }
            }

            return matchingIndex;
        }

        private IEnumerable<BooleanPattern> getCustomPatterns()
        {
            // The yield order sets the row indexes and makes the first pattern the default.
            // "Checkmark - 1" and "Checkmark - 4" share the true image, so they look alike in the
            // list and differ only in their false image.
            yield return new BooleanPattern("Checkbox - 1", "BooleanTrue01", "BooleanFalse01");
            yield return new BooleanPattern("Checkmark - 1", "BooleanTrue02", "BooleanFalse02");
            yield return new BooleanPattern("Checkmark - 2", "BooleanTrue03", "BooleanFalse03");
            yield return new BooleanPattern("Checkmark - 3", "BooleanTrue05", "BooleanFalse05");
            yield return new BooleanPattern("Checkmark - 4", "BooleanTrue02", "BooleanFalse08");
            yield return new BooleanPattern("Arrows - 1", "BooleanTrue04", "BooleanFalse04");
            yield return new BooleanPattern("Arrows - 2", "BooleanTrue06", "BooleanFalse06");
            yield return new BooleanPattern("Plus / Minus - 1", "BooleanTrue07", "BooleanFalse07");
        }

        private void lvImages_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A deselection also raises this event; returning here keeps the last chosen pattern.
            if(lvImages.SelectedItems.Count == 0)
                return;

            var item = lvImages.SelectedItems[0];
            if(!_matching && item != null)
            {
                _selectedPattern = (BooleanPattern)item.Tag;
                OnFormatPropertyChanged();
            }
        }

        private void lvImages_Resize(object sender, EventArgs e)
        {
            // A width of -2 makes ListView size the last column to fill the remaining width, so
            // the single column tracks the control's width.
            col.Width = -2;
        }

        private void lvImages_Enter(object sender, EventArgs e)
        {
            if(lvImages.SelectedItems.Count == 0)
                return;

            // Moves keyboard focus onto the selected row so that arrow keys start from the current
            // choice.
            lvImages.FocusedItem = lvImages.SelectedItems[0];
        }

        private void chkAllowFormatOnReports_CheckedChanged(object sender, EventArgs e)
        {
            OnFormatPropertyChanged();
        }
    }
}
