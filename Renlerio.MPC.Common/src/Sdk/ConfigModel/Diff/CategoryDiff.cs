/*
 * Compares one category of a configuration with its counterpart in another and presents the result
 * as an ICategory. Its own values come from the updated side when that side exists, and from the
 * original side otherwise. The constructor runs createDiff at once. createDiff pairs options and
 * static properties by key across both sides, then pairs selections. Each SelectionDiff is
 * attached both to this category's list and to its owning OptionDiff. IsChanged walks the stored
 * child diffs on demand, so scope and comparison options are applied only when asked, not while
 * the diff is built. Either side may be null, which marks the category as added or removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using StringComparer = System.StringComparer;

namespace Renlerio.MPC.Common.Sdk.ConfigModel.Diff
{
    /// <summary>
    /// Represents the differences found between a Category in one Configuration vs. a corresponding Category in another Configuration.
    /// </summary>
    public sealed class CategoryDiff : ICategory, IDifference<ICategory>
    {
        // at least one of these two must not be NULL.
        private readonly ICategory _category1;
        private readonly ICategory _category2;

        /// <summary>
        /// Holds selection diffs in the order createDiff adds them, which need not match either
        /// side's order; see the matching loop there. Indexed access uses positions in this list.
        /// </summary>
        private readonly List<SelectionDiff> _selections;

        /// <summary>
        /// Holds one OptionDiff per distinct option key found on either side, keyed by RuntimeId,
        /// or by Id when RuntimeId is null. Enumerating it yields the union of both sides' options.
        /// </summary>
        private readonly KeyedList<OptionDiff> _options;

        /// <summary>
        /// Holds one StaticPropertyDiff per distinct property id found on either side, keyed by the
        /// diff's Id.
        /// </summary>
        private readonly KeyedList<StaticPropertyDiff> _staticProps;

        /// <summary>
        /// Set once by createDiff during construction. calcHasDifferences dereferences it without a
        /// null check, which relies on that.
        /// </summary>
        private BomInfoDiff _bomInfoDiff;

        /// <summary>
        /// Left null when neither side has runtime option data; calcHasDifferences treats null as
        /// no change.
        /// </summary>
        private RuntimeOptionDataDiff _runtimeOptionDataDiff;

        internal CategoryDiff(ICategory category1, ICategory category2)
        {
            // Rejecting a double null here is what lets every accessor rely on cat being non-null.
            if (category1 == null && category2 == null)
                throw new ArgumentException("Both categories cannot be NULL within a CategoryDiff object.");
            _category1 = category1;
            _category2 = category2;
            _options = new KeyedList<OptionDiff>();
            _selections = new List<SelectionDiff>();
            _staticProps = new KeyedList<StaticPropertyDiff>();

            // Must run after the three collections are created, because it fills them. The diff is
            // fully populated once the constructor returns.
            createDiff();
        }

        /// <summary>
        /// Prefer _category2 if not NULL, otherwise use _category1.
        /// </summary>
        private ICategory cat
        {
            // The updated side wins, so the plain ICategory properties of a changed category
            // describe its new state. For a removed category they fall back to the original.
            get { return _category2 ?? _category1; }
        }

        private OptionDiff getOption(string optionId)
        {
            // Returns null rather than throwing for an unknown key; the ICategory lookups below
            // turn that null into a false or null result.
            return _options.TryGetValue(optionId, out var opt) ? opt : null;
        }

        private StaticPropertyDiff getProperty(string propertyId)
        {
            if (_staticProps == null)
                return null;
            return _staticProps.TryGetValue(propertyId, out var prop) ? prop : null;
        }

        private SelectionDiff getSelection(int index)
        {
            // Out-of-range indexes, including negatives, give null instead of an exception. For
            // example, with three selections, index 3 or -1 returns null.
            return (index >= 0 && index < _selections.Count) ? _selections[index] : null;
        }

        #region ICategory implementation

        public IDifference<ICategory> Diff
        {
            get { return this; }
        }

        public IConfiguration Config
        {
            get { return cat.Config; }
        }

        public string Id
        {
            get { return cat.Id; }
        }

        public string Description
        {
            get { return cat.Description; }
        }

        public int OverallSeq
        {
            get { return cat.OverallSeq; }
        }

        public bool IsConfigurable
        {
            get { return cat.IsConfigurable; }
        }

        public bool IsRuntimeCategory
        {
            get { return cat.IsRuntimeCategory; }
        }

        public IBomInfo BomInfo
        {
            get { return cat.BomInfo; }
        }

        public bool Hide
        {
            get { return cat.Hide; }
        }

        /// <summary>
        /// Unlike the other properties, Required is stored on this object and starts false.
        /// calcHasDifferences compares the two underlying categories' Required values, not this
        /// one.
        /// </summary>
        public bool Required { get; set; }

        public IRuntimeOptionData RuntimeOptionData
        {
            get { return cat.RuntimeOptionData; }
        }

        #region IStaticPropertyContainer<IOption> implementation

        IEnumerable<IOption> ICategory.Options
        {
            // Yields OptionDiff objects exposed as IOption, covering the options of both sides.
            get { return _options; }
        }

        IEnumerable<IStaticProperty> ICategory.Properties
        {
            get { return _staticProps; }
        }

        public int OptionCount
        {
            // Counts the union of option keys, so it can exceed both sides' counts. For example,
            // an original with options A and B and an updated category with B and C give 3.
            get { return _options.Count; }
        }

        public int SelectionCount
        {
            // Unlike OptionCount, this is read from the preferred category. It does not count the
            // SelectionDiff entries, which also include removed selections.
            get { return cat.SelectionCount; }
        }

        bool ICategory.TryGetOption(string optionId, out IOption result)
        {
            result = getOption(optionId);
            return result != null;
        }

        IOption ICategory.GetOption(string optionId)
        {
            return getOption(optionId);
        }

        IOption ICategory.this[string optionId]
        {
            get { return getOption(optionId); }
        }

        #endregion IStaticPropertyContainer<IOption> implementation

        #region ISelectionContainer implementation

        IEnumerable<ISelection> ICategory.Selections
        {
            get { return _selections; }
        }

        bool ICategory.TryGetSelection(int index, out ISelection result)
        {
            result = getSelection(index);
            return result != null;
        }

        ISelection ICategory.GetSelection(int index)
        {
            return getSelection(index);
        }

        ISelection ICategory.this[int index]
        {
            get { return getSelection(index); }
        }

        #endregion ISelectionContainer implementation

        #region IStaticPropertyContainer<IOption> implementation

        public int PropertyCount
        {
            get { return _staticProps?.Count ?? 0; }
        }

        public bool TryGetProperty(string propertyId, out IStaticProperty result)
        {
            result = getProperty(propertyId);
            return result != null;
        }

        public IStaticProperty GetProperty(string propertyId)
        {
            return getProperty(propertyId);
        }

        #endregion IStaticPropertyContainer<IOption> implementation

        #endregion ICategory implementation

        #region Additional members

        public IEnumerable<StaticPropertyDiff> Properties
        {
            get { return _staticProps; }
        }

        public IEnumerable<OptionDiff> Options
        {
            get { return _options; }
        }

        /// <summary>
        /// Passes the keyed list's result and out value straight through.
        /// </summary>
        public bool TryGetOption(string optionId, out OptionDiff result)
        {
            return _options.TryGetValue(optionId, out result);
        }

        /// <summary>
        /// Returns NULL if <paramref name="optionId" /> is missing.
        /// </summary>
        /// <param name="optionId">The option identifier.</param>
        /// <returns>OptionDiff.</returns>
        public OptionDiff GetOption(string optionId)
        {
            return getOption(optionId);
        }

        /// <summary>
        /// Implements the property accessor <see cref="GetOption(string)" />.
        /// </summary>
        /// <param name="optionId">The option identifier.</param>
        /// <returns>OptionDiff.</returns>
        public OptionDiff this[string optionId]
        {
            get => getOption(optionId);
        }

        public IEnumerable<SelectionDiff> Selections
        {
            get { return _selections; }
        }

        public bool TryGetSelection(int index, out SelectionDiff result)
        {
            result = getSelection(index);
            return result != null;
        }

        /// <summary>
        /// Returns NULL if <paramref name="index" /> is out of bounds.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>SelectionDiff.</returns>
        public SelectionDiff GetSelection(int index)
        {
            return getSelection(index);
        }

        /// <summary>
        /// Implements the property accessor <see cref="GetSelection(int)" />.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>SelectionDiff.</returns>
        public SelectionDiff this[int index]
        {
            get => getSelection(index);
        }

        #endregion Additional members

        #region IDiff<ICategory> implementation

        ICategory IDifference<ICategory>.OriginalObj
        {
            get { return _category1; }
        }

        ICategory IDifference<ICategory>.UpdatedObj
        {
            get { return _category2; }
        }

        /// <summary>
        /// The default options (None) compare everything, including sequence, counts, legacy flags
        /// and runtime option data.
        /// </summary>
        public bool IsChanged(IncludeScope scope = IncludeScope.Full, ComparisonOptions options = ComparisonOptions.None) =>
            calcHasDifferences(scope, options);

        bool IDifference<ICategory>.IsNew
        {
            // IsNew and IsDeleted describe the diff itself: a missing original means the category
            // was added, and a missing updated side means it was removed.
            get { return _category1 == null; }
        }

        bool IDifference<ICategory>.IsDeleted
        {
            get { return _category2 == null; }
        }

        #endregion IDiff<ICategory> implementation

        private bool calcHasDifferences(IncludeScope scope, ComparisonOptions opt)
        {
            // Scope None reports no change before anything else is inspected.
            if (scope == IncludeScope.None)
                return false;

            // Exactly one side being null means the category was added or removed, which counts as
            // a change under any options.
            if ((_category1 == null) ^ (_category2 == null))
                return true;

            Debug.Assert(_category1 != null, "_category1 != null");
            Debug.Assert(_category2 != null, "_category2 != null");

            // The category is changed unless every enabled check passes: Id, Description, BomInfo
            // and Hide always, plus the checks whose ComparisonOptions flag is not set. The
            // option, property and selection diffs are consulted only when their IncludeScope flag
            // is present, and they receive the same scope and options. Example: if only OverallSeq
            // differs, the result is true by default and false with IgnoreSequence.
            bool isChanged = !(
                _category1.Id == _category2.Id &&
                _category1.Description == _category2.Description &&
                (opt.HasFlag(ComparisonOptions.IgnoreSequence) || _category1.OverallSeq == _category2.OverallSeq) &&
                !_bomInfoDiff.Diff.IsChanged(scope, opt) &&
                (opt.HasFlag(ComparisonOptions.IgnoreRuntimeOptionData) || _runtimeOptionDataDiff == null || !_runtimeOptionDataDiff.Diff.IsChanged(scope, opt)) &&
                _category1.Hide == _category2.Hide &&
                (opt.HasFlag(ComparisonOptions.IgnoreLegacy) || _category1.Required == _category2.Required) &&
                (opt.HasFlag(ComparisonOptions.IgnoreCounts) || (
                    _category1.OptionCount == _category2.OptionCount &&
                    _category1.PropertyCount == _category2.PropertyCount &&
                    _category1.SelectionCount == _category2.SelectionCount)) &&
                (!scope.HasFlag(IncludeScope.Option) || !_options.Any<IDifference<IOption>>(x => x.IsChanged(scope, opt))) &&
                (!scope.HasFlag(IncludeScope.Property) || !_staticProps.Any<IDifference<IStaticProperty>>(x => x.IsChanged(scope, opt))) &&
                (!scope.HasFlag(IncludeScope.CatSelection) || !_selections.Any<IDifference<ISelection>>(x => x.IsChanged(scope, opt))));
            return isChanged;
        }

        private void createDiff()
        {
            // A BomInfoDiff is created whether or not either side has bom info; the missing side
            // is passed as null.
            _bomInfoDiff = new BomInfoDiff(_category1?.BomInfo, _category2?.BomInfo);
            _runtimeOptionDataDiff = (_category1?.RuntimeOptionData != null || _category2?.RuntimeOptionData != null) ?
                new RuntimeOptionDataDiff(_category1?.RuntimeOptionData, _category2?.RuntimeOptionData)
                : null;

            // Keys come from GetOptionDiffId, so an option is matched by RuntimeId when it has one
            // and by Id otherwise.
            IEnumerable<string>[] option_lists =
            {
                _category1?.Options.Select(option => GetOptionDiffId(option)) ?? Enumerable.Empty<string>(),
                _category2?.Options.Select(option => GetOptionDiffId(option)) ?? Enumerable.Empty<string>()
            };
            // The case-insensitive invariant comparer collapses keys that differ only in case, so
            // such keys produce a single OptionDiff.
            var allOptions = option_lists.ConcatAll().Distinct(StringComparer.InvariantCultureIgnoreCase);
            foreach (string optionId in allOptions)
            {
                IOption option1 = null;
                IOption option2 = null;
                // When a category is null the call is skipped and that side's variable stays null,
                // so the OptionDiff sees the option as added or removed.
                _category1?.TryGetOption(optionId, out option1);
                _category2?.TryGetOption(optionId, out option2);

                var oDiff = new OptionDiff(this, option1, option2);
                // The list key is recomputed from the OptionDiff itself rather than taken from
                // optionId.
                _options.Add(GetOptionDiffId(oDiff), oDiff);
            }

            IEnumerable<string>[] prop_lists =
            {
                _category1?.Properties.Select(x => x.Id) ?? Enumerable.Empty<string>(),
                _category2?.Properties.Select(x => x.Id) ?? Enumerable.Empty<string>()
            };
            // Property ids from both sides are merged the same way, also ignoring case.
            var allProperties = prop_lists.ConcatAll().Distinct(StringComparer.InvariantCultureIgnoreCase);
            foreach (string propertyId in allProperties)
            {
                IStaticProperty property1 = null;
                IStaticProperty property2 = null;
                // A null category skips its lookup and leaves that side null.
                _category1?.TryGetProperty(propertyId, out property1);
                _category2?.TryGetProperty(propertyId, out property2);

                var sDiff = new StaticPropertyDiff(property1, property2);
                _staticProps.Add(sDiff.Id, sDiff);
            }

            #region Selections

            // Options must already be populated at this point, because addSelectionDiff looks up
            // the owning OptionDiff for every selection.
            if (_category1 != null && _category2 != null)
            {
                // When both the original and the updated categories are present in the diff,
                // the problem is that the sequence of option selections can change.
                // Moreover, the same option can appear twice in each category.

                // First, make a list of all the Rids or Ids together with their index.

                var sorted_rids1 = new List<(string,int)>();
                // Each entry pairs a selection's Rid (or Id) with its position in the original
                // category, so a later match can fetch the original selection by index.
                int index = 0;
                foreach (var sel1 in _category1.Selections) 
                {
                    sorted_rids1.Add((GetSelectionDiffRid(sel1), index++));
                }

                // Next, make a unique list of index values which we'll track... we'll set them to -1 when we've finished with them.

                var rid_matched = new int[sorted_rids1.Count];
                // rid_matched[i] starts as i and is set to -1 once entry i is consumed. This lets
                // the same Rid occur several times and still be paired one-to-one.
                for ( var i = 0; i < rid_matched.Length; i++ ) 
                {
                    rid_matched[i] = i;
                }

                // Search the not yet matched entries for the matching Rid in the first category.

                int matched_count = 0;
                // Each updated selection takes the first unconsumed original selection with an
                // equal Rid. Example: originals A,B,A and updated A,A,C. The first A pairs with
                // original 0. The second A skips consumed entry 0 and entry B, then pairs with
                // original 2. C finds nothing and is added as new. B is left over and is reported
                // as removed below.
                foreach (var sel2 in _category2.Selections) 
                {
                    var rid2 = GetSelectionDiffRid(sel2);
                    bool found_this_one = false;
                    for (int i = 0; i < rid_matched.Length; i++) 
                    {
                        var j = rid_matched[i];
                        if (-1 == j) {
                            continue;
                        }
                        // Rids are compared with the AreEqual helper.
                        if (sorted_rids1[j].Item1.AreEqual(rid2)) 
                        {
                            // Item2 is the selection's index in the original category.
                            ISelection org = _category1.GetSelection(sorted_rids1[j].Item2);
                            addSelectionDiff(org, sel2);
                            // Consuming the entry makes a repeated Rid in the updated side move on
                            // to the next matching original.
                            rid_matched[i] = -1;
                            matched_count++;
                            found_this_one = true;
                            // Each updated selection takes at most one original.
                            break;
                        }
                    }
                    // it's possible to reach here if there are more options in the second category than there are in the first...
                    // or if there is simply no match.
                    if (!found_this_one) {
                        // Reached when the updated side has more selections with this Rid than the
                        // original, or none at all.
                        addSelectionDiff(null, sel2);
                    }
                }

                // Originals left unmatched are appended after all updated selections, in original
                // order, as removals. In the example above, B becomes the fourth entry.
                if (matched_count < rid_matched.Length) 
                {
                    // some of the ones in category1 were not found in the second list... we must mark them as deleted.
                    for (int i = 0; i < rid_matched.Length; i++)
                    {
                        var j = rid_matched[i];
                        if (-1 == j){
                            continue;
                        }
                        var sel = _category1.GetSelection(sorted_rids1[j].Item2);
                        addSelectionDiff(sel, null);
                    }
                }
            }
            else if (_category2 != null)
            {
                // The whole category is new, so every selection is added with no original.
                foreach (var psel in _category2.Selections)
                {
                    addSelectionDiff(null, psel);
                }
            }
            else if (_category1 != null)
            {
                // The whole category was removed, so every selection is recorded with no updated
                // side.
                foreach (var psel in _category1.Selections)
                {
                    addSelectionDiff(psel, null);
                }
            }

            #endregion Selections
        }

        /// <summary>
        /// Options are keyed by RuntimeId, falling back to Id when it is null. The same key is used
        /// both to collect keys and to store the OptionDiff.
        /// </summary>
        internal static string GetOptionDiffId(IOption option)
        {
            return option.RuntimeId ?? option.Id;
        }

        /// <summary>
        /// Selections are paired by Rid, falling back to Id when Rid is null.
        /// </summary>
        internal static string GetSelectionDiffRid(ISelection sel)
        {
            return sel.Rid ?? sel.Id;
        }

        /// <summary>
        /// Adds a selection diff to the current list as well as to the option diff indicated by the updated (or original) selection object.
        /// </summary>
        /// <param name="org">The original selection object. May be NULL.</param>
        /// <param name="upd">The updated selection object. May be NULL.</param>
        private void addSelectionDiff(ISelection org, ISelection upd)
        {
            // The owning OptionDiff is looked up by the Id of the updated selection, or of the
            // original one when the updated selection is null.
            var pObj = _options[(upd ?? org).Id];
            var sDiff = new SelectionDiff(pObj, org, upd);
            _selections.Add(sDiff);
            // Registering with the OptionDiff as well keeps the per-option view of selections in
            // step with the category-wide list.
            pObj.AddSelection(sDiff);
        }
    }
}
