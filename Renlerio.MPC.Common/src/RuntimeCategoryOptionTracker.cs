/*
 * Records a set of option ids, such as a category's deleted options, in a hash set with the
 * default case-sensitive string comparison. The shared Void instance has no set, so every call on
 * it does nothing: Count is 0, IsTracked is false and enumeration is empty.
 */
using System.Collections;
using System.Collections.Generic;

namespace Renlerio.MPC.Common
{
    public sealed class RuntimeCategoryOptionTracker : IEnumerable<string>
    {
        private readonly HashSet<string> _trackedOptions;
        private RuntimeCategoryOptionTracker(HashSet<string> trackedOptions)
        {
            _trackedOptions = trackedOptions;
        }
        public RuntimeCategoryOptionTracker() : this(new HashSet<string>()) { }

        /// <summary>
        /// Compared by reference in RuntimeCategoryOptionSet to tell whether deletions are tracked;
        /// the private constructor confines the null set to this instance.
        /// </summary>
        public static RuntimeCategoryOptionTracker Void { get; } = new RuntimeCategoryOptionTracker(null);

        public void Clear()
        {
            _trackedOptions?.Clear();
        }
        public int Count => _trackedOptions?.Count ?? 0;
        public bool IsTracked(string optionId)
        {
            return _trackedOptions?.Contains(optionId) == true;
        }
        public void Track(string optionId)
        {
            _trackedOptions?.Add(optionId);
        }
        public void Untrack(string optionId)
        {
            _trackedOptions?.Remove(optionId);
        }

        public IEnumerator<string> GetEnumerator()
            => _trackedOptions?.GetEnumerator() ?? new HashSet<string>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    }
}
