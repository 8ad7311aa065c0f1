/*
 * Answers search-box requests with JSON. It reads the action, search type, scope, paging, sort and
 * search value from the query string, then picks a picker cache from the user's session state to
 * match the search type. It initializes that cache or reuses it, applies the search value as a
 * filter on every column, and returns one page of rows. In each returned row, the text that
 * matched a search term is wrapped in a highlight span. A second handler clears an upload cache
 * from session state, and a data-contract type holds three serializable fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Picker;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Web;
using Log=Renlerio.Common.Utility.Log;

namespace Renlerio.MPC.WebComponents.Configurator.Handlers
{
	/// <summary>
	/// Handles only the "filter" and "nav" actions. Any other action, or a request missing a type
	/// or scope, ends with an empty response body instead of JSON.
	/// </summary>
	public class SearchBoxHandler : IHttpHandler, IRequiresSessionState
	{
		private const string QS_Action = "action";
		/// <summary>
		/// Parsed from the "type" parameter with None as the fallback value. A None result stops
		/// the request before any cache is touched.
		/// </summary>
		private enum SearchType { None = 0, CategoryOption = 1, Inspection = 2 }
		private const string QS_SearchType = "type";
		private const string QS_SearchScope = "scope";
		private const string QS_RowsPerPage = "vr";
		private const string QS_ExcludedOptionsBehavior = "eo";
		private const string QS_Sort = "s";
		private const string QS_SearchConstraint = "constraint";
		private const string QS_SearchValue = "val";
		private const string QS_PageIndex = "p";
		/// <summary>
		/// These are the default and the bounds passed along when reading the "vr" rows-per-page
		/// parameter.
		/// </summary>
		private const int DefaultRowsPerPage = 10;
		private const int MinRowsPerPage = 5;
		private const int MaxRowsPerPage = 25;

		#region ProcessRequest Member

		/// <summary>
		/// Returning false keeps ASP.NET from reusing one instance for several requests.
		/// </summary>
		bool IHttpHandler.IsReusable
		{
			get
			{
				return false;
			}
		}

		void IHttpHandler.ProcessRequest(HttpContext context)
		{
			var response = context.Response;

			response.Buffer = true;
			
			response.ContentType = "application/json";
			response.Cache.SetCacheability(HttpCacheability.NoCache);

			SearchBoxClientResult result;
			try
			{
				var queryString = context.Request.QueryString;
				var action = getAction(queryString);
				// Returning inside the try skips the final sendJsonDataToClient call, so the
				// client gets no body at all.
				if (null == action) { return; }
				switch (action)
				{
					case "filter":
					case "nav":
						{
							var pageIndex = getPageIndex(queryString);
							string val = getSearchValue(queryString);

							if (("filter" == action) || ("nav" == action))
							{
								SearchType type = getSearchType(queryString);
								string scopes = getSearchScope(queryString);
								if ((type == SearchType.None) || (scopes == null))
								{
									return;
								}
								var constraint = getSearchConstraint(queryString);

								PickerCacheInitAction pickerInitAction;
								if ("filter" == action)
								{
									// A filter with an empty value reuses the cache as it already
									// is. A non-empty filter, and every nav request, asks for full
									// initialization.
									pickerInitAction = string.IsNullOrEmpty(val) ? PickerCacheInitAction.GetExisting : PickerCacheInitAction.FullInitialization;
								}
								else
								{
									pickerInitAction = PickerCacheInitAction.FullInitialization;
								}

								var cats = new List<UserCategory>();
								var state = UserState.Get();
								PickerCacheBase enumerator;
								if (type == SearchType.CategoryOption)
								{
									var optionManager = state.CompatEngineGraph.CompatEngine.CategoryOptionInfo;
									// The scope may list several category client ids separated by
									// ',' or ';', for example "A,B;C". Ids that don't resolve to a
									// category are dropped.
									var delims = scopes.Split(new[] { ',', ';' });
									cats.AddRange(delims.Select(cid => optionManager.GetCategoryByClientId(cid)).Where(cat => null != cat));
									if (cats.Count == 0) { return; }
									// Only the first resolved category decides the mode. If it is
									// a runtime category, only that category is searched, through
									// a list picker. Otherwise every non-runtime category is
									// joined back into a comma list, so [X(runtime), Y] gives "X"
									// and [Y, Z] gives "Y,Z".
									if (cats[0].IsRuntimeCategory)
									{
										scopes = cats[0].ClientId;
										enumerator = state.GetPickerCache(pickerInitAction, x => new ListPickerCache(x));
									}
									else
									{
										scopes = DelimitedString.Build(cats.Where(cat => !cat.IsRuntimeCategory).Select(cat => cat.ClientId), ",", NullEmptyTreatment.IsEmpty);
										enumerator = state.GetPickerCache(pickerInitAction, x => new OptionPickerCache(x));
									}
									if (string.IsNullOrEmpty(scopes))
									{
										return;
									}
								}
								else if (type == SearchType.Inspection)
								{
									enumerator = state.GetPickerCache(pickerInitAction, x => new ConfigObjectPickerCache(x));
								}
								else
								{
									enumerator = state.GetPickerCache(pickerInitAction, x => new OptionPickerCache(x));
								}

								string[] columns;
								if (SearchType.CategoryOption == type)
								{
									columns = new[] { "SalesCode", "Description", "HostOptionID" };
								}
								else
								{
									columns = new[] { "OptionID", "Description", "Type"};
								}

								// The cache is re-initialized for any filter, for a cache with no
								// state, for a different usage or source scope, or for
								// GetExisting. Only a nav request on the same scope keeps the
								// existing state and just moves to another page.
								if ((-1 == pageIndex) || (null == enumerator.State) || ("filter" == action)
								    || (enumerator.State.Usage != PickerUsage.CategorySearch)
								    || (scopes != enumerator.State.PickerParameters.Source)
								    || (pickerInitAction == PickerCacheInitAction.GetExisting)
									)
								{
									var pickerConfig = new PickerConfigSettings
									{
										AllowSettingsOverride = false,
										Usage = PickerUsage.CategorySearch,
										PageSize = getRowsPerPage(queryString),
										PrefetchPageCount = 2,
										IncompatibleOptionBehavior = getIncompatibleOptionBehavior(queryString),
										ActiveFilterMatchBehavior = MatchBehavior.Or,
										SearchConstraint = constraint
									};
									pickerConfig.SetExplicitColumns(columns);
									pickerConfig.SetExplicitSort(getSort(queryString, columns, cats));

									// If Init fails, the "no results" message is written at once
									// and the normal result is never built.
									if (!enumerator.Init(scopes, pickerConfig))
									{
										result = new SearchBoxClientResult
											{
												ErrorMessage = StringCache.GetString("SEARCH_NO_RESULTS")
											};
										sendJsonDataToClient(response, result);
										return;
									}
								}

								// With GetExisting the stored filter and sort are left untouched,
								// so an empty filter returns rows from whatever state the cache
								// already holds.
								if (pickerInitAction != PickerCacheInitAction.GetExisting)
								{
									var columnCount = enumerator.Columns.Count;
									string[] activeFilter;
									loadFilter(val, columnCount, out activeFilter);

									// Sort columns are resolved only against as many column names
									// as the cache reports. For example, a cache with two columns
									// limits the sort to the first two names.
									var sortCols = getSort(queryString, columns.Take(Math.Min(columnCount, columns.Length)).ToArray(), cats);
									enumerator.UpdateState(activeFilter, "All", sortCols, false, true);
								}

								result = new SearchBoxClientResult
								{
									Rows = convRows(enumerator.State.PickerParameters, enumerator.Columns.EnumColumns().Select(c => c.InternalName).ToArray(), enumerator.GetRowsForClient(pageIndex), val, index => { var cat = enumerator.State.PickerParameters.CategoryByIndex(index); return cat?.ClientId; }),
									PageNumber = pageIndex,
									HasMoreData = enumerator.MaxKnownPageIndex > pageIndex
								};
							}
							else
							{
								result = new SearchBoxClientResult();
							}

							break;
						}
					
					default:
						return;

				}
			}
			catch (Exception ex)
			{
				Log.WriteException(ex);
				result = new SearchBoxClientResult
				{
					ErrorMessage = ex.Message
				};
			}

			sendJsonDataToClient(response, result);
		}

		#endregion

		/// <summary>
		/// The serializer is built from the runtime type of data, so it works with any
		/// data-contract result object.
		/// </summary>
		private static void sendJsonDataToClient(HttpResponse res, object data)
		{
			res.ContentType = "application/json";
			var serializer = new DataContractJsonSerializer(data.GetType());
			serializer.WriteObject(res.OutputStream, data);
		}
		

		#region Picker Helper Methods

		/// <summary>
		/// Removes all leading and trailing stars, then splits on the stars inside. For example,
		/// "*ab*cd*" becomes ["ab", "cd"].
		/// </summary>
		private static string[] extractTermSegments(string searchTerm)
		{
			var leadsStar = new Regex(@"^\**", RegexOptions.Singleline);
			var relaseStar = new Regex(@"\**$", RegexOptions.Singleline);
			searchTerm = leadsStar.Replace(searchTerm, string.Empty);
			searchTerm = relaseStar.Replace(searchTerm, string.Empty);
			return searchTerm.Split('*');
		}
		/// <summary>
		/// Wraps the range [start, end) in a highlight span. For example, ("ABCD", 1, 3) gives
		/// "A&lt;span class='xMatch'&gt;BC&lt;/span&gt;D".
		/// </summary>
		private static string highlightMatch(string data, int start, int end)
		{
			return data.Substring(0, start) + @"<span class='xMatch'>" + data.Substring(start, end - start) +
				   @"</span>" + data.Substring(end);
		}
		/// <summary>
		/// Splits the input on spaces but keeps a double-quoted phrase together as one term. For
		/// example, `ab "c d"` yields "ab" and "c d". The terms are produced lazily, one at a time,
		/// as the caller enumerates them.
		/// </summary>
		private static IEnumerable<string> extractSearchTerms(string searchTerm)
		{
			searchTerm = (searchTerm ?? string.Empty).Trim();
			var result = new StringBuilder();
			bool inTerm = false;
			bool inQuotes = false;
			for (int i = 0; i < searchTerm.Length; i++)
			{
				char ch = searchTerm[i];
				if (inTerm)
				{
					if (' ' == ch)
					{
						if (inQuotes)
						{
							result.Append(ch);
						}
						else
						{
							inTerm = false;
							yield return result.ToString();
							result.Clear();
						}
					}
					else if ('"' == ch)
					{
						// A quote that arrives while in quotes closes the phrase and emits it.
						if (inQuotes)
						{
							inTerm = false;
							yield return result.ToString();
							result.Clear();
						}
						else
						{
							// A quote inside a term that did not start with a quote is kept as an
							// ordinary character.
							result.Append(ch);
						}
					}
					else
					{
						result.Append(ch);
					}

				}
				else
				{
					if (' ' != ch)
					{
						if ('"' == ch)
						{
							inTerm = true;
							inQuotes = true;
						}
						else
						{
							inTerm = true;
							result.Append(ch);
						}
					}
				}

			}

			// Emits the last term even when it has no closing quote.
			if (inTerm)
			{
				yield return result.ToString();
				result.Clear();
			}
		}
		/// <summary>
		/// Tries the terms in order and stops at the first one that matches, so only that term is
		/// highlighted. Stars at the start and end of a term choose the mode: both means contains,
		/// a leading star means ends-with, a trailing star means starts-with, and a star only
		/// inside means the whole value must match. If no term matches, the data comes back
		/// unchanged with hasMatch false, and null data comes back as "".
		/// </summary>
		private static string resolveMatch(string data, string[] terms, out bool hasMatch)
		{
			hasMatch = false;

			if (string.IsNullOrEmpty(data) || terms.Length == 0) { return data ?? string.Empty; }
			
			string result = null;

			foreach (var term in terms)
			{
				if (!string.IsNullOrEmpty(term))
				{
					if (term.Contains("*"))
					{
						var leadingStar = term.StartsWith("*");
						var trailingStar = term.EndsWith("*");

						if (leadingStar && trailingStar) { hasMatch = tryMatchContains(data, term, out result); }
						else if (leadingStar) { hasMatch = tryMatchEndsWith(data, term, out result); }
						else if (trailingStar) { hasMatch = tryMatchStartsWith(data, term, out result); }
						else { hasMatch = tryMatchEntire(data, term, out result); }
					}
					else
					{
						hasMatch = tryMatchContains(data, term, out result);
					}

					if (hasMatch)
					{
						break;
					}
				}

			}

			return result ?? data;
		}
		/// <summary>
		/// Finds the star-separated segments in order, ignoring case. It returns the span from the
		/// start of the first segment to the end of the last, or null if any segment is missing.
		/// For example, "Red Blue Car" with "red*car" finds "red" at 0 and "car" at 9, so start is
		/// 0, end is 12, and the whole string is returned. Each search begins one character after
		/// where the previous segment started.
		/// </summary>
		private static string getMatchingSubstring(string data, string term, out int start, out int end)
		{
			var segments = extractTermSegments(term);

			var segmentsMatched = 0;
			var startIndex = -1;
			start = -1;
			end = -1;
			foreach (var segment in segments)
			{
				startIndex = data.IndexOf(segment, startIndex + 1, StringComparison.InvariantCultureIgnoreCase);
				if (-1 == startIndex) break;

				if (-1 == start) start = startIndex;
				end = startIndex + segment.Length;

				segmentsMatched++;
			}

			if (segmentsMatched != segments.Length) { return null; }

			return data.Substring(start, end - start);
		}
		private static bool tryMatchContains(string data, string term, out string result)
		{
			int start, end;
			var target = getMatchingSubstring(data, term, out start, out end);
			if (null != target)
			{
				result = highlightMatch(data, start, end);
				return true;
			}
			
			result = null;
			return false;
		}
		private static bool tryMatchEndsWith(string data, string term, out string result)
		{
			int start, end;
			var target = getMatchingSubstring(data, term, out start, out end);
			// Only the first chain of occurrences is checked. For "abab" with "*ab", the chain
			// ends at 2 rather than 4, so there is no match.
			if ((null != target) && (end == data.Length))
			{
				result = highlightMatch(data, start, end);
				return true;
			}
			
			result = null;
			return false;
		}
		private static bool tryMatchStartsWith(string data, string term, out string result)
		{
			int start, end;
			var target = getMatchingSubstring(data, term, out start, out end);
			// The matched span must begin at index 0 of the data.
			if ((null != target) && (start == 0))
			{
				result = highlightMatch(data, start, end);
				return true;
			}
			
			result = null;
			return false;
		}
		private static bool tryMatchEntire(string data, string term, out string result)
		{
			int start, end;
			var target = getMatchingSubstring(data, term, out start, out end);
			// The matched span must equal the whole data value for this to count as a match.
			if (data.AreEqual(target))
			{
				result = highlightMatch(data, start, end);
				return true;
			}
			
			result = null;
			return false;
		}
	
		/// <summary>
		/// Rows keep the cache's order, except that required rows are moved first and non-excluded
		/// rows are placed ahead of excluded ones. The category id of each row is resolved through
		/// the supplied callback from its category index.
		/// </summary>
		private static SearchBoxClientRow[] convRows(PickerParametersBase parameters, string[] columns, PickerClientRow[] sourceRows, string searchValue, Func<int, string> fnResolveCategoryId)
		{
			var items = sourceRows.Select(r => new SearchBoxClientRow
				{
					CatId = fnResolveCategoryId(r.CatIdx),
					Id = r.Id,
					ClientId = r.ClientId,
					IsRequired = r.IsRequired,
					IsExcluded = r.IsExcluded,
					SelectedCount = r.SelectedCount,
					Data = convRowData(parameters, columns, r.Data, searchValue),
          IsExcludedAllowed = r.IsExcludedAllowed })
				.OrderByDescending(r => r.IsRequired).ThenByDescending(r => !r.IsExcluded).ThenByDescending(r => r.IsExcluded);
			return items.ToArray();
		}
		/// <summary>
		/// Columns named $rowtype and $clientid are copied as they are, and every other column is
		/// run through the search-term highlighting. When a row-type column is present, each term
		/// is first turned into a raw filter term for that row's type, and any terms that come back
		/// empty are dropped. Column names are compared in lower case.
		/// </summary>
		private static SearchBoxClientRowData convRowData(PickerParametersBase parameters, string[] columns, string[] values, string searchValue)
		{
      var rowTypeColIndex = columns.FirstIndexOf(col => col.ToLowerInvariant() == "$rowtype");
			var searchTerms = extractSearchTerms(searchValue).Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
			var result = new SearchBoxClientRowData();
			for (var i = 0; i < columns.Length; i++)
			{
        var col = columns[i].ToLowerInvariant();
				if (col == "$rowtype")
        {
          result.RowType = values[i];
        }
				else if (col == "$clientid")
					{
					result.ClientID = values[i];
				}
				else
				{
					bool hasMatch;
					string matched;

					if (-1 == rowTypeColIndex)
					{
						matched = resolveMatch(values[i], searchTerms, out hasMatch);
					}
					else 
					{
						var qsearchTerms =
							searchTerms.Select(x => parameters.GetRawFilterTermForTarget(x, values[rowTypeColIndex]))
								.Where(s => s.Length > 0).ToArray();

						matched = resolveMatch(values[i], qsearchTerms, out hasMatch);

					}

					switch (col)
						{
						case "id":
						case "salescode":
						case "optionid":
							result.ID = matched;
							result.HasIDMatch = hasMatch;
							break;

						case "display":
							result.Display = matched;
							result.HasDisplayMatch = hasMatch;
							break;

						case "description":
							result.Description = matched;
							result.HasDescriptionMatch = hasMatch;
							break;

						case "hostoptionid":
							result.HostOptionID = matched;
							result.HasHostOptionIDMatch = hasMatch;
							break;

						// An unrecognized column fills ID only when it is the first column, so a
						// row's ID can still be highlighted.
						default:
							if (i == 0)
							{
								result.ID = matched;
								result.HasIDMatch = hasMatch;
							}
							break;
						}

				}

			}

			return result;
		}

		#endregion

		#region QueryString Helper Methods

		private static string getAction(System.Collections.Specialized.NameValueCollection queryString)
		{
			return queryString.GetQueryStringValue(QS_Action);
		}
		private static SearchType getSearchType(System.Collections.Specialized.NameValueCollection queryString)
		{
			var value = queryString.GetQueryStringValue(QS_SearchType);
			var type = value.ToEnumValue(SearchType.None);
			
      return type;
		}
		private static string getSearchScope(System.Collections.Specialized.NameValueCollection queryString)
		{
			var value = queryString.GetQueryStringValue(QS_SearchScope);
			// The literal text "null" is treated the same as a missing scope.
			if ("null" != value)
			{
				return value;
			}
			return null;
		}
		private static string getSearchConstraint(System.Collections.Specialized.NameValueCollection queryString)
		{
			return queryString.GetQueryStringValue(QS_SearchConstraint);
		}
		private static int getRowsPerPage(System.Collections.Specialized.NameValueCollection queryString)
		{
			return queryString.GetQueryStringValueInt(QS_RowsPerPage, DefaultRowsPerPage, MinRowsPerPage, MaxRowsPerPage);
		}
		private static int getPageIndex(System.Collections.Specialized.NameValueCollection queryString)
		{
			// The page index is read with a default of 0 and bounds of 0 to int.MaxValue.
			return queryString.GetQueryStringValueInt(QS_PageIndex, 0, 0, int.MaxValue);
		}
		private static IncompatibleOptionPickerBehavior getIncompatibleOptionBehavior(System.Collections.Specialized.NameValueCollection queryString)
		{
			// A missing or unparseable "eo" value falls back to Default.
			var value = queryString.GetQueryStringValue(QS_ExcludedOptionsBehavior, IncompatibleOptionPickerBehavior.Default.ToString());
			IncompatibleOptionPickerBehavior result;
			if (!Enum.TryParse(value, out result))
			{
				result = IncompatibleOptionPickerBehavior.Default;
			}
			
			return result;
		}
		/// <summary>
		/// The "s" parameter holds up to two column names separated by a comma. SeqNo sorts by
		/// $SeqNo for a runtime category and by $ClientID otherwise, and names that aren't in the
		/// column list are ignored. All sorts are ascending. For example, "Description" with the
		/// CategoryOption columns gives Description (index 1) and then SalesCode (index 0).
		/// </summary>
		private static PickerSort[] getSort(System.Collections.Specialized.NameValueCollection queryString, string[] columns, List<UserCategory> cats)
		{
			var columnNames = columns;
			var value = queryString.GetQueryStringValue(QS_Sort) ?? string.Empty;

			string col1Name, col2Name;
			var commaPos = value.IndexOf(',');
			if (commaPos > 0)
			{
				col1Name = value.Substring(0, commaPos);
				col2Name = value.Substring(commaPos + 1);
			}
			else
			{
				col1Name = value;
				col2Name = null;
			}

			var headerSortCols = new List<PickerSort>();
			var cat = cats.Count > 0 ? cats[0] : null;

			Action<string> addColumnSort = name =>
				{
					var colIndex = columnNames.FirstIndexOf(x => x.AreEqual(name));
					if (colIndex >= 0)
					{
						headerSortCols.Add(new PickerSort(colIndex, PickerSort.SortOrder.Ascending));
					}
				};

			Action<string> addSortInfo = name =>
				{
					if (string.IsNullOrEmpty(name)) { return; }

					if (name.AreEqual("SeqNo"))
					{
						if (null != cat)
						{
							headerSortCols.Add(cat.IsRuntimeCategory ? new PickerSort("$SeqNo", PickerSort.SortOrder.Ascending) : new PickerSort("$ClientID", PickerSort.SortOrder.Ascending));
						}
					}
					else
					{
						// With the Inspection columns, OptionID is renamed to SalesCode, which
						// that list doesn't contain, so it is dropped and the fallback sorts by
						// column 0.
						if ("OptionID".AreEqual(name)) { name = "SalesCode"; }
						addColumnSort(name);
					}
				};

			addSortInfo(col1Name);
			addSortInfo(col2Name);

			var salesCodeCol = columnNames.FirstIndexOf(x => x.AreEqual("SalesCode"));
			//If nothing is sorted or "SalesCode" is a column that is not sorted yet, sort by "SalesCode" (or the first column)
			if ((headerSortCols.Count == 0) || ((salesCodeCol != -1) && !headerSortCols.Exists(ps => ps.ColumnIndex == salesCodeCol)))
			{
				var colIndex = (-1 == salesCodeCol) ? 0 : salesCodeCol;
				headerSortCols.Add(new PickerSort(colIndex, PickerSort.SortOrder.Ascending));
			}

			return headerSortCols.ToArray();
		}
		private static string getSearchValue(System.Collections.Specialized.NameValueCollection queryString)
		{
			var value = queryString.GetQueryStringValue(QS_SearchValue);
			if (value != null)
			{
				value = value.FromUnicodeEncodedString();
			}

			return value;
		}
		private static void loadFilter(string searchValue, int columnCount, out string[] activeFilter)
		{
			activeFilter = new string[columnCount];
			// The same search value goes into every column, and the match behavior set earlier is
			// Or. A null value leaves every entry null.
			if (null!= searchValue)
			{
				for (var i = 0; i < columnCount; i++)
				{
					activeFilter[i] = searchValue;
				}
			}
		}

		#endregion
	}

	/// <summary>
	/// Clears the upload cache from session state when asked to, and otherwise does nothing.
	/// </summary>
	public class WebUploaderHandler : IHttpHandler, IRequiresSessionState
	{
		#region ProcessRequest Member

		bool IHttpHandler.IsReusable
		{
			get
			{
				return false;
			}
		}

		void IHttpHandler.ProcessRequest(HttpContext context)
		{
				var response = context.Response;
				
				// Caching is disabled and the response expires at once, so each clear request
				// reaches the server.
				response.Cache.SetCacheability(HttpCacheability.NoCache);
				response.Expires = -1;

				var noCacheValue = context.Request.QueryString["clearCache"];
				// The upload cache is cleared only when clearCache is exactly "1". The response body is
				// always empty.
				if ("1" == noCacheValue)
				{
					// Passing false means the state may be null, and then nothing is cleared.
					var state = UserState.Get(false);
					if (null != state)
					{
						state.CleanupVolatileObjects(UserState.VolatileStateObject.WebUploaderCache);
				}
				}

			}

		#endregion
	}
	#region internal types
	/// <summary>
	/// Holds a result type, a data string and a flag for identical configurations, all serialized
	/// as data members.
	/// </summary>
	[DataContract]
	internal sealed class CompareHandlerResult
	{
		[DataMember]
		public CompareHandlerResultType ResultType;

		[DataMember]
		public string Data;

		[DataMember]
		public bool IdenticalConfigurations;
	}
	#endregion
}
