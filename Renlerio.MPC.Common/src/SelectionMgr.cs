/*
 * Tracks which selections exist for an option and which were added or removed since the last
 * reset, under four policies: none, a single selection overall, one selection per option, and many
 * selections per option. The base class's public Add and Remove call the subclass's AddImpl or
 * RemoveImpl, then set HasSelectionChange and raise SelectionChanged. Added items are those whose
 * IsNewSelection flag is set (ForceNewSelection on add). Removed items are kept as
 * DeletedSelection snapshots until ClearAddedDeletedItems. HasSelectionChange stays set until
 * ClearHasSelectionChange is called, and ClearAddedDeletedItems does not reset it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;

namespace Renlerio.MPC.Common
{
    public abstract class SelectionMgr : ISelectionMgr
    {
        #region Access methods (public)

        /// <summary>
        /// The filtered result is copied into a list, so callers that clear IsNewSelection while
        /// iterating (as ClearAddedDeletedItems does) work on a fixed set rather than a filter that
        /// shrinks under them.
        /// </summary>
        public IEnumerable<Selection> EnumAddedSelections() => EnumSelections().Where(x => x.IsNewSelection).ToList();

        #endregion

        #region Event: SelectionChanged (internal)

        /// <summary>
        /// Raised after every Add or Remove call, whether or not the subclass actually changed
        /// anything.
        /// </summary>
        internal event EventHandler SelectionChanged;

        #endregion

        #region State management

        /// <summary>
        /// Set by every Add or Remove, even one that does nothing, such as removing an id that is
        /// not held; it is cleared only by ClearHasSelectionChange.
        /// </summary>
        public bool HasSelectionChange { get; private set; }
        private void setHasSelectionChange() => HasSelectionChange = true;
        public void ClearHasSelectionChange() => HasSelectionChange = false;

        #endregion

        #region Mutator methods (public)

        /// <summary>
        /// The subclass runs first, so when the flag is set and the event fires, handlers see the
        /// updated state; if RemoveImpl throws, neither the flag nor the event happens.
        /// </summary>
        public void Remove(string selectionId)
        {
            RemoveImpl(selectionId);
            setHasSelectionChange();
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Same order as Remove; for SoloOptionMgr a null selection throws in AddImpl before any
        /// flag or event.
        /// </summary>
        public void Add(Selection selection)
        {
            AddImpl(selection);
            setHasSelectionChange();
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Helper methods (protected)

        /// <summary>
        /// Turns a selection id into the key of its option; the per-option managers use this to
        /// find the bucket that holds a selection.
        /// </summary>
        protected string GetOptionClientId(string selectionId) => Selection.ExtractOptionId(selectionId);

        /// <summary>
        /// A null or empty id returns null without a lookup; a missing key also returns null.
        /// </summary>
        protected Selection GetSelection(SelectionCollection selections, string selectionId)
        {
            if (string.IsNullOrEmpty(selectionId)) return null;
            Selection sel;
            return selections.TryGetValue(selectionId, out sel) ? sel : null;
        }

        /// <summary>
        /// Linear scan that returns the first selection whose Col equals col, or null when none
        /// matches.
        /// </summary>
        protected Selection GetSelection(IEnumerable<Selection> selections, int col)
        {
            return selections.FirstOrDefault(sel => sel.Col == col);
        }

        #endregion

        #region Abstract methods

        public abstract void Clear();
        public abstract Selection GetByIndex(string optionClientId, int selectionIndex);
        public abstract Selection GetById(string selectionId);
        public abstract Selection GetByPropSheetColumnIndex(int col);
        public abstract int GetOptionSelCount(string optionClientId);

        public abstract void ClearAddedDeletedItems();
        public abstract IEnumerable<DeletedSelection> EnumDeletedSelections();

        public abstract IEnumerable<Selection> EnumSelections();
        public abstract IEnumerable<Selection> EnumSelectionsForOption(string optionClientId);

        public abstract OptionSelectability Selectability { get; }

        public abstract bool HasAddedSelections
        {
            get;
        }
        public abstract bool HasDeletedSelections
        {
            get;
        }

        protected abstract void RemoveImpl(string selectionId);
        protected abstract void AddImpl(Selection selection);

        #endregion
    }

    /// <summary>
    /// Every query returns null, 0 or an empty sequence, and every mutation is a no-op, but calls
    /// to Add and Remove still set HasSelectionChange and raise SelectionChanged through the base
    /// class.
    /// </summary>
    internal sealed class NonSelectableOptionMgr : SelectionMgr
    {
        public override void Clear()
        {
        }

        public override Selection GetByIndex(string optionClientId, int selectionIndex)
        {
            return null;
        }

        public override Selection GetById(string selectionId)
        {
            return null;
        }

        public override Selection GetByPropSheetColumnIndex(int col)
        {
            return null;
        }

        public override int GetOptionSelCount(string optionClientId)
        {
            return 0;
        }

        public override void ClearAddedDeletedItems()
        {
        }

        public override IEnumerable<DeletedSelection> EnumDeletedSelections()
        {
            yield break;
        }

        public override IEnumerable<Selection> EnumSelections()
        {
            yield break;
        }

        public override IEnumerable<Selection> EnumSelectionsForOption(string optionClientId)
        {
            yield break;
        }

        public override OptionSelectability Selectability => OptionSelectability.None;

        public override bool HasAddedSelections => false;
        public override bool HasDeletedSelections => false;

        protected override void RemoveImpl(string selectionId)
        {
        }

        protected override void AddImpl(Selection selection)
        {
        }
    }

    internal sealed class SoloOptionMgr : SelectionMgr
    {
        /// <summary>
        /// _sel is the one current selection; _deletedSel keeps only the last selection that was
        /// removed or replaced, so an older record is overwritten.
        /// </summary>
        private Selection _sel = null;
        private DeletedSelection _deletedSel = null;

        /// <summary>
        /// Goes through the public Remove, so the flag is set and the event fires even when nothing
        /// is selected (Remove(null)).
        /// </summary>
        public override void Clear()
        {
            Remove(_sel?.Id);
        }

        /// <summary>
        /// Like GetById and GetByPropSheetColumnIndex, this ignores its arguments and returns the
        /// current selection.
        /// </summary>
        public override Selection GetByIndex(string optionClientId, int selectionIndex)
        {
            return _sel;
        }

        public override Selection GetById(string selectionId)
        {
            return _sel;
        }

        public override Selection GetByPropSheetColumnIndex(int col)
        {
            return _sel;
        }

        public override int GetOptionSelCount(string optionClientId)
        {
            // Returns 1 only when a selection exists and it belongs to the given option.
            return _sel != null && optionClientId == _sel.Option.ClientId ? 1 : 0;
        }

        public override void ClearAddedDeletedItems()
        {
            _sel?.ClearNewSelection();
            _deletedSel = null;
        }

        /// <summary>
        /// The id is ignored; whatever is current is recorded as deleted and dropped.
        /// </summary>
        protected override void RemoveImpl(string selectionId)
        {
            if (_sel != null)
            {
                _deletedSel = new DeletedSelection(_sel);
                _sel = null;
            }
        }

        protected override void AddImpl(Selection selection)
        {
            if (selection == null) throw new ArgumentNullException("selection");

            // A selection counts as new only if its Id or ClientId differs from the current one.
            // Re-adding the same identity leaves the current selection and its IsNewSelection
            // state untouched.
            if (selection.Id != _sel?.Id || selection.ClientId != _sel?.ClientId)
            {
                // The replaced selection becomes the deleted record, overwriting any earlier one.
                if (_sel != null)
                    _deletedSel = new DeletedSelection(_sel);
                _sel = selection;
                selection.ForceNewSelection();
            }
        }

        public override IEnumerable<DeletedSelection> EnumDeletedSelections()
        {
            if (_deletedSel != null) yield return _deletedSel;
        }

        public override IEnumerable<Selection> EnumSelections()
        {
            if (_sel != null) yield return _sel;
        }

        public override IEnumerable<Selection> EnumSelectionsForOption(string optionClientId)
        {
            if (_sel != null && _sel.Option.ClientId == optionClientId)
                yield return _sel;
        }

        public override OptionSelectability Selectability => OptionSelectability.OneOption;

        public override bool HasAddedSelections => _sel != null && _sel.IsNewSelection;
        public override bool HasDeletedSelections => _deletedSel != null;
    }

    internal sealed class SingleInstanceMgr : SelectionMgr
    {
        /// <summary>
        /// Keyed by option client id (see AddImpl), so each option holds at most one selection.
        /// </summary>
        private readonly SelectionCollection _selections = new SelectionCollection();
        private readonly List<DeletedSelection> _deletedSelections = new List<DeletedSelection>();

        /// <summary>
        /// Resets the added flags and the deleted records, then empties the map. It does not go
        /// through Remove, so no deleted snapshots are made and no event fires.
        /// </summary>
        public override void Clear()
        {
            ClearAddedDeletedItems();
            _selections.Clear();
        }

        /// <summary>
        /// selectionIndex is ignored: with one selection per option, the option id alone identifies
        /// it.
        /// </summary>
        public override Selection GetByIndex(string optionClientId, int selectionIndex)
        {
            return GetSelection(_selections, optionClientId);
        }

        public override Selection GetById(string selectionId)
        {
            // The map is keyed by option, so the selection id is first reduced to its option id.
            return GetSelection(_selections, GetOptionClientId(selectionId));
        }

        public override Selection GetByPropSheetColumnIndex(int col)
        {
            return GetSelection(EnumSelections(), col);
        }

        public override int GetOptionSelCount(string optionClientId)
        {
            // The result can only be 0 or 1 under this policy.
            Selection sel = EnumSelections().FirstOrDefault(s => s.Option.ClientId == optionClientId);
            return sel == null ? 0 : 1;
        }

        public override void ClearAddedDeletedItems()
        {
            EnumAddedSelections().ForEach(x => x.ClearNewSelection());
            _deletedSelections.Clear();
        }

        /// <summary>
        /// Does nothing if the option holds no selection; otherwise the snapshot is recorded before
        /// the entry is removed.
        /// </summary>
        protected override void RemoveImpl(string selectionId)
        {
            string optionClientId = GetOptionClientId(selectionId);
            Selection sel = GetSelection(_selections, optionClientId);
            if (sel == null) return;
            _deletedSelections.Add(new DeletedSelection(sel));
            _selections.Remove(optionClientId);
        }

        protected override void AddImpl(Selection selection)
        {
            // Stored under the option's id, taking that option's single slot.
            _selections.Add(selection.Option.ClientId, selection);
            selection.ForceNewSelection();
        }

        public override IEnumerable<DeletedSelection> EnumDeletedSelections()
        {
            return _deletedSelections;
        }

        public override IEnumerable<Selection> EnumSelections()
        {
            return _selections.Values;
        }

        public override IEnumerable<Selection> EnumSelectionsForOption(string optionClientId)
        {
            Selection sel = GetSelection(_selections, optionClientId);
            if (sel != null)
            {
                yield return sel;
            }
        }

        public override OptionSelectability Selectability => OptionSelectability.SingleInstance;

        public override bool HasAddedSelections => EnumAddedSelections().Any();
        public override bool HasDeletedSelections => _deletedSelections.Count > 0;
    }

    internal sealed class MultiInstanceMgr : SelectionMgr
    {
        /// <summary>
        /// Two levels: option client id to a SelectionCollection, which is keyed by the selection's
        /// ClientId. An option's bucket exists only while it holds at least one selection.
        /// </summary>
        private readonly CaseInsensitiveDictionary<SelectionCollection> _selColDict = new CaseInsensitiveDictionary<SelectionCollection>();
        private readonly List<DeletedSelection> _deletedSelections = new List<DeletedSelection>();

        /// <summary>
        /// Drops everything directly: no deleted snapshots are recorded, and IsNewSelection flags
        /// on the discarded selections are not cleared.
        /// </summary>
        public override void Clear()
        {
            _selColDict.Clear();
            _deletedSelections.Clear();
        }

        public override Selection GetByIndex(string optionClientId, int selectionIndex)
        {
            SelectionCollection selections = getOptionSelections(optionClientId);
            // Picks by position within the option's bucket; returns null when the option has no
            // bucket.
            return selections?.Values[selectionIndex];
        }

        public override Selection GetById(string selectionId)
        {
            SelectionCollection selections = getOptionSelections(GetOptionClientId(selectionId));
            // Two steps: find the option's bucket from the id's option part, then look up the
            // selection id inside it.
            return selections == null ? null : GetSelection(selections, selectionId);
        }

        public override Selection GetByPropSheetColumnIndex(int col)
        {
            return GetSelection(EnumSelections(), col);
        }

        public override int GetOptionSelCount(string optionClientId)
        {
            SelectionCollection selections = getOptionSelections(optionClientId);
            // An option with no bucket counts as 0, which matches the removal of emptied buckets
            // in RemoveImpl.
            return selections == null ? 0 : selections.Count;
        }

        public override void ClearAddedDeletedItems()
        {
            EnumAddedSelections().ForEach(x => x.ClearNewSelection());
            _deletedSelections.Clear();
        }

        /// <summary>
        /// An unknown option is a no-op. Otherwise a snapshot is recorded, the selection is
        /// removed, and the bucket is dropped once empty. For example, removing the last of two
        /// selections leaves no entry for that option.
        /// </summary>
        protected override void RemoveImpl(string selectionId)
        {
            string optionClientId = GetOptionClientId(selectionId);
            SelectionCollection selections = getOptionSelections(optionClientId);
            if (selections == null) return;
            _deletedSelections.Add(new DeletedSelection(GetSelection(selections, selectionId)));
            selections.Remove(selectionId);
            if (selections.Count == 0) _selColDict.Remove(optionClientId);
        }

        /// <summary>
        /// The bucket for the option is created on first use, then the selection is added under its
        /// ClientId and marked as new.
        /// </summary>
        protected override void AddImpl(Selection selection)
        {
            string optionClientId = selection.Option.ClientId;
            SelectionCollection selections = getOptionSelections(optionClientId);
            if (selections == null)
            {
                selections = new SelectionCollection();
                _selColDict.Add(optionClientId, selections);
            }
            selections.Add(selection.ClientId, selection);
            selection.ForceNewSelection();
        }

        public override IEnumerable<DeletedSelection> EnumDeletedSelections()
        {
            return _deletedSelections;
        }

        public override IEnumerable<Selection> EnumSelections()
        {
            // Flattens every bucket lazily, so each enumeration reflects the current contents.
            return _selColDict.Keys.SelectMany(key => _selColDict[key].Values);
        }

        /// <summary>
        /// Yields the option's selections lazily, or nothing when the option has no bucket.
        /// </summary>
        public override IEnumerable<Selection> EnumSelectionsForOption(string optionClientId)
        {
            SelectionCollection selections = getOptionSelections(optionClientId);
            if (selections == null)
                yield break;
            foreach (Selection sel in selections.Values)
                yield return sel;
        }

        public override OptionSelectability Selectability => OptionSelectability.MultipleInstances;

        public override bool HasAddedSelections => EnumAddedSelections().Any();
        public override bool HasDeletedSelections => _deletedSelections.Count > 0;

        /// <summary>
        /// Returns null rather than an empty collection when the option has no bucket; callers test
        /// for null.
        /// </summary>
        private SelectionCollection getOptionSelections(string optionClientId)
        {
            SelectionCollection selections;
            return _selColDict.TryGetValue(optionClientId, out selections) ? selections : null;
        }
    }
}
