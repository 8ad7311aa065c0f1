using System;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.TableDesigner.Support.Model
{
    /// <summary>
    /// The include/exclude rules of a dependent list: for each depends-on value, the ids of the
    /// list values it includes. A value with no rules includes everything; "exclude all" is kept
    /// as one empty link, which is also how it is stored (an empty list value id).
    /// </summary>
    internal sealed class DependencyValueListMap
    {
        private readonly Dictionary<string, Entry> _entries = new Dictionary<string, Entry>(StringComparer.OrdinalIgnoreCase);

        private sealed class Entry
        {
            public readonly SortedSet<string> IncludedIds = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
            public bool ExcludeAll;
        }

        /// <summary>One stored row: a depends-on value and one included list value id, or the empty link.</summary>
        internal sealed class DepValueLink
        {
            public DepValueLink(string dependsOnValue, string parentListValueId)
            {
                DependsOnValue = dependsOnValue;
                ParentListValueId = parentListValueId;
            }

            public string DependsOnValue { get; private set; }
            public string ParentListValueId { get; private set; }
            public bool IsEmptyLink { get { return ParentListValueId == null; } }
        }

        public static int CompareStringValue(string a, string b)
        {
            return StringComparer.OrdinalIgnoreCase.Compare(a, b);
        }

        public bool HasValue(string dependsOnValue)
        {
            return dependsOnValue != null && _entries.ContainsKey(dependsOnValue);
        }

        public bool HasAnyValue(IEnumerable<string> dependsOnValues)
        {
            return dependsOnValues.Any(HasValue);
        }

        /// <summary>Adds the value with no rules (everything included).</summary>
        public void AddEmptyLink(string dependsOnValue)
        {
            if (dependsOnValue == null) throw new ArgumentNullException("dependsOnValue");
            if (!_entries.ContainsKey(dependsOnValue)) _entries.Add(dependsOnValue, new Entry());
        }

        public void Remove(string dependsOnValue)
        {
            if (dependsOnValue != null) _entries.Remove(dependsOnValue);
        }

        public void Rename(string oldDependsOnValue, string newDependsOnValue)
        {
            Entry entry;
            if (oldDependsOnValue == null || !_entries.TryGetValue(oldDependsOnValue, out entry)) return;
            if (!string.Equals(oldDependsOnValue, newDependsOnValue, StringComparison.OrdinalIgnoreCase) && HasValue(newDependsOnValue))
                throw new InvalidOperationException(string.Format("Given depends-on value already exists: \"{0}\".", newDependsOnValue));

            _entries.Remove(oldDependsOnValue);
            _entries.Add(newDependsOnValue, entry);
        }

        public IEnumerable<string> GetAllValues()
        {
            return _entries.Keys.OrderBy(k => k, StringComparer.OrdinalIgnoreCase).ToList();
        }

        public IEnumerable<string> GetAllIdsIncludedBy(string dependsOnValue)
        {
            Entry entry;
            return _entries.TryGetValue(dependsOnValue, out entry) ? entry.IncludedIds.ToList() : new List<string>();
        }

        /// <summary>True when the value is included, or when the depends-on value has no rules at all.</summary>
        public bool IsIncludedFor(string dependsOnValue, string listValueId)
        {
            Entry entry;
            if (!_entries.TryGetValue(dependsOnValue, out entry)) return true;
            if (entry.ExcludeAll) return false;
            return entry.IncludedIds.Count == 0 || entry.IncludedIds.Contains(listValueId);
        }

        public bool IsAllExcludedFor(string dependsOnValue)
        {
            Entry entry;
            return _entries.TryGetValue(dependsOnValue, out entry) && entry.ExcludeAll;
        }

        public void IncludeFor(string dependsOnValue, string listValueId)
        {
            var entry = getOrAdd(dependsOnValue);
            entry.ExcludeAll = false;
            entry.IncludedIds.Add(listValueId);
        }

        /// <summary>Drops the value's include; when none is left the value excludes everything.</summary>
        public void ExcludeFor(string dependsOnValue, string listValueId)
        {
            Entry entry;
            if (!_entries.TryGetValue(dependsOnValue, out entry) || !entry.IncludedIds.Remove(listValueId)) return;
            if (entry.IncludedIds.Count == 0) entry.ExcludeAll = true;
        }

        public void ExcludedAllFor(string dependsOnValue)
        {
            var entry = getOrAdd(dependsOnValue);
            entry.IncludedIds.Clear();
            entry.ExcludeAll = true;
        }

        /// <summary>
        /// The rows to store: one per included id, one empty link per "exclude all" value; values
        /// without rules store nothing.
        /// </summary>
        public IEnumerable<DepValueLink> GetDepValueLinks()
        {
            foreach (var value in GetAllValues())
            {
                var entry = _entries[value];
                if (entry.ExcludeAll)
                    yield return new DepValueLink(value, null);
                else
                    foreach (var id in entry.IncludedIds)
                        yield return new DepValueLink(value, id);
            }
        }

        private Entry getOrAdd(string dependsOnValue)
        {
            AddEmptyLink(dependsOnValue);
            return _entries[dependsOnValue];
        }
    }
}
