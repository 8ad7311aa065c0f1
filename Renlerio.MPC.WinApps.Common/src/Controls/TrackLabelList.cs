/*
 * Shows a flat, vertically stacked list of clickable labels built from items and groups. A group
 * adds its header followed by its direct children. The lists _items and _labels are filled in step
 * by SetStructure and share one index space, and _labelIndexes maps each label back to that index.
 * Focus moves by mouse-down, arrow, Home/End and Page keys. Selection changes by click or Return,
 * and handlers of BeforeSelectionChanged can cancel it. When SelectableItems is false, the same
 * actions raise ItemClicked instead of selecting.
 */
namespace Renlerio.MPC.WinApps.Common.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Renlerio.Common;

    [Designer(typeof(BorderlessBorderDesigner))]
    public class TrackLabelList : UserControl
    {
        /// <summary>
        /// Event data for FocusChanged, SelectionChanged and ItemClicked, which carries the item
        /// that now has focus, was selected or was clicked.
        /// </summary>
        public class ItemSelectionEventArgs : EventArgs
        {
            public Item Item { get; private set; }

            public ItemSelectionEventArgs(Item item)
            {
                Item = item;
            }
        }

        /// <summary>
        /// Event data for BeforeSelectionChanged. Item holds the currently selected item, not the
        /// one about to be selected, and is null when nothing is selected yet.
        /// </summary>
        public class TrackLabelListCancelEventArgs : CancelEventArgs
        {
            public TrackLabelListCancelEventArgs(Item item) : base()
            {
                Item = item;
            }

            public Item Item { get; private set; }
        }

        public class Item
        {
            public string Text { get; private set; }
            public Image Icon { get; private set; }
            public object Data { get; private set; }

            public Item(string text, Image icon, object data)
            {
                Text = text;
                Icon = icon;
                Data = data;
            }

            public Item(string text) : this(text, null, null) { }
            public Item(string text, object data) : this(text, null, data) { }
        }

        /// <summary>
        /// A header item that carries child items. When it is added, only its direct children are
        /// placed. A Group nested inside another group becomes a single unindented row, and its own
        /// children are not shown.
        /// </summary>
        public sealed class Group : Item
        {
            private readonly List<Item> _items = new List<Item>();

            public Group(string text, Image icon, object data) : base(text, icon, data) { }
            public Group(string text) : base(text) { }
            public Group(string text, object data) : base(text, data) { }
            /// <summary>
            /// Copies text, icon and data from the given item but starts with no children.
            /// </summary>
            public Group(Item item) : base(item.Text, item.Icon, item.Data) { }

            public void AddItem(Item item)
            {
                _items.Add(item);
            }

            /// <summary>
            /// Returns the internal list itself, so items added later still show up in the list's
            /// next SetStructure call.
            /// </summary>
            public IEnumerable<Item> GetItems()
            {
                return _items;
            }
        }

        public event EventHandler<ItemSelectionEventArgs> FocusChanged;
        public event EventHandler<ItemSelectionEventArgs> SelectionChanged;
        public event EventHandler<TrackLabelListCancelEventArgs> BeforeSelectionChanged;
        public event EventHandler<ItemSelectionEventArgs> ItemClicked;

        /// <summary>
        /// Both indexes are -1 when nothing is focused or selected, and otherwise point into _items
        /// and _labels alike.
        /// </summary>
        private int _focusedIndex = -1;
        private int _selectedIndex = -1;

        private const int DefaultItemLabelHeight = 25;
        private const int IconSpacing = 19;
        /// <summary>
        /// Counts the labels placed so far. It sets each new label's Top and its key in
        /// _labelIndexes, and after a build it equals _items.Count.
        /// </summary>
        private int _totalItemCount;
        private int _itemHeight;
        private List<Item> _items;
        private List<TrackLabel> _labels;
        /// <summary>
        /// Lets mouse handlers find a label's item index without searching _labels.
        /// </summary>
        private Dictionary<TrackLabel, int> _labelIndexes;

        public TrackLabelList()
        {
            SelectableItems = true;
            ItemIndent = 2;
            ItemHeight = DefaultItemLabelHeight;
            InitializeComponent();
        }

        private void setStructureImpl(IEnumerable<Item> items)
        {
            try
            {
                SuspendLayout();
                // Old labels are removed from Controls and detached from ext before they are
                // disposed, which undoes the SetSupportTracking(label, true) done in placeLabel.
                Controls.Clear();
                if (_labels != null)
                {
                    foreach (var oldLabel in _labels)
                    {
                        ext.SetSupportTracking(oldLabel, false);
                        oldLabel.Dispose();
                    }
                }
                // Focus and selection are reset silently: FocusChanged and SelectionChanged are
                // not raised for the clearing.
                _totalItemCount = 0;
                _focusedIndex = -1;
                _selectedIndex = -1;
                _items = new List<Item>();
                _labels = new List<TrackLabel>();
                _labelIndexes = new Dictionary<TrackLabel, int>();

                foreach (var item in items)
                {
                    if (item is Group)
                    {
                        // Only the static type of the Item argument decides how it is placed, so a
                        // Group passed through any overload still gets its children added.
                        addGroup((Group)item);
                    }
                    else
                    {
                        addItem(item);
                    }
                }
            }
            finally
            {
                ResumeLayout();
            }
        }

        public void SetStructure(IEnumerable<Item> items)
        {
            setStructureImpl(items);
        }

        public void SetStructure(Item[] items)
        {
            setStructureImpl(items);
        }

        public void SetStructure(Group[] groups)
        {
            setStructureImpl(groups);
        }

        [DefaultValue(true)]
        public bool SelectableItems { get; set; }

        [Browsable(false)]
        public Item SelectedItem
        {
            get
            {
                // Returns null while nothing is selected, for example right after building a list
                // of plain items.
                if (_selectedIndex < 0) { return null; }
                return _items[_selectedIndex];
            }
        }

        [Browsable(false)]
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            // Out-of-range values, including -1, are ignored by setItemSelection, so this setter
            // cannot clear the selection.
            set { setItemSelection(value); }
        }

        public int Count
        {
            // Requires SetStructure to have run first, because _items is only created there.
            get { return _items.Count; }
        }

        public Item GetItemByIndex(int index)
        {
            return _items[index];
        }

        [DefaultValue(DefaultItemLabelHeight)]
        public int ItemHeight
        {
            get { return _itemHeight; }
            set
            {
                // The stored height is the value passed through ToRange with bounds 25 and 50.
                _itemHeight = value.ToRange(DefaultItemLabelHeight, 50);

                // Existing labels are restacked in Controls order from top 0, each one new height
                // tall. In the constructor there are no controls yet, so only the field is set.
                if (Controls.Count > 0)
                {
                    SuspendLayout();
                    var top = 0;
                    foreach (Control control in Controls)
                    {
                        control.Top = top;
                        control.Height = _itemHeight;
                        top += _itemHeight;
                    }
                    ResumeLayout(true);
                }
            }
        }

        [DefaultValue(2)]
        public int ItemIndent { get; set; }

        private void addGroup(Group group)
        {
            addItem(group);
            foreach (var item in group.GetItems())
            {
                addItem(item);
            }
            // Runs after every group, so a structure containing groups ends with the first row
            // focused and selected. FocusChanged fires only after the first group, and
            // BeforeSelectionChanged handlers can already veto this selection during SetStructure.
            setItemFocus(0);
            setItemSelection(0);
        }

        private void addItem(Item item)
        {
            _items.Add(item);
            placeLabel(item);
        }

        private void placeLabel(Item item)
        {
            // A label's Top is its index times ItemHeight. For example, the third row (index 2) at
            // height 25 sits at Top 50. Group headers get no left padding, while other rows are
            // indented by ItemIndent.
            var label = new TrackLabel
            {
                AutoSize = false,
                TextAlign = ContentAlignment.MiddleLeft,
                Top = _totalItemCount * ItemHeight,
                Height = ItemHeight,
                Left = 0,
                Width = ClientSize.Width,
                Anchor = AnchorStyles.Left |
                        AnchorStyles.Top |
                        AnchorStyles.Right,
                BackColor = BackColor,
                Padding = new Padding(item is Group ? 0 : ItemIndent, 2, 0, 2),
                AutoEllipsis = true
            };
            // Focus moves on mouse-down, before Click. label_Click then sets focus again on the
            // same index, which raises no second FocusChanged.
            label.MouseDown += captureLabelMouseDown;

            if (item.Icon != null)
            {
                // Leading spaces push the text to the right of the left-aligned icon. With a space
                // measuring 4.5 px, ceil(19 / 4.5) gives 5 spaces.
                label.Text = new string(' ', getMultCharCount(label, ' ', IconSpacing)) + item.Text;
                label.Image = item.Icon;
                label.ImageAlign = ContentAlignment.MiddleLeft;
            }
            else
            {
                label.Text = item.Text;
            }

            ext.SetSupportTracking(label, true);
            label.Click += label_Click;
            Controls.Add(label);
            _labels.Add(label);
            _labelIndexes.Add(label, _totalItemCount);
            _totalItemCount++;
        }

        private void captureLabelMouseDown(object sender, MouseEventArgs e)
        {
            var label = (TrackLabel)sender;
            setItemFocus(label, _labelIndexes[label]);
        }

        /// <summary>
        /// Returns how many copies of c, measured in the label's font, are needed to cover
        /// pixelWidth, rounded up.
        /// </summary>
        private int getMultCharCount(Label label, char c, int pixelWidth)
        {
            var sizeF = CreateGraphics().MeasureString(new string(c, 1), label.Font);
            return (int)Math.Ceiling(pixelWidth / sizeF.Width);
        }

        private void label_Click(object sender, EventArgs e)
        {
            var label = (TrackLabel)sender;
            setItemFocus(label, _labelIndexes[label]);
            if (SelectableItems)
            {
                setItemSelection(label, _labelIndexes[label]);
            }
            else
            {
                clickItem(_labelIndexes[label]);
            }
        }

        private void setItemFocus(int focusIndex)
        {
            setItemFocus(_labels[focusIndex], focusIndex);
        }

        /// <summary>
        /// The new label is always marked UserFocused, but FocusChanged is raised only when the
        /// index actually changes.
        /// </summary>
        private void setItemFocus(TrackLabel label, int focusIndex)
        {
            var oldFocus = _focusedIndex;

            if (oldFocus >= 0)
            {
                var oldLabel = _labels[oldFocus];
                oldLabel.UserFocused = false;
            }

            label.UserFocused = true;
            _focusedIndex = focusIndex;
            if (oldFocus != focusIndex)
            {
                raiseItemEvent(_items[_focusedIndex], FocusChanged);
            }
        }

        private void clickItem(int itemIndex)
        {
            if (itemIndex < 0) { return; }

            raiseItemEvent(_items[itemIndex], ItemClicked);
        }

        private void setItemSelection(int selectIndex)
        {
            // This guard covers calls made before SetStructure and the -1 focus index coming from
            // navSelect.
            if (_items == null || selectIndex < 0 || selectIndex >= _items.Count || _labels == null)
            {
                return;
            }

            setItemSelection(_labels[selectIndex], selectIndex);
        }

        private void setItemSelection(TrackLabel label, int selectIndex)
        {
            if (_selectedIndex != selectIndex)
            {
                var hasSelection = _selectedIndex >= 0;
                Item currentSelection = null;
                if (hasSelection)
                {
                    currentSelection = _items[_selectedIndex];
                }
                // The selection labels change only when no handler sets Cancel. A cancelled change
                // leaves both the labels and _selectedIndex untouched and raises nothing.
                if (!OnBeforeSelectionChanged(currentSelection))
                {
                    if (hasSelection)
                    {
                        var selectedLabel = _labels[_selectedIndex];
                        selectedLabel.Selected = false;
                    }

                    label.Selected = true;
                    _selectedIndex = selectIndex;
                    raiseItemEvent(_items[_selectedIndex], SelectionChanged);
                }
            }
        }

        /// <summary>
        /// Returns true when the change must be cancelled. Overrides can veto without subscribing
        /// to the event.
        /// </summary>
        protected virtual bool OnBeforeSelectionChanged(Item oldItem)
        {
            return raiseBeforeSelectionChanged(oldItem);
        }

        private bool raiseBeforeSelectionChanged(Item oldItem)
        {
            var handler = BeforeSelectionChanged;
            if (handler != null)
            {
                var e = new TrackLabelListCancelEventArgs(oldItem);
                handler(this, e);
                // The last handler to write Cancel decides the result. With no subscribers, the
                // change always proceeds.
                return e.Cancel;
            }

            return false;
        }

        private void raiseItemEvent(Item item, EventHandler<ItemSelectionEventArgs> eventHandler)
        {
            if (eventHandler != null)
            {
                eventHandler(this, new ItemSelectionEventArgs(item));
            }
        }

        /// <summary>
        /// Treating these keys as input keys keeps them from being used for dialog navigation, so
        /// they reach OnKeyDown.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Return:
                case Keys.PageUp:
                case Keys.PageDown:
                case Keys.End:
                case Keys.Home:
                case Keys.Up:
                case Keys.Down:
                    return true;
                default:
                    return base.IsInputKey(keyData);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.KeyData)
            {
                case Keys.Up:
                    // All nav methods return true, so these keys are always marked handled.
                    // base.OnKeyDown still runs afterwards, so KeyDown subscribers see them.
                    e.Handled = navUp();
                    break;
                case Keys.Down:
                    e.Handled = navDown();
                    break;
                case Keys.PageUp:
                    e.Handled = navTopPage();
                    break;
                case Keys.PageDown:
                    e.Handled = navEndPage();
                    break;
                case Keys.Home:
                    e.Handled = navTop();
                    break;
                case Keys.End:
                    e.Handled = navEnd();
                    break;
                case Keys.Return:
                    e.Handled = navSelect();
                    break;
                default:
                    e.Handled = false;
                    break;
            }

            base.OnKeyDown(e);
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);

            if (_labels == null)
            {
                // Not fully initialized - attempt to enter on designer form
                return;
            }

            // When the control is entered with nothing focused, focus goes to the first row. This
            // can raise FocusChanged.
            if (-1 == _focusedIndex && _labels.Count > 0)
            {
                navToItem(0);
            }

            // Repainting the focused label on enter and on leave lets it redraw for the control's
            // new focus state.
            refreshFocusedItem();
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            refreshFocusedItem();
        }

        private void refreshFocusedItem()
        {
            if (_focusedIndex >= 0)
            {
                var label = _labels[_focusedIndex];
                label.Invalidate();
            }
        }

        private bool navUp()
        {
            // The target index is the previous row passed through ToRange with bounds 0 and the
            // last index. navToItem drops anything still out of range.
            return navToItem(
                (_focusedIndex - 1).ToRange(0, _totalItemCount - 1));
        }

        private bool navDown()
        {
            return navToItem(
                (_focusedIndex + 1).ToRange(0, _totalItemCount - 1));
        }

        /// <summary>
        /// Page keys jump straight to the first or last row, the same as Home and End.
        /// </summary>
        private bool navTopPage()
        {
            return navTop();
        }

        private bool navEndPage()
        {
            return navEnd();
        }

        private bool navTop()
        {
            return navToItem(0);
        }

        private bool navEnd()
        {
            return navToItem(_totalItemCount - 1);
        }

        private bool navToItem(int newIndex)
        {
            // Moving to the focused row, or to an invalid index, changes nothing, yet the method
            // still reports the key as handled.
            if (newIndex != _focusedIndex && _labels != null && newIndex >= 0 && newIndex < _labels.Count)
            {
                setItemFocus(newIndex);
            }

            return true;
        }

        /// <summary>
        /// Acts on the focused row. With nothing focused (-1), both setItemSelection and clickItem
        /// return without effect.
        /// </summary>
        private bool navSelect()
        {
            if (SelectableItems)
            {
                setItemSelection(_focusedIndex);
            }
            else
            {
                clickItem(_focusedIndex);
            }

            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;
        /// <summary>
        /// Extension whose SetSupportTracking is turned on for each placed label and off again
        /// before that label is disposed.
        /// </summary>
        private TrackLabelExtension ext;

        private void InitializeComponent()
        {
            this.ext = new Renlerio.MPC.WinApps.Common.Controls.TrackLabelExtension();
            this.SuspendLayout();
            // 
            // TrackLabelList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "TrackLabelList";
            this.ResumeLayout(false);

        }
    }
}
