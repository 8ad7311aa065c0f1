using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Renlerio.CalcEngine.Data
{
    /// <summary>
    /// Supplies a value for a property that holds null, in place of the null.
    /// </summary>
    [CLSCompliant(false)]
    public interface ISpecialDataHandler
    {
        bool PropertyHasSpecialNullHandler<T>(SelectionPath selectionPath, out Func<SelectionPath, T> replacementValueFunc);
    }

    [CLSCompliant(false)]
    public class ConfigDataChangedEventArgs : EventArgs
    {
        public ConfigDataChangedEventArgs(SelectionPath selectionPath, object oldValue, object newValue)
        {
            SelectionPath = selectionPath;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public SelectionPath SelectionPath { get; }

        public object OldValue { get; }

        public object NewValue { get; }
    }

    /// <summary>
    /// Property values of one selection, keyed by property key (ignoring case).
    /// </summary>
    public class SelectionData : Dictionary<string, object>
    {
        public SelectionData() : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    /// <summary>
    /// The selections of one category, keyed by 1-based selection key.
    /// </summary>
    public class CategoryData : SortedDictionary<int, SelectionData>
    {
    }

    /// <summary>
    /// Values of a configuration by category, selection and property. A change context
    /// (isChangeContext) holds pending edits: set values, properties marked for recalculation and
    /// deleted properties, which ICalculationEngine.ApplyChanges merges into the committed data.
    /// </summary>
    [CLSCompliant(false)]
    public class ConfigData : Dictionary<string, CategoryData>
    {
        /// <summary>
        /// Entry of a change context that is no value but a pending action on the property.
        /// </summary>
        internal sealed class ChangeMarker
        {
            public static readonly ChangeMarker Recalculate = new ChangeMarker("Recalculate");
            public static readonly ChangeMarker Deleted = new ChangeMarker("Deleted");

            private ChangeMarker(string change) { Change = change; }

            public string Change { get; }

            public override string ToString() => "(" + Change + ")";
        }

        private readonly ISpecialDataHandler _specialDataHandler;
        // Paths of committed data queued by MarkForRecalculate until the next ApplyChanges.
        private readonly HashSet<SelectionPath> _pendingRecalculation = new HashSet<SelectionPath>();

        public ConfigData() : this(false, null)
        {
        }

        public ConfigData(bool isChangeContext, ISpecialDataHandler specialDataHandler) : base(StringComparer.OrdinalIgnoreCase)
        {
            IsChangeContext = isChangeContext;
            _specialDataHandler = specialDataHandler;
        }

        public bool IsChangeContext { get; }

        /// <summary>
        /// Raised when a property value changes (set, calculated or deleted).
        /// </summary>
        public event EventHandler<ConfigDataChangedEventArgs> DataChanged;

        public bool HasCategory(string categoryKey) => categoryKey != null && ContainsKey(categoryKey);

        public SelectionData TryGetSelection(SelectionPath selectionPath) =>
            selectionPath != null && TryGetValue(selectionPath.CategoryKey, out var category) && category.TryGetValue(selectionPath.SelectionKey, out var selection)
                ? selection : null;

        /// <summary>
        /// False when the property is absent or only marked for recalculation; a deleted property
        /// gives true with a null value.
        /// </summary>
        public bool TryGetProperty(SelectionPath selectionPath, out object value)
        {
            value = null;
            var selection = TryGetSelection(selectionPath);
            if (selection == null || selectionPath.PropertyKey == null || !selection.TryGetValue(selectionPath.PropertyKey, out var raw)) return false;
            if (raw == ChangeMarker.Recalculate) return false;
            value = raw == ChangeMarker.Deleted ? null : raw;
            return true;
        }

        public bool HasProperty(SelectionPath selectionPath) => TryGetProperty(selectionPath, out _) && !PropertyIsDeleted(selectionPath);

        public bool PropertyIsDeleted(SelectionPath selectionPath) =>
            TryGetSelection(selectionPath) is SelectionData selection && selectionPath.PropertyKey != null
            && selection.TryGetValue(selectionPath.PropertyKey, out var raw) && raw == ChangeMarker.Deleted;

        public void SetProperty(SelectionPath selectionPath, object value)
        {
            var selection = getOrAddSelection(selectionPath);
            selection.TryGetValue(selectionPath.PropertyKey, out var old);
            selection[selectionPath.PropertyKey] = value;
            if (!Equals(old, value))
                DataChanged?.Invoke(this, new ConfigDataChangedEventArgs(selectionPath, old, value));
        }

        /// <summary>
        /// Sets an initial value; a property that already exists keeps its value.
        /// </summary>
        public void InitProperty(SelectionPath selectionPath, object value)
        {
            var selection = getOrAddSelection(selectionPath);
            if (!selection.ContainsKey(selectionPath.PropertyKey))
                selection[selectionPath.PropertyKey] = value;
        }

        public void SetRuleFormula(SelectionPath selectionPath, object value) => SetProperty(selectionPath, value);

        public void InitRuleFormula(string ruleFormulaId) => InitProperty(SelectionPath.FromRuleFormula(ruleFormulaId), null);

        public void InitRuleFlagFormula(string optionId) => InitProperty(SelectionPath.FromRuleFlagFormula(optionId), null);

        public void InitializeRuleFlagProperty(string optionId, string propertyKey) => InitProperty(SelectionPath.MakeForRuleFlagPropertyValue(optionId, propertyKey), null);

        /// <summary>
        /// In a change context the property is queued as a change; in committed data it is added
        /// (null) if missing and calculated at the next ApplyChanges.
        /// </summary>
        public void MarkForRecalculate(SelectionPath selectionPath)
        {
            if (selectionPath == null) return;
            if (IsChangeContext)
            {
                var selection = getOrAddSelection(selectionPath);
                if (!selection.ContainsKey(selectionPath.PropertyKey))
                    selection[selectionPath.PropertyKey] = ChangeMarker.Recalculate;
            }
            else
            {
                InitProperty(selectionPath, null);
                _pendingRecalculation.Add(selectionPath);
            }
        }

        public void DeleteProperty(SelectionPath selectionPath)
        {
            if (IsChangeContext)
            {
                getOrAddSelection(selectionPath)[selectionPath.PropertyKey] = ChangeMarker.Deleted;
                return;
            }
            var selection = TryGetSelection(selectionPath);
            if (selection != null && selection.TryGetValue(selectionPath.PropertyKey, out var old))
            {
                selection.Remove(selectionPath.PropertyKey);
                DataChanged?.Invoke(this, new ConfigDataChangedEventArgs(selectionPath, old, null));
            }
        }

        /// <summary>
        /// Removes the selection (a path with or without property key) and its values.
        /// </summary>
        public void DeleteSelection(SelectionPath selectionPath)
        {
            if (selectionPath != null && TryGetValue(selectionPath.CategoryKey, out var category))
            {
                category.Remove(selectionPath.SelectionKey);
                _pendingRecalculation.RemoveWhere(p => p.SelectionKey == selectionPath.SelectionKey && string.Equals(p.CategoryKey, selectionPath.CategoryKey, StringComparison.OrdinalIgnoreCase));
            }
        }

        public new void Clear()
        {
            base.Clear();
            _pendingRecalculation.Clear();
        }

        /// <summary>
        /// The value the calculation reads: null is replaced through the special data handler, and
        /// an absent property reads as null.
        /// </summary>
        internal object ReadValue(SelectionPath selectionPath)
        {
            TryGetProperty(selectionPath, out var value);
            if (value == null && _specialDataHandler != null && _specialDataHandler.PropertyHasSpecialNullHandler<object>(selectionPath, out var replace))
                value = replace(selectionPath);
            return value;
        }

        internal IEnumerable<(SelectionPath path, object value)> EnumEntries() =>
            from category in this
            from selection in category.Value
            from property in selection.Value
            select (new SelectionPath(category.Key, selection.Key, property.Key), property.Value);

        /// <summary>
        /// Takes the queued recalculations of committed data, emptying the queue.
        /// </summary>
        internal IList<SelectionPath> TakePendingRecalculation()
        {
            var result = _pendingRecalculation.ToList();
            _pendingRecalculation.Clear();
            return result;
        }

        private SelectionData getOrAddSelection(SelectionPath selectionPath)
        {
            if (selectionPath?.PropertyKey == null) throw new ArgumentException("A property path is required.", nameof(selectionPath));
            if (!TryGetValue(selectionPath.CategoryKey, out var category))
                this[selectionPath.CategoryKey] = category = new CategoryData();
            if (!category.TryGetValue(selectionPath.SelectionKey, out var selection))
                category[selectionPath.SelectionKey] = selection = new SelectionData();
            return selection;
        }

        public string ToDebugString()
        {
            var sb = new StringBuilder();
            foreach (var (path, value) in EnumEntries())
                sb.AppendLine($"  {path} = {(value == null ? "(null)" : value is string s ? "\"" + s + "\"" : value.ToString())}");
            return sb.ToString();
        }
    }
}
