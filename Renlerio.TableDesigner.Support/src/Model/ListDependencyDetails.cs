using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Renlerio.TableDesigner.Support.Model
{
    ///<summary>
    ///Represents a list's dependency values and includes/excludes for each.
    ///</summary>
    public sealed class ListDependencyDetails
    {
        /// <summary>
        /// The list this table belongs to; ParentListId reads its Id on every call, so a null list
        /// only fails when the id is asked for.
        /// </summary>
        private readonly ConfigList _parentList;
        /// <summary>
        /// The single store of all depends-on values and their rules; every ListDependentValue
        /// handed out shares this same map.
        /// </summary>
        private readonly DependencyValueListMap _valueListMap;

        internal DependencyValueListMap ValueListMap
        {
            get { return _valueListMap; }
        }
        internal string ParentListId
        {
            get { return _parentList.Id; }
        }

        public ListDependencyDetails(ConfigList parentList)
        {
            _parentList = parentList;
            _valueListMap = new DependencyValueListMap();
        }

        ///<summary>
        ///Defines an exact comparison of a given value in relation to a single column  (i.e. defines an index level).
        ///</summary>
        ///<param name="dependsOnValue">The list value of a single column being compared (i.e. an index value)</param>
        ///<returns>The newly added item</returns>
        public ListDependentValue Add(string dependsOnValue)
        {
            // Duplicates are refused so that one depends-on value can never have two separate rule
            // sets.
            if (_valueListMap.HasValue(dependsOnValue)) throw new InvalidOperationException(String.Format("Given depends-on value already exists: \"{0}\".", dependsOnValue));

            _valueListMap.AddEmptyLink(dependsOnValue);

            // The returned item holds no rules of its own and only forwards to the shared map, so
            // any number of these can exist for the same value.
            return new ListDependentValue(_valueListMap, dependsOnValue);
        }

        ///<summary>
        ///Adds all of the given dependency-on values, each with no include/exclude rules.
        ///</summary>
        ///<param name="dependsOnValues">The dependency-on values to add</param>
        ///<returns>The set of all <see cref="ListDependentValue"/> items that were added by this call</returns>
        public List<ListDependentValue> AddRange(IEnumerable<string> dependsOnValues)
        {
            // The check covers the whole batch up front, so nothing is added when any value
            // already exists. Duplicates inside the given sequence itself are not caught here and
            // make Add throw partway through, leaving the earlier values added.
            if (_valueListMap.HasAnyValue(dependsOnValues)) throw new InvalidOperationException("One or more given depends-on values already exist.");

            // ToList forces the adds to run now; a deferred Select would add nothing until the
            // result was enumerated.
            return dependsOnValues.Select(Add).ToList();
        }

        ///<summary>
        ///Checks if a given value already exists as a depends-on value.
        ///</summary>
        ///<param name="dependsOnValue">The list value to test</param>
        public bool Has(string dependsOnValue)
        {
            return _valueListMap.HasValue(dependsOnValue);
        }

        ///<summary>
        ///Removes the given depends-on item and all of its includes/exclude rules.
        ///</summary>
        ///<param name="listDependentValue">The item to remove</param>
        public void Remove(ListDependentValue listDependentValue)
        {
            // Guarded here because the next line reads a member of the argument.
            if (listDependentValue == null) throw new ArgumentNullException("listDependentValue");

            Remove(listDependentValue.DependsOnValue);
        }

        ///<summary>
        ///Removes the given depends-on item and all of its includes/exclude rules.
        ///</summary>
        ///<param name="dependsOnValue">The depends-on value to remove</param>
        public void Remove(string dependsOnValue)
        {
            _valueListMap.Remove(dependsOnValue);
        }

        ///<summary>
        ///Renames the given input value if it exists, with no loss of include/exclude rules.
        ///</summary>
        ///<param name="oldDependsOnValue">The current dependency-on value to rename</param>
        ///<param name="newDependsOnValue">The new value to replace it with</param>
        public void Rename(string oldDependsOnValue, string newDependsOnValue)
        {
            _valueListMap.Rename(oldDependsOnValue, newDependsOnValue);
        }

        ///<summary>
        ///Gives the <see cref="ListDependentValue"/> representative of a depends-on value that is added or added-on-the-fly
        ///if it does not exist.
        ///</summary>
        ///<param name="dependsOnValue">The depends-on value for which to get the representative entry</param>
        ///<returns>The representative <see cref="ListDependentValue"/> entry</returns>
        public ListDependentValue this[string dependsOnValue]
        {
            get {
                // Reading through the indexer adds an empty entry for an unknown value, so the
                // lookup itself changes the table.
                if (!_valueListMap.HasValue(dependsOnValue)) _valueListMap.AddEmptyLink(dependsOnValue);

                return new ListDependentValue(_valueListMap, dependsOnValue);
            }
        }

        ///<summary>
        ///Produces a set of all depends-on values currently in this table.
        ///</summary>
        ///<returns>The list of all depends-on values</returns>
        public List<ListDependentValue> GetAllValues()
        {
            return _valueListMap
                    .GetAllValues()
                    .Cast<string>()
                    .Select(v => new ListDependentValue(_valueListMap, v))
                    .ToList();
        }

        ///<summary>
        ///Facade-like entry for a depends-on value that holds all of the rules for
        ///that value (depends-on entry)
        ///</summary>
        [DebuggerDisplay("{DependsOnValue}")]
        public sealed class ListDependentValue : IComparable<ListDependentValue>, IEquatable<ListDependentValue>
        {
            private readonly DependencyValueListMap _valueListMap;

            public string DependsOnValue { get; private set; }

            internal ListDependentValue(DependencyValueListMap valueListMap, string dependsOnValue)
            {
                _valueListMap = valueListMap;
                DependsOnValue = dependsOnValue;
            }
        
            ///<summary>
            ///Removes this depends-on value and all of its include/exclude rules
            ///</summary>
            public void Remove()
            {
                // This removes the entry from the shared map, so any other instance for the same
                // value now points at a missing entry.
                _valueListMap.Remove(DependsOnValue);
            }

            ///<summary>
            ///Determines the list of all included values for this depends-on entry
            ///</summary>
            ///<returns>Set of all included values, empty if none</returns>
            public IEnumerable<string> GetAllIncludedIds()
            {
                return _valueListMap.GetAllIdsIncludedBy(DependsOnValue);
            }

            ///<summary>
            ///Determines if the given value is included for this depends-on entry
            ///or if everything is included (default/no rules)
            ///</summary>
            ///<param name="listValueId">The value to test</param>
            ///<returns>True if the value is included, this also returns true if everything is included</returns>
            public bool IsIncluded(string listValueId)
            {
                return _valueListMap.IsIncludedFor(DependsOnValue, listValueId);
            }

            ///<summary>
            ///Determines if all values are excluded for this depends-on entry
            ///</summary>
            ///<returns>True if all are excluded, false otherwise</returns>
            public bool IsAllExcluded()
            {
                return _valueListMap.IsAllExcludedFor(DependsOnValue);
            }

            ///<summary>
            ///Include the given value for this depends-on entry, if the given value doesn't
            ///already exist.
            ///</summary>
            ///<param name="listValueId">The value to include</param>
            public void Include(string listValueId)
            {
                _valueListMap.IncludeFor(DependsOnValue, listValueId);
            }

            ///<summary>
            ///Exclude the given value for this depends-on entry, if it exists.
            ///</summary>
            ///<param name="listValueId">The value to exclude</param>
            public void Exclude(string listValueId)
            {
                _valueListMap.ExcludeFor(DependsOnValue, listValueId);
            }

            ///<summary>
            ///Explicitly exclude all values for this depends-on entry (exist-not link).
            ///</summary>
            public void ExcludeAll()
            {
                _valueListMap.ExcludedAllFor(DependsOnValue);
            }

            /// <summary>
            /// Equals passes through to CompareTo, which reads other.DependsOnValue, so a null
            /// argument throws instead of returning false. GetHashCode is not overridden to match.
            /// </summary>
            public bool Equals(ListDependentValue other)
            {
                return CompareTo(other) == 0;
            }

            public int CompareTo(ListDependentValue other)
            {
                return DependencyValueListMap.CompareStringValue(DependsOnValue, other.DependsOnValue);
            }
        }
    }
}
