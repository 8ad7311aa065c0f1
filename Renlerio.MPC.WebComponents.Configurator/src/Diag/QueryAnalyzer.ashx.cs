/*
 * Serves the query analyzer diagnostics panel: static session-enabled web methods page through a
 * query list, step to the next or previous query, and store the panel's filter choices in the
 * QueryAnalyzer panel settings. GetQueryList and the Next/Prev helpers all draw on the one
 * sequence from getFilteredQueries, so page numbers and neighbours are counted against the same
 * ordering. Each entry point first checks that the panel is available. FormulaPropParser turns
 * formula text into a flat list of literal, property and line-break tokens, resolving each
 * property reference against a CompatEngine and a selection.
 */
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.WebComponents.Configurator.Handlers;
using System.Web;
using System.Web.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Core.Utility;
using System.Text.RegularExpressions;
using RegEx = System.Text.RegularExpressions.Regex;
using WebSettings = Renlerio.Common.Configuration.Settings.DiagnosticsSettings.WebSettings;

namespace Renlerio.MPC.WebComponents.Configurator.Diag
{
	public class QueryAnalyzer : ConfigPageBase
	{
		/// <summary>
		/// Display state of a property token; getPropertyState picks one in the order Error,
		/// Hidden, ReadOnly, then Normal.
		/// </summary>
		public enum FormulaTokenState
		{
			Normal,
			Error,
			Hidden,
			ReadOnly,
		}

		public enum QueryFilterType
		{
			All,
			RuntimeList,
			Query,
		}

		public enum QueryNavigationType
		{
			None,
			Next,
			Prev,
			Search,
		};

		/// <summary>
		/// Values written to the type field of each token produced by FormulaPropParser.
		/// </summary>
		internal static class TokenType
		{
			public const string Literal = "Literal";
			public const string Property = "Property";
			public const string LineBreak = "LB";
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			checkPanelAvailability();
		}

		/// <summary>
		/// Static web methods run without the page's OnInit, so each of them repeats this check
		/// before doing any work.
		/// </summary>
		private static void checkPanelAvailability()
		{
			DiagPanelHelper.ValidatePanelAvailability(HttpContext.Current.Response, ExpSettings.Diagnostics.Web.Panels.Configuration, true);
		}

		/// <summary>
		/// The three setters only record the client's filter choices on the QueryAnalyzer panel
		/// settings; they return nothing.
		/// </summary>
		[WebMethod(EnableSession = true)]
		public static void SetApplyFilter(bool value)
		{
			checkPanelAvailability();
			var panelSettings = ExpSettings.Diagnostics.Web.Panels.QueryAnalyzer;
			panelSettings.ApplyFilter = value;
		}

		[WebMethod(EnableSession = true)]
		public static void SetQueryTypeFilter(string value)
		{
			checkPanelAvailability();
			var panelSettings = ExpSettings.Diagnostics.Web.Panels.QueryAnalyzer;
			panelSettings.QueryTypeFilter = value;
		}

		[WebMethod(EnableSession = true)]
		public static void SetQueryFilter(string value)
		{
			checkPanelAvailability();
			var panelSettings = ExpSettings.Diagnostics.Web.Panels.QueryAnalyzer;
			panelSettings.QueryFilter = value;
		}

		/// <summary>
		/// Only Next and Prev navigation resolve a query here; None and Search leave query null and
		/// return the not-found object, with the navigation type added to the message when it is
		/// not None.
		/// </summary>
		[WebMethod(EnableSession = true)]
		public static object AnalyzeQuery(string queryId, int pageSize, string filterType = "All", string filterText = "", QueryNavigationType navType = QueryNavigationType.None)
		{
			checkPanelAvailability();

			// -2 marks a page index that no navigation helper has set; the helpers assign at least
			// -1, and any value above -2 is sent back as pageIndex, otherwise null.
			int queryPageIndex = -2;
			DiagFormula query;
			switch (navType)
			{
				case QueryNavigationType.Next:
					query = getNextQuery(queryId, pageSize, filterType, filterText, out queryPageIndex);
					break;
				case QueryNavigationType.Prev:
					query = getPrevQuery(queryId, pageSize, filterType, filterText, out queryPageIndex);
					break;
				default:
					query = null;
					break;
			}

			if (query == null)
			{
				return new
				{
					queryId = queryId,
					queryNotFound = true,
					message = "Query not found." + (navType != QueryNavigationType.None ? $" Navigation: {navType}" : string.Empty),
				};
			}

			string nqid = query.Id;
			string type = query.Type.ToString();
			string text = query.Text;

			return new
			{
				id = nqid,
				type,
				text,
				pageIndex = (queryPageIndex > -2) ? queryPageIndex : new int?(),
				instances = getQueryInstances(query.Id),
			};
		}

		private static IEnumerable<object> getQueryInstances(string queryId)
		{
			yield break;
		}

		private static IEnumerable<object> getOptionInstances(CompatEngine engine, DiagFormula query, string[] optionIds)
		{
			yield break;
		}

		private static IEnumerable<object> getRuleInstances(CompatEngine engine, DiagFormula query, string[] ruleIds)
		{
			yield break;
		}

		/// <summary>
		/// Steps one place back from queryId in the filtered list and wraps around, returning the
		/// query and the page that holds it; a blank queryId gives null with pageIndex -1.
		/// </summary>
		private static DiagFormula getPrevQuery(string queryId, int pageSize, string filterType, string filterText, out int pageIndex)
		{
			pageIndex = -1;
			if (string.IsNullOrWhiteSpace(queryId))
				return null;

			var queries = getFilteredQueries(filterType, filterText).ToArray();

			// With five queries and queryId at position 0, index becomes -1 and wraps to 4, the
			// last query.
			int index = queries.FirstIndexOf(f => queryId.AreEqual(f.Id)) - 1;
			if (index < 0)
				index = queries.Length - 1;
			else if (index >= queries.Length)
				index = 0;

			// Converts the zero-based position into a zero-based page: position 4 with pageSize 2
			// gives ceil(5 / 2) - 1 = 2.
			pageIndex = Convert.ToInt32(Math.Ceiling((double)(index + 1) / pageSize)) - 1;
			return queries.Skip(index).FirstOrDefault();
		}

		private static DiagFormula getNextQuery(string queryId, int pageSize, string filterType, string filterText, out int pageIndex)
		{
			pageIndex = -1;
			if (string.IsNullOrWhiteSpace(queryId))
				return null;

			var queries = getFilteredQueries(filterType, filterText).ToArray();

			// With five queries and queryId at position 4, index becomes 5 and wraps to 0, so Next
			// from the last query returns the first, on page ceil(1 / pageSize) - 1 = 0.
			int index = queries.FirstIndexOf(f => queryId.AreEqual(f.Id)) + 1;
			if (index >= queries.Length)
				index = 0;
			else if (index < 0)
				index = queries.Length - 1;

			pageIndex = Convert.ToInt32(Math.Ceiling((double)(index + 1) / pageSize)) - 1;
			return queries.Skip(index).FirstOrDefault();
		}

		[WebMethod(EnableSession = true)]
		public static object GetQueryList(int pageSize, int pageIndex, string filterType = null, string filterText = null)
		{
			checkPanelAvailability();

			try
			{
				var panelSettings = ExpSettings.Diagnostics.Web.Panels.QueryAnalyzer;
				// A pageSize of zero or less falls back to the page size stored in the panel
				// settings.
				if (pageSize <= 0)
					pageSize = panelSettings.PageSize;

				
				var queryList = getQueries(pageSize, pageIndex, filterType, filterText, out int totalRecordCount, out int lastPageIndex);
				// Rounds up so a partial last page counts: 23 records at 10 per page give 3 pages,
				// and HasMoreRecords is true only for page indexes 0 and 1.
				int totalPageCount = (int) Math.Ceiling((double)totalRecordCount / pageSize);
				// The requested page is kept in the panel settings before the result is built.
				panelSettings.PageIndex = pageIndex;

				return new
				{
					propsPanel_TargetInstancePage = pageIndex,
					propsPanel_RecordsPerPage = pageSize,
					propsPanel_HasMoreRecords = (pageIndex < (totalPageCount - 1)),
					propsPanel_TotalRecordCount = totalRecordCount,
					propsPanel_TotalPageCount = totalPageCount,
					data = queryList,
				};
			}
			catch (Exception ex)
			{
				// The error is logged here and then rethrown wrapped in a general message, with
				// the original kept as the inner exception.
				Renlerio.Common.Utility.Log.WriteException(ex, "An unexpected error occurred in GetQueryList().");
				throw new Exception("Unable to retrieve the queries.", ex);
			}
		}

		private static object getQueries(int pageSize, int pageIndex, string filterType, string filterText, out int totalRecordCount, out int lastPageIndex)
		{
			var queriesOrRuleIds = new List<object>(pageSize);

			var queries = getFilteredQueries(filterType, filterText).ToArray();
			// Pages are zero-based: pageIndex 2 with pageSize 10 skips the first 20 queries and
			// takes at most the next 10.
			var qrPage = queries.Skip(pageIndex * pageSize);

			foreach (var query in qrPage.Take(pageSize))
				queriesOrRuleIds.Add(new
				{
					id = query.Id,
					type = query.Type.ToString(),
					text = query.Text,
				});

			// The total counts every filtered query, not just the ones on the returned page.
			totalRecordCount = queries.Length;
			lastPageIndex = (totalRecordCount / pageSize) - 1;
			return queriesOrRuleIds;
		}

		private static IEnumerable<DiagFormula> getFilteredQueries(string filterTypeString, string filterText)
		{
			yield break;
		}

		/// <summary>
		/// Compares by underlying numeric value, so each QueryFilterType member must share its
		/// number with the matching DiagFormulaType member.
		/// </summary>
		private static bool matchesType(DiagFormulaType formulaType, QueryFilterType filterType)
		{
			return formulaType == (DiagFormulaType)filterType;
		}

		/// <summary>
		/// Matching ignores case and accepts short aliases, for example "L" or "list" for
		/// RuntimeList and "q" for Query; blank or unrecognised text means All.
		/// </summary>
		private static QueryFilterType getFilterType(string filterType)
		{
			if (string.IsNullOrWhiteSpace(filterType))
				return QueryFilterType.All;

			switch (filterType.ToLower())
			{
				case "runtimelist":
				case "list":
				case "l":
					return QueryFilterType.RuntimeList;
				case "query":
				case "q":
					return QueryFilterType.Query;
				default:
					return QueryFilterType.All;
			}
		}


		private static class FormulaPropParser
		{
			/// <summary>
			/// Finds bracketed references such as "[ Color.Name ]" or "[.Price]": an optional
			/// category part of word characters and hyphens, a dot, then a property name, with
			/// spaces allowed inside the brackets.
			/// </summary>
			private static readonly RegEx _propTokenRegex = new RegEx(@"(?'PROPTOKEN'\[\s*[\w-]*?\.\w+\s*\])");
			private static readonly RegEx _regProperty = new Renlerio.RegexLib.WebConfig.RegProperty();

			public static IEnumerable<object> GetFormulaTokens(string formulaText, Selection selection, CompatEngine engine)
			{
				if (string.IsNullOrWhiteSpace(formulaText))
					return null;

				// Lines are split on CRLF only, so a formula that uses bare LF breaks is handled
				// as one line.
				string[] formulaLines = formulaText.Split(new[] { "\r\n" }, StringSplitOptions.None);

				List<List<string>> nlines = new List<List<string>>();

				foreach (var line in formulaLines)
				{
					var ln = new List<string>();
					int startIndex = 0;
					// Splits each line into alternating text and bracket-token segments: "A +
					// [X.Y] * 2" becomes "A + ", "[X.Y]" and " * 2".
					foreach (var match in _propTokenRegex.Matches(line).Cast<Match>())
					{
						int index = match.Index;
						// Skips the empty text segment when a token starts the line or directly
						// follows the previous token.
						if (index > 0 && index > startIndex)
							ln.Add(line.Substring(startIndex, index - startIndex));

						ln.Add(match.Value);

						startIndex = match.Index + match.Length;
					}
					if (startIndex < line.Length)
						ln.Add(line.Substring(startIndex, line.Length - startIndex));

					nlines.Add(ln);
				}

				var formulaTokens = new List<object>();

				foreach (var nline in nlines)
				{
					foreach (var nf in nline)
					{
						// Each segment is tested again with the property regex; matches become
						// property tokens, and a property token that comes back null is dropped
						// rather than shown as text.
						Match mProps = _regProperty.Match(nf);
						if (mProps.Success)
						{
							object ft = getPropertyToken(mProps, selection, engine);
							if (ft != null)
								formulaTokens.Add(ft);
						}
						else
						{
							formulaTokens.Add(new
							{
								type = TokenType.Literal,
								nval = nf
							});
						}
					}

					// Multi-line formulas get a line-break token after every line, the last one
					// included; single-line formulas get none.
					if (formulaLines.Length > 1)
					{
						formulaTokens.Add(new
						{
							type = TokenType.LineBreak,
							nval = string.Empty,
						});
					}
				}

				return formulaTokens;
			}

			private static object getPropertyToken(Match propertyMatch, Selection selection, CompatEngine engine)
			{
				var coi = engine.CategoryOptionInfo;
				string catId = propertyMatch.Groups["CATID"].Value;
				string propId = propertyMatch.Groups["PROPID"].Value;

				string catProp = catId + "." + propId;
				string propertyDisplay = "[" + catProp + "]";
				// Without a selection, the first selection of the referenced category is used so
				// property values can still be read.
				if (selection == null)
				{
					var category = coi.GetCategoryById(catId);
					if (category != null)
						selection = category.EnumSelections().FirstOrDefault();
				}

				// A reference with no category part, such as "[.Price]", takes the category of the
				// selection in use.
				if (string.IsNullOrWhiteSpace(catId) && selection != null)
					catId = selection.Category.Id;

				// The MPC category resolves in three steps: a system property from the property
				// sheet, then a context variable from the user state, and otherwise "#NA" with the
				// Error state.
				if (catId.IsEqualTo("MPC"))
				{
					var isSysProp = Enum.TryParse(propId.ToLowerInvariant(), out SystemProperty sysProp);
					if (isSysProp || propId.IsEqualTo("totalprice"))
					{
						string val = coi.PropSheet.GetSystemProperty(sysProp);
						return new
						{
							catProp,
							propertyDisplay,
							type = TokenType.Property,
							val = @"""" + val + @"""",
							state = FormulaTokenState.Normal,
						};
					}

					var userState = UserState.Get(true);
					if (userState.ConfigContext.TryGetContextVariable(propId, out var pair))
					{
						return new
						{
							catProp,
							propertyDisplay,
							type = TokenType.Property,
							val = @"""" + pair.Item2 + @"""",
							state = FormulaTokenState.Normal,
						};
					}

					return new
					{
						catProp,
						propertyDisplay,
						type = TokenType.Property,
						val = "#NA",
						state = FormulaTokenState.Error,
					};
				}

				// References to ALL_CATEGORIES return fixed placeholder text instead of a value.
				if (catId.IsEqualTo("ALL_CATEGORIES"))
				{
					return new
					{
						catProp,
						propertyDisplay,
						type = TokenType.Property,
						val = "Not Yet Implemented",
						state = FormulaTokenState.Normal,
					};
				}

				// No property is looked up when the category is still blank; getCatPropTokens then
				// reports "#NA" with the Error state.
				UserProperty prop = string.IsNullOrWhiteSpace(catId) ? null : coi.GetProperty(catId, propId);
				return getCatPropTokens(prop, engine, selection, catId, propId, propertyDisplay, catProp);
			}

			/// <summary>
			/// Returns null when the engine has no category option info, and GetFormulaTokens drops
			/// such a token.
			/// </summary>
			private static object getCatPropTokens(UserProperty prop, CompatEngine engine, Selection selection, string catId, string propId, string propertyDisplay, string catProp)
			{
				var coi = engine.CategoryOptionInfo;
				if (coi == null)
					return null;

				string propVal = "#NA";
				// The value is read only when both a selection and a property are known; otherwise
				// "#NA" is shown.
				object val = selection == null || prop == null ? propVal : engine.GetPropValue(selection, prop.Row);

				if (propertyDisplay == null)
					propertyDisplay = catId + "." + propId;

				// The value is HTML-encoded, and string-typed properties are wrapped in double
				// quotes so they read as string literals in the formula.
				string htmlEncodedVal = HttpUtility.HtmlEncode(val.ToString());

				htmlEncodedVal = (prop != null && prop.DataType == PropertyDataType.String)
					? @"""" + htmlEncodedVal + @""""
					: htmlEncodedVal;

				return new
				{
					catProp,
					coi = catId + "." + propId,
					propertyDisplay,
					clientId = prop == null ? propVal : prop.ClientId,
					type = TokenType.Property,
					val = htmlEncodedVal,
					state = getPropertyState(coi, prop),
					catId,
					label = prop == null ? propVal : prop.Label,
				};
			}

			private static FormulaTokenState getPropertyState(IUserCategoryOptionInfo coi, UserProperty prop)
			{
				if (prop == null)
					return FormulaTokenState.Error;

				// The error flag is checked first, so an erroring property shows as Error even
				// when it is also hidden or read-only.
				if ((bool)coi.PropSheet.GetPropData(PropData.IsError, prop.Row))
					return FormulaTokenState.Error;
				if (coi.PropSheet.IsHidden(prop.Row))
					return FormulaTokenState.Hidden;
				if (coi.PropSheet.IsReadOnly(prop.Row))
					return FormulaTokenState.ReadOnly;

				return FormulaTokenState.Normal;
			}
		}
	}

	/// <summary>
	/// Holds a value of any type together with a sequence number, which defaults to 0.
	/// </summary>
	internal sealed class InspectVal<T>
	{
		public InspectVal(T val, int seqNo = 0)
		{
			this.val = val;
			this.seqNo = seqNo;
		}

		public InspectVal()
		{
		}

		public T val { get; set; }
		public int seqNo { get; set; }
	}
}
