/*
 * Answers an HTTP request with a JSON page of configurator search results for the current user's
 * compatibility engine. ProcessRequest reads criteria, sort, search text and paging from the query
 * string, and parses the search text into SearchValue terms. It then feeds line items, series,
 * models, categories, options or properties through the filter methods, and each filter appends
 * SearchResult rows to one shared SearchResults object passed by ref. Every filter decides a hit
 * through isSearchMatch, which combines the parsed terms with wildcard, AND/OR and NOT rules. The
 * collected list is sorted by the first sort column, counted and cut to the requested page before
 * it is serialized.
 */
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Documents;
using Renlerio.MPC.Common.StateManagement;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Xml.XPath;

namespace Renlerio.MPC.WebComponents.Configurator.Handlers {
    /// <summary>
    /// Implements IRequiresSessionState so ASP.NET gives the handler access to session state while
    /// ProcessRequest runs.
    /// </summary>
    public class SearchHandler : IHttpHandler, IRequiresSessionState {
        /// <summary>
        /// Page size fallback and bounds, passed together with the ps key to GetQueryStringValueInt
        /// in getPageSize.
        /// </summary>
        private const int DEFAULT_PAGE_SIZE = 25;
        private const int MIN_PAGE_SIZE = 5;
        private const int MAX_PAGE_SIZE = 500;

        /// <summary>
        /// Query-string keys: v carries the raw search text, c a JSON SearchCriteria object, s a
        /// JSON array of ColumnSortInfo, ps the page size and p the zero-based page index, as in
        /// ?v=red&amp;c={...}&amp;s=[...]&amp;ps=25&amp;p=0.
        /// </summary>
        private const string QS_SearchValue = "v";
        private const string QS_Criteria = "c";
        private const string QS_SortInfo = "s";
        private const string QS_PageSize = "ps";
        private const string QS_PageIndex = "p";

        #region IHttpHandler Members

        /// <summary>
        /// False, so ASP.NET does not reuse one handler instance across requests.
        /// </summary>
        bool IHttpHandler.IsReusable {
            get { return false; }
        }

        #endregion

        #region classes

        /// <summary>
        /// Deserialized from the c query-string value. The flags pick which kinds of item are
        /// searched and which gates the filters apply. IncludeHidden is forced to false in
        /// ProcessRequest, whatever the client sends.
        /// </summary>
        private sealed class SearchCriteria {
            #region Properties

            [JsonProperty("includeLineItems")]
            public bool IncludeLineItems { get; set; }

            [JsonProperty("includeSeries")]
            public bool IncludeSeries { get; set; }

            [JsonProperty("includeModels")]
            public bool IncludeModels { get; set; }

            [JsonProperty("includeCategories")]
            public bool IncludeCategories { get; set; }

            [JsonProperty("includeOptions")]
            public bool IncludeOptions { get; set; }

            [JsonProperty("includeProperties")]
            public bool IncludeProperties { get; set; }

            [JsonProperty("includeExcluded")]
            public bool IncludeExcluded { get; set; }

            [JsonProperty("includeHidden")]
            public bool IncludeHidden { get; set; }

            [JsonProperty("selectionsOnly")]
            public bool SelectionsOnly { get; set; }

            #endregion
        }

        /// <summary>
        /// One entry of the s query-string array. Only the first entry is used, and sorting reads
        /// only Column.FieldName and Direction.
        /// </summary>
        private sealed class ColumnSortInfo {
            #region Properties

            [JsonProperty("columnIndex")]
            public int ColumnIndex { get; set; }

            [JsonProperty("column")]
            public ColumnDefinition Column { get; set; }

            [JsonProperty("direction")]
            public SortDirection Direction { get; set; }

            #endregion
        }

        /// <summary>
        /// getSortValue compares FieldName against Type, ID, Description, Category and Series.
        /// </summary>
        private sealed class ColumnDefinition {
            #region Properties

            [JsonProperty("fieldName")]
            public string FieldName { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }

            #endregion
        }

        private sealed class SearchResults {    // wrapper class for the returned json object
            #region Constructors

            /// <summary>
            /// Starts with an empty list so filters can append without a null check. The catch
            /// block in ProcessRequest returns this empty state with PageSize, PageCount and
            /// TotalResultCount left at 0.
            /// </summary>
            public SearchResults() {
                this.Results = new List<SearchResult>();
            }

            #endregion

            #region Properties

            /// <summary>
            /// Set while categories are enumerated whenever any category is a runtime category,
            /// even if that category produces no result.
            /// </summary>
            [JsonProperty("hasRuntimeCategory")]
            public bool HasRuntimeCategory { get; set; }

            [JsonProperty("results")]
            public IList<SearchResult> Results { get; set; }

            /// <summary>
            /// Filled after filtering. PageSize is the value read from the query string, while
            /// PageCount and TotalResultCount are computed over the full sorted list before it is
            /// cut to one page.
            /// </summary>
            [JsonProperty("pageSize")]
            public int PageSize { get; set; }

            [JsonProperty("pageCount")]
            public int PageCount { get; set; }

            [JsonProperty("totalResultCount")]
            public int TotalResultCount { get; set; }

            #endregion
        } // SearchResults

        private sealed class SearchResult { // wrapper class for the returned json object
            #region Constructors

            /// <summary>
            /// Line-item hit, whatever field matched. It is shown as selected, described by the
            /// seriesdesc child element (null when that element is absent) and targets the line
            /// item itself; CatDescription and SeriesId stay null.
            /// </summary>
            public SearchResult(XPathNavigator lineItemNav) {
                this.Type = SearchResultType.LineItem;
                this.Description = lineItemNav.SelectSingleNode("seriesdesc")?.Value;
                this.IsSelected = true;
                this.IsEnabled = true;
                this.IsError = false;
                this.IsHidden = false;
                this.Target = ClientIdentifier.New(lineItemNav);
            }

            /// <summary>
            /// Series and model results carry their series id, which the Series sort column uses.
            /// </summary>
            public SearchResult(SeriesInfo series) {
                this.Type = SearchResultType.Series;
                this.SeriesId = series.SeriesIdentifier.SeriesId;
                this.Description = series.Name;
                this.IsSelected = false;
                this.IsEnabled = true;
                this.IsError = false;
                this.IsHidden = false;
                this.Target = ClientIdentifier.New(series);
            }

            /// <summary>
            /// The caller passes type, which is Model when the engine already has a series chosen
            /// and ModelLink otherwise.
            /// </summary>
            public SearchResult(ModelInfo model, SearchResultType type) {
                this.Type = type;
                this.SeriesId = model.ModelIdentifier.SeriesId;
                this.Description = model.Name;
                this.IsSelected = false;
                this.IsEnabled = true;
                this.IsError = false;
                this.IsHidden = false;
                this.Target = ClientIdentifier.New(model);
            }

            /// <summary>
            /// initPrimaryCat must run first because it fills CatDescription, which the category
            /// result also uses as its Description. The state flags come from the primary category,
            /// and the error flag also looks at every category merged into it.
            /// </summary>
            public SearchResult(IUserCategory cat) {
                IUserCategory primaryCat = this.initPrimaryCat(cat);
                this.Type = SearchResultType.Category;
                this.Description = this.CatDescription;
                this.IsSelected = (primaryCat.SelCount > 0);
                this.IsEnabled = !primaryCat.Excluded;
                this.IsError = (primaryCat.Error || primaryCat.JoinedMergeCats.Any(x => x.Error));
                this.IsHidden = (primaryCat.DisplayState == ClientDisplayState.Hidden);
                this.Target = ClientIdentifier.New(cat, primaryCat);
            }

            /// <summary>
            /// Option not yet selected: selection, exclusion and error come from the option, while
            /// the hidden state comes from the primary category of the option's category.
            /// </summary>
            public SearchResult(UserOption opt) {
                IUserCategory cat = opt.Category;
                IUserCategory primaryCat = this.initPrimaryCat(cat);
                this.Type = SearchResultType.Option;
                this.Description = opt.Description;
                this.IsSelected = (opt.SelCount > 0);
                this.IsEnabled = !opt.Excluded;
                this.IsError = opt.Error;
                this.IsHidden = (primaryCat.DisplayState == ClientDisplayState.Hidden);
                this.Target = ClientIdentifier.New(opt, primaryCat);
            }

            /// <summary>
            /// One selected instance of an option. It is always marked selected, and enablement and
            /// error come from the underlying option.
            /// </summary>
            public SearchResult(ISelection sel) {
                IUserCategory cat = sel.Category;
                IUserCategory primaryCat = this.initPrimaryCat(cat);
                this.Type = SearchResultType.Option;
                this.Description = sel.Description;
                this.IsSelected = true;
                this.IsEnabled = !sel.Option.Excluded;
                this.IsError = sel.Option.Error;
                this.IsHidden = (primaryCat.DisplayState == ClientDisplayState.Hidden);
                this.Target = ClientIdentifier.New(sel, primaryCat);
            }

            /// <summary>
            /// Property hit tied to one selection, so the target carries the selection as well as
            /// the property and the primary category.
            /// </summary>
            public SearchResult(UserProperty prop, UserCategory cat, Selection sel) {
                IUserCategory primaryCat = this.initPrimaryCat(cat);
                this.Type = SearchResultType.Property;
                this.Description = prop.Label;
                this.IsSelected = true;
                this.IsEnabled = true;
                this.IsError = false;
                this.IsHidden = (primaryCat.DisplayState == ClientDisplayState.Hidden);
                this.Target = ClientIdentifier.New(prop, primaryCat, sel);
            }

            /// <summary>
            /// A category merged into another is attributed to the category it is joined to, and
            /// the description names both. For example, merged category Trim joined to Exterior
            /// gives "Exterior [Trim]". Any other category stands for itself. Either way,
            /// CatDescription is set here as a side effect.
            /// </summary>
            private IUserCategory initPrimaryCat(IUserCategory cat) {
                if (cat.JoinBehavior == JoinBehavior.Merge && cat.JoinedToCat != null) {
                    this.CatDescription = $"{cat.JoinedToCat.Description} [{cat.Description}]";
                    return cat.JoinedToCat;
                } else {
                    this.CatDescription = cat.Description;
                    return cat;
                }
            }

            #endregion

            #region Properties

            [JsonProperty("type")]
            public SearchResultType Type { get; set; }

            [JsonProperty("description")]
            public string Description { get; set; }

            [JsonProperty("catDescription")]
            public string CatDescription { get; set; }

            [JsonProperty("seriesId")]
            public string SeriesId { get; set; }

            [JsonProperty("isSelected")]
            public bool IsSelected { get; set; }

            [JsonProperty("isEnabled")]
            public bool IsEnabled { get; set; }

            [JsonProperty("isError")]
            public bool IsError { get; set; }

            [JsonProperty("isHidden")]
            public bool IsHidden { get; set; }

            [JsonProperty("target")]
            public IClientIdentifier Target { get; set; }

            #endregion
        } // SearchResult

        /// <summary>
        /// Serialized as the result type and used as the Type sort key; as an enum it sorts by
        /// declaration order, so LineItem comes first when ascending.
        /// </summary>
        private enum SearchResultType {
            LineItem,
            Series,
            Model,
            ModelLink,
            Category,
            Option,
            Property
        } // SearchResultType

        #endregion

        #region Public Methods

        void IHttpHandler.ProcessRequest(HttpContext context) {
            var response = context.Response;
            // Output is buffered and marked uncacheable, so every search reaches the handler and
            // the body is held until the handler finishes writing.
            response.Buffer = true;
            response.ContentType = "application/json";
            response.Cache.SetCacheability(HttpCacheability.NoCache);

            SearchResults value;
            try {
                // Every failure from here on is logged in the catch block and answered with an
                // empty SearchResults. That includes a missing engine, a bad query-string value
                // and an exception inside a filter.
                var user = UserState.Get();

                // The engine is reached through the user's graph; a missing graph or engine leads
                // to the throw below.
                var engine = user.CompatEngineGraph?.CompatEngine;

                if (engine == null) {
                    throw new Exception("The Renlerio Compatibility Engine has not been initialized.");
                }

                // Only the culture name is used, to build ModelInfo objects in the model loops;
                // the out value is discarded.
                var culture = UserState.Util.GetLanguageCulture(out _, user);
                NameValueCollection qs = context.Request.QueryString;
                var criteria = getCriteria(qs);
                var sortInfo = getSortInfo(qs);
                var searchValueStr = getSearchValue(qs);
                var pageSize = getPageSize(qs);
                var pageIndex = getPageIndex(qs);

                value = new SearchResults();
                // A missing, empty or whitespace-only v value gives no terms. isSearchMatch
                // returns false when there are no terms, so nothing is added and the response
                // holds an empty page.
                var searchValues = parseSearchValue(searchValueStr);

                // Forced off, so filterCat, filterOpt and filterProp always apply their
                // hidden-category and hidden-property gates.
                criteria.IncludeHidden = false;
                // Line-item mode searches each line item of the engine's XML configuration as a
                // whole, and the other include flags only choose which of its fields are compared.
                // Every later branch tests !IncludeLineItems, so in this mode the response holds
                // line-item results only.
                if (criteria.IncludeLineItems) {
                    string xml = user.CompatEngineGraph.XmlConfiguration;
                    // Each id is turned into a navigator positioned on that line item, which
                    // filterLineItem reads by attribute and child element.
                    int[] lineItemIds = Configuration.ExtractLineItemIds(xml);
                    foreach (int lineItemId in lineItemIds) {
                        XPathNavigator lineItemNav = Configuration.GetLineItemNav(xml, lineItemId);
                        filterLineItem(lineItemNav, criteria, searchValues, ref value);
                    }
                }

                // Series mode walks every cached publish set and keeps the searchable series,
                // ordered by publish set and then by sequence number. When models are also wanted,
                // each series is followed by its allowed, searchable models as ModelLink results,
                // whether or not the series itself matched.
                if (criteria.IncludeSeries && !criteria.IncludeLineItems) {
                    var allSeries = new List<SeriesInfo>();
                    foreach (var publishSet in IdentifiersUtil.GetAllPublishSetsFromCache()) {
                        foreach (var series in IdentifiersUtil.GetAllSeriesFromCache(publishSet.PublishSetGuid)) {
                            var si = MasterCacheUtil.GetSeriesInfo(series.SeriesId);
                            if (si.IsSearchable) {
                                allSeries.Add(si);
                            }
                        }
                    }

                    foreach (SeriesInfo series in allSeries.OrderBy(x => x.SeriesIdentifier.PublishSetId).ThenBy(x => x.SeqNo)) {
                        filterSeries(series, searchValues, ref value);

                        if (criteria.IncludeModels) {
                            var allModels = new List<ModelInfo>();
                            foreach (var model in IdentifiersUtil.GetAllModelsFromCache(series.SeriesIdentifier).Distinct(x => x.ModelId)) {
                                if (user.CompatEngineGraph.Constraints.IsModelAllowed(series.SeriesIdentifier.SeriesId, model.ModelId)) {
                                    var mi = new ModelInfo(culture?.Name, model);
                                    if (mi.IsSearchable) {
                                        allModels.Add(mi);
                                    }
                                }
                            }

                            foreach (ModelInfo model in allModels.OrderBy(x => x.SeqNo)) {
                                filterModel(model, SearchResultType.ModelLink, searchValues, ref value);
                            }
                        }
                    }
                }

                // Model-only mode. When the engine has a series set, only that series' models are
                // searched, and they are returned as Model. Otherwise the models of every cached
                // series are searched as ModelLink results, so a model id can appear once for each
                // series it is listed under.
                if (criteria.IncludeModels && !criteria.IncludeSeries && !criteria.IncludeLineItems) { 
                    var allModels = new List<ModelInfo>();

                    SearchResultType type;
                    if (engine.Series != null && engine.Series != SeriesIdentifier.Unspecified) {
                        type = SearchResultType.Model;
                        foreach (var model in IdentifiersUtil.GetAllModelsFromCache(engine.Series.SeriesId).Distinct(x => x.ModelId)) {
                            if (user.CompatEngineGraph.Constraints.IsModelAllowed(engine.Series.SeriesId, model.ModelId)) {
                                var mi = new ModelInfo(culture?.Name, model);
                                if (mi.IsSearchable) {
                                    allModels.Add(mi);
                                }
                            }
                        }
                    } else {
                        type = SearchResultType.ModelLink;
                        foreach (var ps in IdentifiersUtil.GetAllPublishSetsFromCache()) {
                            foreach (var series in IdentifiersUtil.GetAllSeriesFromCache(ps.PublishSetGuid)) {
                                foreach (var model in IdentifiersUtil.GetAllModelsFromCache(series.SeriesId).Distinct(x => x.ModelId)) {
                                    if (user.CompatEngineGraph.Constraints.IsModelAllowed(series.SeriesId, model.ModelId)) {
                                        var mi = new ModelInfo(culture?.Name, model);
                                        if (mi.IsSearchable) {
                                            allModels.Add(mi);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Sorted only by SeqNo, so in the all-series case models from different series
                    // interleave by sequence number.
                    foreach (ModelInfo model in allModels.OrderBy(x => x.SeqNo)) {
                        filterModel(model, type, searchValues, ref value);
                    }
                }

                // Categories, options and properties come from the live engine state, not from the
                // XML. Each category is visited once and feeds all three filters in turn, so
                // results keep the engine's category order until they are sorted.
                if (criteria.IncludeCategories || criteria.IncludeOptions || criteria.IncludeProperties) {
                    if (!criteria.IncludeLineItems && engine.CategoryOptionInfo != null) {
                        foreach (UserCategory cat in engine.CategoryOptionInfo.EnumCategories()) {
                            if (cat.IsRuntimeCategory) {
                                value.HasRuntimeCategory = true;
                            }

                            if (criteria.IncludeCategories && cat.IsSearchable) {
                                filterCat(cat, criteria, searchValues, ref value);
                            }

                            if (criteria.IncludeOptions) {
                                foreach (UserOption opt in cat.EnumOptions()) {
                                    if (opt.IsSearchable) {
                                        filterOpt(opt, criteria, searchValues, ref value);
                                    }
                                }
                            }

                            if (criteria.IncludeProperties) {
                                foreach (UserProperty prop in cat.EnumProperties()) {
                                    if (prop.IsSearchable) {
                                        filterProp(prop, cat, engine.CategoryOptionInfo.PropSheet, criteria, searchValues, ref value);
                                    }
                                }
                            }
                        }
                    }
                }

                // Only the first sort column is applied. OrderBy is stable, so an unrecognized
                // FieldName keeps the filter order, because getSortValue then returns null for
                // every row.
                if (sortInfo != null && sortInfo.Length > 0) {
                    var sort = sortInfo[0];
                    if (sort.Direction == SortDirection.Ascending) {
                        value.Results = value.Results.OrderBy(x => getSortValue(x, sort)).ToList();
                    } else {
                        value.Results = value.Results.OrderByDescending(x => getSortValue(x, sort)).ToList();
                    }
                }

                value.PageSize = pageSize;
                // Counts come from the full list before paging. For 51 results with page size 25,
                // PageCount is ceil(51/25.0) = 3 and TotalResultCount is 51, and page index 2
                // skips 50 and returns the single last result. An index past the end yields an
                // empty page with the counts intact.
                value.PageCount = (int)Math.Ceiling((double)value.Results.Count / pageSize);
                value.TotalResultCount = value.Results.Count;
                value.Results = value.Results.Skip(pageIndex * pageSize).Take(pageSize).ToList();
            } catch (Exception ex) {
                Log.WriteException(ex);
                value = new SearchResults();
            }

            // Serialized outside the try, so the client always receives a JSON object, possibly
            // the empty one.
            response.Write(JsonConvert.SerializeObject(value, Newtonsoft.Json.Formatting.None));
        }

        #region Filter Methods

        /// <summary>
        /// Adds at most one result per line item, because the first field that matches adds the
        /// whole line item and returns. Fields are tried in this order: series id and description,
        /// model id and description, then for each category its id and description, for each option
        /// its id and description, and for each property its id and text. Each group is tried only
        /// when its include flag is set.
        /// </summary>
        private static void filterLineItem(XPathNavigator lineItemNav, SearchCriteria criteria, IList<SearchValue> searchValues, ref SearchResults result) {
            if (criteria.IncludeSeries) {
                string seriesId = lineItemNav.GetAttribute("seriesid", string.Empty);
                if (isSearchMatch(searchValues, seriesId)) {
                    result.Results.Add(new SearchResult(lineItemNav));
                    return;
                }

                var seriesDesc = lineItemNav.SelectSingleNode("seriesdesc");
                if (seriesDesc != null && isSearchMatch(searchValues, seriesDesc.Value)) {
                    result.Results.Add(new SearchResult(lineItemNav));
                    return;
                }
            }

            if (criteria.IncludeModels) {
                string modelId = lineItemNav.GetAttribute("modelid", string.Empty);
                if (isSearchMatch(searchValues, modelId)) {
                    result.Results.Add(new SearchResult(lineItemNav));
                    return;
                }

                XPathNavigator modelDesc = lineItemNav.SelectSingleNode("modeldesc");
                if (modelDesc != null && isSearchMatch(searchValues, modelDesc.Value)) {
                    result.Results.Add(new SearchResult(lineItemNav));
                    return;
                }
            }

            // Options and properties are walked even when IncludeCategories is off, because they
            // sit inside the category elements.
            var iterator = lineItemNav.Select("category");
            while (iterator.MoveNext()) {
                var catNav = iterator.Current;
                if (criteria.IncludeCategories) {
                    string catId = catNav.GetAttribute("id", string.Empty);
                    if (isSearchMatch(searchValues, catId)) {
                        result.Results.Add(new SearchResult(lineItemNav));
                        return;
                    }

                    var catDesc = catNav.SelectSingleNode("description");
                    if (catDesc != null && isSearchMatch(searchValues, catDesc.Value)) {
                        result.Results.Add(new SearchResult(lineItemNav));
                        return;
                    }
                }

                var optionIterator = catNav.Select("option");
                while (optionIterator.MoveNext()) {
                    var optNav = optionIterator.Current;
                    if (criteria.IncludeOptions) {
                        string optId = optNav.GetAttribute("id", string.Empty);
                        if (isSearchMatch(searchValues, optId)) {
                            result.Results.Add(new SearchResult(lineItemNav));
                            return;
                        }

                        var optDesc = optNav.SelectSingleNode("description");
                        if (optDesc != null && isSearchMatch(searchValues, optDesc.Value)) {
                            result.Results.Add(new SearchResult(lineItemNav));
                            return;
                        }
                    }

                    if (criteria.IncludeProperties) {
                        foreach (var propNav in optNav.Select("property").Cast<XPathNavigator>()) {
                            string propId = propNav.GetAttribute("id", string.Empty);
                            if (isSearchMatch(searchValues, propId)) {
                                result.Results.Add(new SearchResult(lineItemNav));
                                return;
                            }

                            // For an element, Value is the concatenated text of its descendants,
                            // which here is the property's value in the XML.
                            if (isSearchMatch(searchValues, propNav.Value)) {
                                result.Results.Add(new SearchResult(lineItemNav));
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A series hits when its id or its name matches the terms.
        /// </summary>
        private static void filterSeries(SeriesInfo series, IList<SearchValue> searchValues, ref SearchResults result) {
            if (isSearchMatch(searchValues, series.SeriesIdentifier.SeriesId) || isSearchMatch(searchValues, series.Name)) {
                result.Results.Add(new SearchResult(series));
            }
        }

        /// <summary>
        /// A model hits on its model id or its name; type is passed through unchanged to the
        /// result.
        /// </summary>
        private static void filterModel(ModelInfo model, SearchResultType type, IList<SearchValue> searchValues, ref SearchResults result) {
            if (isSearchMatch(searchValues, model.ModelIdentifier.ModelId) || isSearchMatch(searchValues, model.Name)) {
                result.Results.Add(new SearchResult(model, type));
            }
        }

        /// <summary>
        /// Gates, in order: excluded categories unless IncludeExcluded is set; hidden categories,
        /// meaning HideOptions, a hidden display state or joined to a hidden category; and
        /// unselected categories when SelectionsOnly is set. A category that passes every gate hits
        /// on its id or its description.
        /// </summary>
        private static void filterCat(UserCategory cat, SearchCriteria criteria, IList<SearchValue> searchValues, ref SearchResults result) {
            if (!criteria.IncludeExcluded && cat.Excluded) {
                return;
            }

            if (!criteria.IncludeHidden && (cat.HideOptions || cat.DisplayState == ClientDisplayState.Hidden || (cat.JoinedToCat != null && cat.JoinedToCat.DisplayState == ClientDisplayState.Hidden))) {
                return;
            }

            if (criteria.SelectionsOnly && cat.SelCount == 0) {
                return;
            }

            if (isSearchMatch(searchValues, cat.Id) || isSearchMatch(searchValues, cat.Description)) {
                result.Results.Add(new SearchResult(cat));
            }
        }

        private static void filterOpt(UserOption opt, SearchCriteria criteria, IList<SearchValue> searchValues, ref SearchResults result) {
            if (!criteria.IncludeExcluded && opt.Excluded) {
                return;
            }

            // Hidden is judged on the option's category, and HideOptions is read only when that
            // category is a UserCategory.
            if (!criteria.IncludeHidden && ((opt.Category as UserCategory)?.HideOptions == true || opt.Category.DisplayState == ClientDisplayState.Hidden || (opt.Category.JoinedToCat != null && opt.Category.JoinedToCat.DisplayState == ClientDisplayState.Hidden))) {
                return;
            }

            if (criteria.SelectionsOnly && opt.SelCount == 0) {
                return;
            }

            // An unselected option yields one result. A selected option instead yields one result
            // per matching selection, each tested on its own id and description. Both paths also
            // match on the category id and description, so searching for a category name lists
            // every option of it that passes the gates.
            if (opt.SelCount == 0) {
                if (isSearchMatch(searchValues, opt.Id) || isSearchMatch(searchValues, opt.Description)
                    || isSearchMatch(searchValues, opt.Category.Id) || isSearchMatch(searchValues, opt.Category.Description)) {
                    result.Results.Add(new SearchResult(opt));
                }
            } else {
                foreach (var sel in opt.EnumSelections()) {
                    if (isSearchMatch(searchValues, sel.Id) || isSearchMatch(searchValues, sel.Description)
                        || isSearchMatch(searchValues, sel.Category.Id) || isSearchMatch(searchValues, sel.Category.Description)) {
                        result.Results.Add(new SearchResult(sel));
                    }
                }
            }
        }

        /// <summary>
        /// Static properties never appear. Past the exclusion and hidden gates, a property is
        /// tested once per selection of its category, and each matching selection adds its own
        /// result, so a category that enumerates no selections adds none.
        /// </summary>
        private static void filterProp(UserProperty prop, UserCategory cat, IPropSheetCalc fps, SearchCriteria criteria, IList<SearchValue> searchValues, ref SearchResults result) {
            if (prop.IsStatic) {
                return;
            }

            if (!criteria.IncludeExcluded && cat.Excluded) {
                return;
            }

            IEnumerable<Selection> selections = null;

            if (!criteria.IncludeHidden) {
                if (cat.HideOptions || cat.DisplayState == ClientDisplayState.Hidden || (cat.JoinedToCat != null && cat.JoinedToCat.DisplayState == ClientDisplayState.Hidden)) {
                    return;
                }

                if (prop.IsAlwaysHidden) {
                    return;
                }

                // With a display-state formula, only selections whose IsHidden flag is false
                // for this property are searched. Without one, or when hidden items are allowed,
                // all selections are used.
                if (prop.HasPropDisplayStateFormula) {
                    // The IsHidden flag is read from the prop sheet at the property's row and the
                    // selection's column.
                    selections = cat.EnumSelections().Where(x => !(bool)fps.GetPropData(PropData.IsHidden, prop.Row, x.Col));
                }
            }

            if (criteria.SelectionsOnly) {
                if (prop.IsStatic || cat.SelCount == 0) {
                    return;
                }
            }

            // selections stays null unless the display-state filter ran, and the ?? then falls
            // back to every selection. The value test uses the property value for this selection,
            // so searching for a value only hits the selections that hold it.
            foreach (var sel in selections ?? cat.EnumSelections()) {
                if (!(isSearchMatch(searchValues, prop.Id) || isSearchMatch(searchValues, prop.Label)
                    || isSearchMatch(searchValues, cat.Id) || isSearchMatch(searchValues, cat.Description)
                    || isSearchMatch(searchValues, cat.GetPropValue(prop, sel)?.ToString()))) {
                    continue;
                }

                result.Results.Add(new SearchResult(prop, cat, sel));
            }
        }

        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// A value that fails to deserialize throws, which ends the request with the empty result
        /// from ProcessRequest's catch block.
        /// </summary>
        private static SearchCriteria getCriteria(NameValueCollection queryString) {
            string qsValue = queryString.GetQueryStringValue(QS_Criteria);
            return JsonConvert.DeserializeObject<SearchCriteria>(qsValue);
        }

        /// <summary>
        /// A null or empty result is tolerated, because ProcessRequest skips sorting in that case.
        /// </summary>
        private static ColumnSortInfo[] getSortInfo(NameValueCollection queryString) {
            string qsValue = queryString.GetQueryStringValue(QS_SortInfo);
            return JsonConvert.DeserializeObject<ColumnSortInfo[]>(qsValue);
        }

        /// <summary>
        /// Read directly rather than through GetQueryStringValue, and null when v is absent.
        /// </summary>
        private static string getSearchValue(NameValueCollection queryString) {
            return queryString.Get(QS_SearchValue);
        }

        private static int getPageSize(NameValueCollection queryString) {
            return queryString.GetQueryStringValueInt(QS_PageSize, DEFAULT_PAGE_SIZE, MIN_PAGE_SIZE, MAX_PAGE_SIZE);
        }

        /// <summary>
        /// Zero-based page index, with 0 passed as both the fallback and the lower bound.
        /// </summary>
        private static int getPageIndex(NameValueCollection queryString) {
            return queryString.GetQueryStringValueInt(QS_PageIndex, 0, 0, int.MaxValue);
        }

        /// <summary>
        /// Turns a wildcard term into an anchored regex. Regex.Escape neutralizes every
        /// metacharacter, and then the escaped ? and * become . and .*. For example, red* becomes
        /// ^red.*$, which matches text that starts with red, and a?c becomes ^a.c$.
        /// </summary>
        private static string wildCardToRegexString(string value) {
            return "^" + Regex.Escape(value).Replace("\\?", ".").Replace("\\*", ".*") + "$";
        }

        /// <summary>
        /// Null text never matches, so a plain term misses an absent description while a NOT term
        /// hits it. Because of the anchors, matching is case-insensitive over the whole text.
        /// </summary>
        private static bool isTextMatch(string searchValue, string text) {
            if (text == null) {
                return false;
            }

            return Regex.IsMatch(text, wildCardToRegexString(searchValue), RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Terms are read left to right, each with its own operator. A matching Or term sets true,
        /// and a failing Or term leaves an earlier true in place. A failing And term forces false
        /// and stops, and a matching And term also stops with false if the terms before it failed.
        /// With *red* Or then *blue* And, "red and blue" gives true, "red car" gives false, and
        /// "blue sky" gives false. No terms give false.
        /// </summary>
        private static bool isSearchMatch(IList<SearchValue> searchValues, string text) {
            bool? matched = null;

            foreach (var sv in searchValues) {
                if (isSearchMatch(sv, text)) {
                    if (matched == false && sv.MatchOperator == SearchValue.SearchValueOperator.And) {
                        break;
                    }

                    matched = true;
                } else {
                    if (sv.MatchOperator == SearchValue.SearchValueOperator.And) {
                        matched = false;
                        break;
                    }

                    if (matched == null) {
                        matched = false;
                    }
                }
            }

            return matched ?? false;
        }

        /// <summary>
        /// IsNot inverts the wildcard test, so a NOT term hits every text its pattern does not
        /// match, including null.
        /// </summary>
        private static bool isSearchMatch(SearchValue searchValue, string text) {
            if ((searchValue.IsNot == false && isTextMatch(searchValue.Value, text)) || (searchValue.IsNot && !isTextMatch(searchValue.Value, text))) {
                return true;
            }

            return false;
        }

        #region Regex Helpers

        /// <summary>
        /// IncludeNonMatches also returns the text outside the delimiters, as groups with IsMatch
        /// false. RemoveEmptyEntries drops empty groups, such as the one from an empty pair of
        /// quotes.
        /// </summary>
        [Flags]
        public enum StringSplitGroupOptions {
            None = 0,
            IncludeNonMatches = 1 << 0,
            RemoveEmptyEntries = 1 << 1
        }    

        // splits the source string into a set of SplitGroupMatch objects. prefix and suffix identify the boundary of the split.
        // strings enclosed by that boundary will be flagged as IsMatch in the SplitGroupMatch class
        public static IList<SplitGroupMatch> SplitGroups(string source, char prefix, char suffix, StringSplitGroupOptions options = StringSplitGroupOptions.None) {
            var results = new List<SplitGroupMatch>();
            // The stack holds the indexes of open delimiters. When prefix and suffix are the same
            // character, a delimiter opens only when nothing is open and closes otherwise. With
            // distinct characters, groups nest, and an inner group is returned before the one
            // around it.
            var openStack = new Stack<int>();

            bool delimMatch = prefix == suffix;
            int lastEndIndex = 0;
            bool includeNonMatches = options.HasFlag(StringSplitGroupOptions.IncludeNonMatches);
            bool removeEmptyEntries = options.HasFlag(StringSplitGroupOptions.RemoveEmptyEntries);

            for (int i = 0; i < source.Length; i++) {
                char ch = source[i];

                if (ch == prefix && (!delimMatch || openStack.Count == 0)) {
                    if (includeNonMatches) {
                        // Text since the last closed group is emitted before a new group opens,
                        // and the first condition covers leading text before the first group. For
                        // ab"cd"ef with quotes, this adds ab, the quoted cd follows, and the
                        // trailing ef is added after the loop.
                        if ((i > 0 && results.Count == 0) || i != lastEndIndex) {
                            string s = source.Substring(lastEndIndex, i - lastEndIndex);
                            if (!string.IsNullOrEmpty(s) || !removeEmptyEntries) {
                                results.Add(new SplitGroupMatch(s, false));
                            }
                        }
                    }

                    openStack.Push(i);
                } else if (ch == suffix) {
                    int start = openStack.Pop() + 1;
                    int length = i - start;

                    string s = source.Substring(start, length);
                    if (!string.IsNullOrEmpty(s) || !removeEmptyEntries) {
                        results.Add(new SplitGroupMatch(s));
                    }

                    // From here up to the next opening delimiter, or up to the end, the text
                    // belongs to the next non-matching group.
                    lastEndIndex = i + 1;
                }
            }

            // Trailing text after the last group; when no delimiter appears at all, this adds the
            // whole source as one non-matching group.
            if (includeNonMatches && lastEndIndex != source.Length) {
                string s = source.Substring(lastEndIndex, source.Length - lastEndIndex);
                if (!string.IsNullOrEmpty(s) || !removeEmptyEntries) {
                    results.Add(new SplitGroupMatch(s, false));
                }
            }

            return results;
        }

        // encapsulates one group produced by SplitGroups
        public class SplitGroupMatch {
            /// <summary>
            /// IsMatch is true for text found between delimiters and false for text outside them.
            /// </summary>
            public SplitGroupMatch(string text, bool isMatch = true) {
                this.Text = text;
                this.IsMatch = isMatch;
            }

            public string Text { get; set; }
            public bool IsMatch { get; set; }

            public override string ToString() {
                return string.Format("Match: {0}, Text: {1}", this.IsMatch, this.Text);
            }
        }

        // wildcard, and/or, not support
        public class SearchValue {
            /// <summary>
            /// Defaults to a positive term joined with Or. Value is the wildcard pattern for
            /// isTextMatch, IsNot inverts the test, and MatchOperator tells isSearchMatch how this
            /// term combines with the ones before it.
            /// </summary>
            public SearchValue(string value, bool isNot = false, SearchValueOperator matchOperator = SearchValueOperator.Or) {
                this.Value = value;
                this.IsNot = isNot;
                this.MatchOperator = matchOperator;
            }

            public bool IsNot { get; set; }
            public string Value { get; set; }
            public SearchValueOperator MatchOperator { get; set; }

            public enum SearchValueOperator {
                And,
                Or
            }
        }

        // parses a string with a compound search value into a collection of SearchValue objects. supports wildcards, and/or, not
        private static IList<SearchValue> parseSearchValue(string text) {
            // Terms come back in input order, and isSearchMatch depends on that because operators
            // apply from left to right.
            var results = new List<SearchValue>();
            parseSearchValue(text, results);
            return results;
        }

        /// <summary>
        /// Recursive worker. The first call splits the text at double quotes, and quoted groups are
        /// kept literally. Each unquoted group is either an operator word or is split on spaces and
        /// passed back in as a prepared group list, which skips the quote split. For red "dark
        /// blue" AND NOT green, the terms are *red* Or, dark blue Or, and *green* with NOT and And.
        /// </summary>
        private static void parseSearchValue(string text, IList<SearchValue> searchValues, IList<SplitGroupMatch> splitGroupResult = null) {
            if (text == null) {
                return;
            }

            text = text.Trim(); //normalize
            text = Regex.Replace(text, @"\*+", "*"); // strip out extra wildcards. without this, "***searchtext" matches everything

            if (splitGroupResult == null) {
                // split the input into match groups. this creates a list of objects, each of which is either
                // a string enclosed in double quotes (IsMatch property on the returned object will be true) or a string not enclosed in double quotes.
                // text enclosed in double quotes is "literal". treat it as such.
                splitGroupResult = SplitGroups(text, '"', '"', StringSplitGroupOptions.IncludeNonMatches | StringSplitGroupOptions.RemoveEmptyEntries);
            }

            // not and matchOperator hold a pending NOT or AND/OR for the next term and are reset
            // once that term is added. They are local, so a recursive call starts fresh, and an
            // operator still pending at its end does not carry to the caller's next group.
            bool not = false;
            var matchOperator = SearchValue.SearchValueOperator.Or;

            foreach (var match in splitGroupResult) {
                // A group starting with NOT is either the bare word, which flags the next term, or
                // NOT followed by text, which becomes a negated Or term at once. An unquoted rest
                // gets the contains wildcards.
                if (!not && match.Text.StartsWith("NOT ", StringComparison.InvariantCultureIgnoreCase)) {
                    if (match.Text.Length == "NOT ".Length) {
                        not = true;
                    } else {
                        string term = match.Text.Substring("NOT ".Length, match.Text.Length - "NOT ".Length);
                        if(!match.IsMatch) {
                            term = term.Contains('*') ? term : $"*{term}*";
                        }
                        searchValues.Add(new SearchValue(term, true, SearchValue.SearchValueOperator.Or));
                    }
                }  else {
                    if (!match.IsMatch) {
                        string trimmed = match.Text.Trim();
                        if (trimmed.Length == 0) {
                            continue;
                        }
                        // + is accepted as a synonym for AND, and the operator applies to the term
                        // that follows it, not the one before.
                        if (trimmed.Equals("AND", StringComparison.InvariantCultureIgnoreCase) || trimmed.Equals("+", StringComparison.InvariantCultureIgnoreCase)) {
                            matchOperator = SearchValue.SearchValueOperator.And;
                            continue;
                        } else if (trimmed.Equals("OR", StringComparison.InvariantCultureIgnoreCase)) {
                            matchOperator = SearchValue.SearchValueOperator.Or;
                            continue;
                        } else {
                            // if this is not quoted text, split the text on spaces and parse each word recursively.
                            var splitText = match.Text.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                            if (splitText.Length > 1) {
                                // A lone NOT word gets its trailing space back, so the recursive
                                // pass sees it as the bare NOT prefix.
                                var splitResult = splitText.Select(x => new SplitGroupMatch(x.Equals("NOT", StringComparison.InvariantCultureIgnoreCase) ? x + " " : x, false)).ToList();
                                parseSearchValue(match.Text, searchValues, splitResult);
                                continue;
                            }
                        }
                    }

                    // Quoted text is kept exactly, spaces included, and is matched against the
                    // whole field. Unquoted text without * becomes *text*, a contains match. Text
                    // with its own * keeps its anchors, so red* matches only fields that start
                    // with red.
                    string term = match.IsMatch ? match.Text : match.Text.Trim();
                    if (!match.IsMatch) {
                        term = term.Contains('*') ? term : $"*{term}*";
                    }

                    searchValues.Add(new SearchValue(term, not, matchOperator));
                    not = false;
                    matchOperator = SearchValue.SearchValueOperator.Or; // reset to default
                }
            }
        }

        #endregion

        /// <summary>
        /// Maps the first sort column's FieldName to a key, and ID sorts by the target's Id.
        /// Category sorts by CatDescription, which is null for line-item, series and model results.
        /// Series sorts by SeriesId, which is null for line-item, category, option and property
        /// results. Any other name gives null for every row.
        /// </summary>
        private static object getSortValue(SearchResult searchResult, ColumnSortInfo sort) {
            if (sort.Column.FieldName.AreEqual("Type"))
                return searchResult.Type;
            if (sort.Column.FieldName.AreEqual("ID"))
                return searchResult.Target.Id;
            if (sort.Column.FieldName.AreEqual("Description"))
                return searchResult.Description;
            if (sort.Column.FieldName.AreEqual("Category"))
                return searchResult.CatDescription;
            if (sort.Column.FieldName.AreEqual("Series"))
                return searchResult.SeriesId;

            return null;
        }

        #endregion
    }
}
