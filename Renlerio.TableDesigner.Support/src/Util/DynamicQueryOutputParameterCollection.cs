/*
 * Tracks a set of named output parameters for a dynamic query across refresh passes, using a
 * flag-and-sweep cycle. A caller flags every item with FlagAll, re-adds the parameters that still
 * exist with Add (which clears their flag), then calls RemoveFlagged to drop the leftovers. Items
 * keep their Target, visual, hidden and width settings across passes because existing entries are
 * reused rather than recreated. Each item's PropertyChanged is relayed through the collection's
 * own event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.TableDesigner.Support.Util {
    public class DynamicQueryOutputParameterCollection {
        private readonly Func<string, string> _fnParamFormatter;
        private readonly SortedSet<OutputParam> _items = new SortedSet<OutputParam>(new ParamComparer<string>());

        public DynamicQueryOutputParameterCollection(Func<string, string> fnParamFormatter) {
            _fnParamFormatter = fnParamFormatter;
        }

        /// <summary>
        /// Marks every item as stale; items that Add does not touch before RemoveFlagged stay
        /// flagged.
        /// </summary>
        public void FlagAll() {
            foreach (var item in _items) {
                item.Flagged = true;
            }
        }

        public void RemoveFlagged() {
            // Unsubscribes removed items first so they stop raising the collection's event;
            // flagged items that have a Target or are visual columns survive the sweep.
            foreach (var removed in _items.Where(p => p.Flagged && p.Target == null && !p.IsVisualColumn)) {
                removed.PropertyChanged -= Parameter_PropertyChanged;
            }
            _items.RemoveWhere(p => p.Flagged && p.Target == null && !p.IsVisualColumn);
        }

        public void Clear() {
            _items.Clear();
        }

        public int TotalCount => _items.Count;
        /// <summary>
        /// Counts only unflagged items, while TotalCount also includes stale items kept by
        /// RemoveFlagged.
        /// </summary>
        public int Count => _items.Count(p => !p.Flagged);

        #region PropertyChanged Bindings
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Forwards the item as sender, so listeners can tell which parameter changed.
        /// </summary>
        private void Parameter_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            PropertyChanged?.Invoke(sender, e);
        }
        #endregion

        public void Add(int ordinalPosition, string value) {
            // Matches by Value, so adding the same value twice in one pass reuses the entry rather
            // than duplicating it.
            var found = _items.FirstOrDefault(p => p.Value == value);
            if (found != null) {
                // The position is updated only on the first Add after FlagAll. For example,
                // Add(3,"x") then Add(5,"x") leaves OrdinalPosition at 3.
                if (found.Flagged) {
                    found.OrdinalPosition = ordinalPosition;
                }
                found.Flagged = false;
            }else {
                found = new OutputParam(ordinalPosition, value, _fnParamFormatter, false, false, default(float?));
                found.PropertyChanged += Parameter_PropertyChanged;
                _items.Add(found);
            }
        }

        public void SetTarget(string value, FormulaTokenBase target) {
            // First throws when no item matches, so the value must have been added beforehand.
            var param = _items.First(p => p.Value == value);
            param.Target = target;
        }

        public void SetTarget(int ordinalPosition, FormulaTokenBase target) {
            var param = _items.First(p => p.OrdinalPosition == ordinalPosition);
            param.Target = target;
        }

        public void SetIsVisual(string name, bool isVisual) {
            // These setters look items up by Name rather than by Value.
            var param = _items.First(p => p.Name == name);
            param.IsVisualColumn = isVisual;
        }

        public void SetIsHidden(string name, bool isHidden) {
            var param = _items.First(p => p.Name == name);
            param.IsHidden = isHidden;
        }

        public void SetWidth(string name, float? width) {
            var param = _items.First(p => p.Name == name);
            param.Width = width;
        }

        public IEnumerable<OutputParam> EnumParams(bool includeFlagged = false) {
            // Returns a snapshot list ordered by OrdinalPosition, so the caller can keep it while
            // the set changes.
            return _items.Count == 0 ? new List<OutputParam>(0) : _items.Where(i => includeFlagged || !i.Flagged).OrderBy(i => i.OrdinalPosition).ToList();
        }

        public class OutputParam : OutputParamBase<string> {
            private int _ordinalPosition;
            private FormulaTokenBase _target;

            internal OutputParam(int ordinalPosition, string value, Func<string, string> fnParamFormatter, bool isVisual, bool isHidden, float? width) : base(value, fnParamFormatter, isVisual, isHidden, width) {
                _ordinalPosition = ordinalPosition;
            }

            public FormulaTokenBase Target {
                get { return _target; }
                set {
                    _target = value;
                    // Raises the item's change notification, which reaches the collection's
                    // PropertyChanged subscribers.
                    PropChanged(nameof(Target));
                }
            }

            public int OrdinalPosition {
                get { return _ordinalPosition; }
                set {
                    _ordinalPosition = value;
                    PropChanged(nameof(OrdinalPosition));
                }
            }
        }
    }
}
