/*
 * Compares two whole configurations and presents the result as an IConfiguration. Its scalar
 * properties come from the updated configuration when present, and from the original otherwise.
 * Construction eagerly builds the full diff tree: one CategoryDiff per category id found on either
 * side, and each of these pairs its own options, properties and selections. It also builds one
 * LabelDiff per label id and one ConfigurationHostHeaderDiff per host header name. Lookups read
 * these keyed lists. IsChanged compares the configurations' own fields, then asks the category and
 * label diffs, using the given scope and options. Either configuration may be null, meaning it was
 * added or removed.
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
    /// Represents the differences between two configurations.
    /// </summary>
    public sealed class ConfigurationDiff : IConfiguration, IDifference<IConfiguration>
    {
        /// <summary>
        /// The original configuration, or null when the configuration is new.
        /// </summary>
        private readonly IConfiguration _config1;

        /// <summary>
        /// The updated configuration, or null when the configuration was removed.
        /// </summary>
        private readonly IConfiguration _config2;

        /// <summary>
        /// Holds label diffs keyed by label Id, covering labels from both sides.
        /// </summary>
        private readonly KeyedList<LabelDiff> _labels;

        /// <summary>
        /// Holds category diffs keyed by each diff's Id, covering categories from both sides.
        /// </summary>
        private readonly KeyedList<CategoryDiff> _categories;

        /// <summary>
        /// Holds host header diffs keyed by header Name, covering headers from both sides.
        /// </summary>
        private readonly KeyedList<ConfigurationHostHeaderDiff> _hostHeaders;

        public ConfigurationDiff(IConfiguration config1, IConfiguration config2)
        {
            if (config1 == null && config2 == null)
            {
                throw new ArgumentException("The configurations being compared cannot both be NULL.");
            }
            _config1 = config1;
            _config2 = config2;
            // Spec is copied from the preferred configuration once. It is settable afterwards and
            // no longer follows either side. This line must come after both fields are assigned,
            // because cfg reads them.
            Spec = cfg.Spec;

            _labels = new KeyedList<LabelDiff>();
            _categories = new KeyedList<CategoryDiff>();
            _hostHeaders = new KeyedList<ConfigurationHostHeaderDiff>();

            // Fills the three keyed lists, so it must follow their creation.
            createDiff();
        }

        /// <summary>
        /// Prefer _config2 if not NULL, otherwise use _config1.
        /// </summary>
        private IConfiguration cfg
        {
            // The constructor's null check guarantees at least one side, so cfg never returns
            // null.
            get { return _config2 ?? _config1; }
        }

        private CategoryDiff getCategory(string categoryId)
        {
            return _categories.TryGetValue(categoryId, out var cat) ? cat : null;
        }

        private LabelDiff getLabel(string labelId)
        {
            return _labels.TryGetValue(labelId, out var label) ? label : null;
        }

        private ConfigurationHostHeaderDiff getHostHeader(string name)
        {
            return _hostHeaders.TryGetValue(name, out var header) ? header : null;
        }

        #region implementation of IConfiguration

        public IDifference<IConfiguration> Diff
        {
            get { return this; }
        }

        public ConfigurationSpec Spec { get; set; }

        public IConfigurationSet Owner
        {
            // A diff belongs to no configuration set, so Owner is always null.
            get { return null; }
        }

        public int Id
        {
            get { return cfg.Id; }
        }

        public string SeriesId
        {
            get { return cfg.SeriesId; }
        }

        public string SeriesDescription
        {
            get { return cfg.SeriesDescription; }
        }

        public string ModelId
        {
            get { return cfg.ModelId; }
        }

        public string ModelDescription
        {
            get { return cfg.ModelDescription; }
        }

        public string ModelVariantId
        {
            get { return cfg.ModelVariantId; }
        }

        public int PriceListId
        {
            get { return cfg.PriceListId; }
        }

        public bool HasErrors
        {
            get { return cfg.HasErrors; }
        }

        public bool IsDraft
        {
            get { return cfg.IsDraft; }
        }

        public ConfigLockState LockState
        {
            get { return cfg.LockState; }
        }

        public string ForwardState
        {
            get { return cfg.ForwardState; }
        }

        public int Revision
        {
            get { return cfg.Revision; }
        }

        public DateTime CreatedOn
        {
            get { return cfg.CreatedOn; }
        }

        public DateTime ModifiedOn
        {
            get { return cfg.ModifiedOn; }
        }

        public DateTime CalcConfigurationDate
        {
            get { return cfg.CalcConfigurationDate; }
        }

        public DateTime? UserConfigurationDate
        {
            get { return cfg.UserConfigurationDate; }
        }

        public decimal TotalPrice
        {
            get { return cfg.TotalPrice; }
        }

        public ISelection ParentSelection
        {
            get { return cfg.ParentSelection; }
        }

        public bool IsRoot
        {
            get { return cfg.IsRoot; }
        }

        public bool IsChild
        {
            get { return cfg.IsChild; }
        }

        public bool IsNew
        {
            // Returns the preferred configuration's own IsNew flag. The explicit IDifference IsNew
            // below instead reports whether the original side is missing.
            get { return cfg.IsNew; }
        }

        #region Labels

        /// <summary>
        /// Gets the count of labels.
        /// </summary>
        public int LabelCount
        {
            get { return _labels.Count; }
        }

        #endregion Labels

        #region Host Headers

        /// <summary>
        /// Gets the count of host headers
        /// </summary>
        public int HostHeaderCount
        {
            get { return _hostHeaders.Count; }
        }

        /// <summary>
        /// Tries to get the host header with the given name.
        /// </summary>
        /// <param name="name">    The name.</param>
        /// <param name="result">  [out] The result.</param>
        /// <returns>true, if successful, otherwise false.</returns>
        public bool TryGetHostHeader(string name, out IConfigurationHostHeader result)
        {
            result = getHostHeader(name);
            return result != null;
        }

        /// <summary>
        /// Gets an interated list of all host headers.
        /// </summary>
        public IEnumerable<IConfigurationHostHeader> HostHeaders
        {
            // Yields ConfigurationHostHeaderDiff objects, which also serve as host headers.
            get { return _hostHeaders; }
        }

        /// <summary>
        /// Returns true if this configuration has the given host header name.
        /// </summary>
        /// <param name="name">    The name.</param>
        /// <returns>true if it has host header, false if not.</returns>
        public bool HasHostHeader(string name) => _hostHeaders.ContainsKey(name);

        #endregion Host Headers

        #region Categories

        public bool HasLabel(string labelId) => _labels.ContainsKey(labelId);

        bool IConfiguration.TryGetLabel(string labelId, out ILabel result)
        {
            result = getLabel(labelId);
            return result != null;
        }

        /// <summary>
        /// Falls back to the label id itself when no label diff has that id or its Description is
        /// null. The description comes from the updated label when present.
        /// </summary>
        public string ResolveLabel(string labelId) => getLabel(labelId)?.Description ?? labelId;

        public IEnumerable<ILabel> Labels
        {
            get { return _labels; }
        }

        /// <summary>
        /// Gets all the categories present in this configuration.
        /// </summary>
        IEnumerable<ICategory> IConfiguration.Categories
        {
            // Yields CategoryDiff objects exposed as ICategory.
            get { return _categories; }
        }

        /// <summary>
        /// Gets the count of categories.
        /// </summary>
        public int CategoryCount
        {
            get { return _categories.Count; }
        }

        public bool HasCategory(string categoryId) => _categories.ContainsKey(categoryId);

        bool IConfiguration.TryGetCategory(string categoryId, out ICategory result)
        {
            result = getCategory(categoryId);
            return result != null;
        }

        /// <summary>
        /// Gets a category by its ID. Returns NULL if the category does not exist.
        /// </summary>
        ICategory IConfiguration.GetCategory(string categoryId)
        {
            return getCategory(categoryId);
        }

        ICategory IConfiguration.this[string categoryId]
        {
            get { return getCategory(categoryId); }
        }

        #endregion Categories

        #endregion implementation of IConfiguration

        #region Additional members

        public bool TryGetLabel(string labelId, out LabelDiff result)
        {
            // Passes the keyed list's result and out value straight through.
            return _labels.TryGetValue(labelId, out result);
        }

        public IEnumerable<CategoryDiff> Categories
        {
            get { return _categories; }
        }

        public bool TryGetCategory(string categoryId, out CategoryDiff result)
        {
            return _categories.TryGetValue(categoryId, out result);
        }

        /// <summary>
        /// Gets a category with the given <paramref name="categoryId" />.
        /// </summary>
        /// <param name="categoryId">The category ID.</param>
        /// <returns>CategoryDiff, or NULL if no Category exists with <paramref name="categoryId" />.</returns>
        public CategoryDiff GetCategory(string categoryId)
        {
            return getCategory(categoryId);
        }

        public CategoryDiff this[string categoryId] => getCategory(categoryId);

        /// <summary>
        /// Enumerates all changed selections.
        /// </summary>
        /// <param name="fnCatPredicate">Optional predicate used to filter out catetgories, otherwise no categories are filtered out.</param>
        /// <returns>IEnumerable&lt;SelectionDiff&gt;.</returns>
        public IEnumerable<SelectionDiff> EnumChangedSelections(Func<ICategory, bool> fnCatPredicate = null, ComparisonOptions opt = ComparisonOptions.None)
        {
            // A null predicate includes every category.
            if (fnCatPredicate == null)
                fnCatPredicate = c => true;
            // This is an iterator, so nothing is compared until the result is enumerated, and each
            // enumeration repeats the IsChanged checks.
            foreach (var cat in Categories.Where(c => fnCatPredicate(c)))
            {
                // Only object-level and property-level differences of each selection count here,
                // using the caller's options; the categories themselves are not checked.
                foreach (var sel in cat.Selections.Where(s => s.Diff.IsChanged(IncludeScope.Object | IncludeScope.Property, opt)))
                {
                    yield return sel;
                }
            }
        }

        #endregion Additional members

        #region IDiff<IConfiguration> implementation

        IConfiguration IDifference<IConfiguration>.OriginalObj
        {
            get { return _config1; }
        }

        IConfiguration IDifference<IConfiguration>.UpdatedObj
        {
            get { return _config2; }
        }

        /// <summary>
        /// Defaults to IgnoreDates, unlike CategoryDiff, so by default differing created, modified
        /// and configuration dates do not make a configuration count as changed.
        /// </summary>
        public bool IsChanged(IncludeScope scope = IncludeScope.Full, ComparisonOptions options = ComparisonOptions.IgnoreDates) => calcHasDifferences(scope, options);

        bool IDifference<IConfiguration>.IsNew
        {
            // A missing original means the configuration was added; a missing updated side means
            // it was removed.
            get { return _config1 == null; }
        }

        bool IDifference<IConfiguration>.IsDeleted
        {
            get { return _config2 == null; }
        }

        #endregion IDiff<IConfiguration> implementation

        private bool calcHasDifferences(IncludeScope scope, ComparisonOptions opt)
        {
            // Scope None reports no change before any field is read.
            if (scope == IncludeScope.None)
                return false;

            // Exactly one side being null always counts as a change.
            if ((_config1 == null) ^ (_config2 == null))
                return true;

            Debug.Assert(_config1 != null, "_config1 != null");
            Debug.Assert(_config2 != null, "_config2 != null");

            // The configuration is changed when any enabled check in the negated group fails.
            // Separately, it is also changed when a label diff reports a change and IgnoreLabels
            // is not set. IgnoreCounts skips both count checks, and IgnoreLabels also skips the
            // label count. Category diffs are consulted only when scope includes Category.
            // Example: if only Revision differs, the result is true under the defaults and false
            // with IgnoreRevision added.
            var isChanged = !(
                (opt.HasFlag(ComparisonOptions.IgnoreId) || _config1.Id == _config2.Id) &&
                _config1.SeriesId == _config2.SeriesId &&
                _config1.SeriesDescription == _config2.SeriesDescription &&
                _config1.ModelId == _config2.ModelId &&
                _config1.ModelDescription == _config2.ModelDescription &&
                _config1.ModelVariantId == _config2.ModelVariantId &&
                _config1.PriceListId == _config2.PriceListId &&
                _config1.HasErrors == _config2.HasErrors &&
                _config1.IsDraft == _config2.IsDraft &&
                _config1.LockState == _config2.LockState &&
                _config1.ForwardState == _config2.ForwardState &&
                _config1.TotalPrice == _config2.TotalPrice &&
                (opt.HasFlag(ComparisonOptions.IgnoreRevision) || _config1.Revision == _config2.Revision) &&
                (opt.HasFlag(ComparisonOptions.IgnoreDates) || (
                    _config1.CreatedOn == _config2.CreatedOn &&
                    _config1.ModifiedOn == _config2.ModifiedOn &&
                    _config1.CalcConfigurationDate == _config2.CalcConfigurationDate &&
                    _config1.UserConfigurationDate == _config2.UserConfigurationDate
                )) &&
                (opt.HasFlag(ComparisonOptions.IgnoreCounts) || _config1.CategoryCount == _config2.CategoryCount) &&
                (opt.HasFlag(ComparisonOptions.IgnoreCounts) || opt.HasFlag(ComparisonOptions.IgnoreLabels) || _config1.LabelCount == _config2.LabelCount) &&
                (!scope.HasFlag(IncludeScope.Category) || !_categories.Any<IDifference<ICategory>>(x => x.IsChanged(scope, opt)))) ||
                (!opt.HasFlag(ComparisonOptions.IgnoreLabels) && _labels.Any<IDifference<ILabel>>(x => x.IsChanged(scope, opt)));
            return isChanged;
        }

        private void createDiff()
        {
            #region Categories

            // Category ids from both configurations are merged.
            IEnumerable<string>[] cat_lists =
            {
                _config1?.Categories.Select(cat => cat.Id) ?? Enumerable.Empty<string>(),
                _config2?.Categories.Select(cat => cat.Id) ?? Enumerable.Empty<string>()
            };
            // Ids that differ only in case collapse into one entry.
            var allCatIds = cat_lists.ConcatAll().Distinct(StringComparer.InvariantCultureIgnoreCase);
            foreach (string catId in allCatIds)
            {
                ICategory cat1 = null;
                ICategory cat2 = null;
                // A null configuration skips its lookup and leaves that side null, which yields an
                // added or removed category.
                _config1?.TryGetCategory(catId, out cat1);
                _config2?.TryGetCategory(catId, out cat2);

                // Each CategoryDiff builds all its child diffs in its constructor, so this loop
                // does most of the work of building the tree.
                var diff = new CategoryDiff(cat1, cat2);
                // Keyed by the diff's Id, which comes from the updated category when present.
                _categories.Add(diff.Id, diff);
            }

            #endregion Categories

            #region Labels

            IEnumerable<string>[] lab_lists =
            {
                _config1?.Labels.Select(lab => lab.Id) ?? Enumerable.Empty<string>(),
                _config2?.Labels.Select(lab => lab.Id) ?? Enumerable.Empty<string>()
            };
            // Label ids that differ only in case collapse into one entry.
            var allLabIds = lab_lists.ConcatAll().Distinct(StringComparer.InvariantCultureIgnoreCase);
            foreach (string labId in allLabIds)
            {
                ILabel lab1 = null;
                ILabel lab2 = null;
                _config1?.TryGetLabel(labId, out lab1);
                _config2?.TryGetLabel(labId, out lab2);

                var diff = new LabelDiff(lab1, lab2);
                // Keyed by the label diff's Id, which comes from the updated label when present.
                _labels.Add(diff.Id, diff);
            }

            #endregion Labels

            #region Host Headers

            IEnumerable<string>[] hostNameLists =
            {
                _config1?.HostHeaders.Select(x => x.Name) ?? Enumerable.Empty<string>(),
                _config2?.HostHeaders.Select(x => x.Name) ?? Enumerable.Empty<string>(),
            };
            // Header names from both sides are merged, ignoring case.
            var allHostNames = hostNameLists.ConcatAll().Distinct(StringComparer.InvariantCultureIgnoreCase);
            foreach (string hostName in allHostNames)
            {
                IConfigurationHostHeader host1 = null;
                IConfigurationHostHeader host2 = null;
                _config1?.TryGetHostHeader(hostName, out host1);
                _config2?.TryGetHostHeader(hostName, out host2);

                var diff = new ConfigurationHostHeaderDiff(host1, host2);
                // Keyed by the diff's Name.
                _hostHeaders.Add(diff.Name, diff);
            }

            #endregion Host Headers
        }
    }
}
