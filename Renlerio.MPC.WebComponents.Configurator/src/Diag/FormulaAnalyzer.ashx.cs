using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Services;
using Renlerio.CalcEngine.Formulas;
using Renlerio.CalcEngine.Formulas.Parsing;
using Renlerio.Common.Configuration.Settings;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Rules;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;
using Renlerio.MPC.WebComponents.Configurator.Handlers;
using Renlerio.RegexLib.WebConfig;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Microsoft.Extensions.DependencyInjection;

namespace Renlerio.MPC.WebComponents.Configurator.Diag {
	/// <summary>
	/// Anaylyzes a calc engine formula at runtime using the last initialized engine
	/// </summary>
	/// <remarks>
	/// Since this object stores its state (sort and filter properties of the Formula Analyzer panel)
	/// in the system configuration, its threadsafey is limited by the obj lock of the configuration class.</remarks>
	public class FormulaAnalyzer : ConfigPageBase {

		#region Constants

		public enum FormulaFilterType {
			All = 0,
			Boolean = 1,
			Number = 2,
			Text = 3
		}

		public enum FormulaTokenState {
			Normal = 0,
			Error = 1,
			Hidden = 2,
			ReadOnly = 3,
		}

		public enum FormulaNavigationType {
			None = 0,
			Next = 1,
			Prev = 2,
			Search = 3
		}

		internal static class TokenType {
			public const string Literal = "Literal";
			public const string Property = "Property";
			public const string LineBreak = "LB";
		}	// End of class

		private static class FormulaPropParser {
			private static readonly Regex _propTokenRegex = new Regex(@"(?'PROPTOKEN'\[\s*[\w-]*?\.\w+\s*\])");
			private static readonly Regex _regProperty = new RegProperty();
			/// <summary>
			/// Splits formula text into literal, property and line-break tokens for display,
			/// together with each property's current value. Returns null for blank text.
			/// </summary>
			public static IEnumerable<dynamic> GetFormulaTokens(string formulaText, ISelection selection, CompatEngine engine) {
				if (string.IsNullOrWhiteSpace(formulaText))
					return null;
				// Only CRLF separates lines. A formula using bare LF stays one line, and its LF
				// characters stay inside the literal tokens.
				var lines = formulaText.Split(new string[] { "\r\n" }, StringSplitOptions.None);
				var tokensByLine = new List<Collection<string>>();
				foreach (var line in lines) {
					var tokensForLine = new Collection<string>();
					var startIdx = 0;
					var propertyMatches = _propTokenRegex.Matches(line);
					foreach (Match propertyMatch in propertyMatches) {
						var propertyMatchIdx = propertyMatch.Index;
						// Emits the literal text between the previous property token and this one.
						// A match at the line start, or directly after the previous match, adds no
						// empty literal.
						if (propertyMatchIdx > 0 && propertyMatchIdx > startIdx) {
							tokensForLine.Add(line.Substring(startIdx, propertyMatchIdx - startIdx));
						}
						tokensForLine.Add(propertyMatch.Value);
						startIdx = (propertyMatch.Index + propertyMatch.Length);
					}
					// Any trailing remainder after the last property token, even a single
					// character (for example a closing parenthesis), is added as a literal
					// token.
					if (startIdx < line.Length)
						tokensForLine.Add(line.Substring(startIdx, line.Length - startIdx));
					tokensByLine.Add(tokensForLine);
				}
				var result = new List<dynamic>();
				foreach (var tokensForLine in tokensByLine) {
					foreach (var token in tokensForLine) {
						// Each token is matched again with RegProperty to pull out the CATID and
						// PROPID groups. Tokens that do not match stay literals.
						var propertyMatch = _regProperty.Match(token);
						if (propertyMatch.Success) {
							var propToken = getPropertyToken(propertyMatch, selection, engine);
							// A null property token is dropped, so the token stream can skip a
							// property that is present in the text.
							if (propToken != null)
								result.Add(propToken);
							continue;
						}
						result.Add(new {
							type = TokenType.Literal,
							text = token
						});
					}
					// Adds a line break after every line, including the last, but only when the
					// text has more than one line. A single-line formula gets no break token.
					if (lines.Length > 1)
						result.Add(new {
							type = TokenType.LineBreak,
							text = ""
						});
				}
				return result;
			}

			/// <summary>
			/// Parses and reformats property text into html for property/propset tokens
			/// </summary>
			/// <returns></returns>
			private static dynamic getPropertyToken(Match propertyMatch, ISelection selection, CompatEngine engine) {
				var ucoi = engine.CategoryOptionInfo;
				var catId = propertyMatch.Groups["CATID"].Value;
				var propId = propertyMatch.Groups["PROPID"].Value;
				var catProp = catId + "." + propId;
				var propertyDisplay = "[" + catProp + "]";
				// Use first code block selection if catid is null
				if (selection == null && !string.IsNullOrWhiteSpace(catId)) {
					var category = ucoi.GetCategoryById(catId);
					if (category != null) {
						selection = category.EnumSelections().OrderBy(x => x.Col).FirstOrDefault();
					}
				}
				// Tries to get the category because it could be null
				// if no category was declared and the property is from a code block
				if (string.IsNullOrWhiteSpace(catId) && selection != null) {
					catId = selection.Category.Id;
				}
				var propValue = PropertyValuesHelper.GetPropertyValue(catId, propId, engine, selection, true);
				// MPC properties are not looked up in the category option info. Their state
				// depends only on whether the value equals the NotAvailable marker text.
				if (catId.IsEqualTo("MPC")) {
					return new {
						catProp,
						propertyDisplay,
						type = "Property",
						propValue,
						state = propValue == $"{PropSheetCalcError.NotAvailable}" ? FormulaTokenState.Error : FormulaTokenState.Normal
					};
				}
				var prop = !string.IsNullOrWhiteSpace(catId) ? ucoi.GetProperty(catId, propId) : null;
				return getCatPropTokens(prop, engine, selection, catId, propId, propertyDisplay, catProp);
			}

			private static dynamic getCatPropTokens(UserProperty prop, CompatEngine engine,
				ISelection selection, string catId, string propId,
				string propertyDisplay, string catProp) {
				var ucoi = engine.CategoryOptionInfo;
				if (ucoi == null) return null;
				var notAvailable = $"{PropSheetCalcError.NotAvailable}";
				var propValue = PropertyValuesHelper.GetPropertyValue(catId, propId, engine, selection, true);
				return new {
					prop = catProp,
					catProp,
					propertyDisplay = propertyDisplay ?? catProp,
					clientId = prop?.ClientId ?? notAvailable,
					type = "Property",
					propValue,
					state = getPropertyState(ucoi, prop),
					catId,
					label = prop?.Label ?? notAvailable
				};
			}

			private static FormulaTokenState getPropertyState(IUserCategoryOptionInfo ucoi, UserProperty prop) {
				if (prop == null)
					return FormulaTokenState.Error;
				// Checked in a fixed priority: Error, then Hidden, then ReadOnly. A row that is
				// both hidden and in error reports Error.
				if ((bool)ucoi.PropSheet.GetPropData(PropData.IsError, prop.Row))
					return FormulaTokenState.Error;
				if (ucoi.PropSheet.IsHidden(prop.Row))
					return FormulaTokenState.Hidden;
				if (ucoi.PropSheet.IsReadOnly(prop.Row))
					return FormulaTokenState.ReadOnly;
				return FormulaTokenState.Normal;
			}
		}

		public static class FormulaInstanceType {
			public const string Option = "O";
			public const string Selection = "S";
			public const string Rule = "R";
		}
		#endregion

		/// <summary>
		/// Bounds recursion in getFormulaNodeRecursive.
		/// </summary>
		const int MaxTreeDepth = 200;

		#region Methods
		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			checkPanelAvailability();
		}

		private static void checkPanelAvailability() {

			DiagPanelHelper.ValidatePanelAvailability(
				HttpContext.Current.Response
				, ExpSettings.Diagnostics.Web.Panels.Configuration
				, true
			);
		}
		#endregion

		/// <summary>
		/// Sets the apply filter value.
		/// </summary>
		/// <param name="value">The value.</param>
		[WebMethod(true)]
		public static void SetApplyFilter(bool value) {
			// Every web method checks panel availability again, because a page method can be
			// called without OnInit ever running.
			checkPanelAvailability();

			var panelSettings = ExpSettings.Diagnostics.Web.Panels.FormulaAnalyzer;
			panelSettings.ApplyFilter = value;
		}

		/// <summary>
		/// Sets the formula type filter value.
		/// </summary>
		/// <param name="value">Formula type filter value to use to set.</param>
		[WebMethod(true)]
		public static void SetFormulaTypeFilter(string value) {
			checkPanelAvailability();

			var panelSettings = ExpSettings.Diagnostics.Web.Panels.FormulaAnalyzer;
			panelSettings.FormulaTypeFilter = value;
		}

		/// <summary>
		/// Sets the formula id filter value.
		/// </summary>
		/// <param name="value">Formula id filter value to use to set.</param>
		[WebMethod(true)]
		public static void SetFormulaFilter(string value) {
			checkPanelAvailability();

			var panelSettings = ExpSettings.Diagnostics.Web.Panels.FormulaAnalyzer;
			panelSettings.FormulaFilter = value;
		}

		/// <summary>
		/// Sets the usage list apply filter value.
		/// </summary>
		/// <param name="value">Usage apply filter value to set.</param>
		[WebMethod(true)]
		public static void SetApplyUsageFilter(bool value) {
			checkPanelAvailability();
			var panelSettings = ExpSettings.Diagnostics.Web.Panels.FormulaAnalyzer;
			panelSettings.ApplyUsageFilter = value;
		}

		/// <summary>
		/// Sets the usage list formula type filter value.
		/// </summary>
		/// <param name="value">Usage formula type filter value to set.</param>
		[WebMethod(true)]
		public static void SetUsageFormulaTypeFilter(string value) {
			checkPanelAvailability();
			var panelSettings = ExpSettings.Diagnostics.Web.Panels.FormulaAnalyzer;
			panelSettings.UsageFormulaTypeFilter = value;
		}

		/// <summary>
		/// Sets the usage list formula id filter value.
		/// </summary>
		/// <param name="value">Usage formula id filter value to set.</param>
		[WebMethod(true)]
		public static void SetUsageFormulaFilter(string value) {
			checkPanelAvailability();
			var panelSettings = ExpSettings.Diagnostics.Web.Panels.FormulaAnalyzer;
			panelSettings.UsageFormulaFilter = value;
		}

		/// <summary>
		/// Sets the selected view value.
		/// </summary>
		/// <param name="value">Selected view (Usage, Normal etc.) to set.</param>
		[WebMethod(true)]
		public static void SetSelectedView(string value) {
			checkPanelAvailability();
			var panelSettings = ExpSettings.Diagnostics.Web.Panels.FormulaAnalyzer;
			panelSettings.SelectedView = value;
		}

		#region Static Web Methods
		[WebMethod(true)]
		public static dynamic GetFormulaList(int pageSize, int pageIndex, string filterType = null, string filterText = null) {
			checkPanelAvailability();
			try {
				var panelSettings = ExpSettings.Diagnostics.Web.Panels.FormulaAnalyzer;
				if (pageSize <= 0) {
					pageSize = panelSettings.PageSize;
				}
				var listResult = getFormulas(pageSize
					, pageIndex, filterType, filterText
					, out int total
					, out int lastPageIndex);
				// Total pages are rounded up. For example, 45 formulas at pageSize 20 give 3
				// pages, and hasMoreData is true for page indexes 0 and 1.
				var totalPages = (int)Math.Ceiling(((double)total / pageSize));
				// The requested page index is saved to the panel settings in the configuration
				// whether or not that page holds any rows.
				panelSettings.PageIndex = pageIndex;
				var engine = UserState.Util.GetEngineDirect(null);
				return new {
					pageIndex,
					pageSize,
					hasMoreData = pageIndex < totalPages - 1,
					total,
					totalPages,
					result = listResult,
					optionCount = engine.CategoryOptionInfo?.EnumSelections().Count()
				};
			} catch (Exception ex) {
				Log.WriteException(ex, "An unexpected error occurred in GetFormulaList().");
				throw new Exception("Unable to retrieve the formulas.", ex);
			}
		}

		[WebMethod(true)]
		public static dynamic GetFormulaUsageList(int pageSize, int pageIndex, string filterType = null, string filterText = null) {
			checkPanelAvailability();
			try {
				var panelSettings = ExpSettings.Diagnostics.Web.Panels.FormulaAnalyzer;
				if (pageSize <= 0) {
					pageSize = panelSettings.PageSize;
				}
				var listResult = getFormulaUsages(pageSize
					, pageIndex, filterType, filterText
					, out int total
					, out int lastPageIndex);
				var totalPages = (int)Math.Ceiling(((double)total / pageSize));
				panelSettings.UsagePageIndex = pageIndex;
				var engine = UserState.Util.GetEngineDirect(null);
				return new {
					pageIndex,
					pageSize,
					hasMoreData = pageIndex < totalPages - 1,
					total,
					totalPages,
					result = listResult,
					optionCount = engine.CategoryOptionInfo?.EnumSelections().Count()
				};
			} catch (Exception ex) {
				Log.WriteException(ex, "An unexpected error occurred in GetFormulaUsageList().");
				throw new Exception("Unable to retrieve the formulas.", ex);
			}
		}

		/// <summary>
		/// Given the formulaId, returns the formula tree with selection instances for UI.
		/// </summary>
		/// <param name="formulaId">Usage id or formula id</param>
		/// <returns></returns>
		[WebMethod(true)]
		public static dynamic GetFormulaTree(string formulaId) {
			checkPanelAvailability();
			var formulas = MasterCacheUtil.GetFormulas(UserState.Util.GetEngineDirect(null).Model);
			var formula = formulas.FirstOrDefault(f => string.Equals(f.Id, formulaId, StringComparison.OrdinalIgnoreCase));

			if (formula == null) {
				// This formula is built on the client and not stored in the model, so it is only
				// found through this id comparison.
				if (string.Equals(formulaId, DiagFormula.ExtPriceFormula.Id, StringComparison.OrdinalIgnoreCase)) {
					// Extend price construct is created at the JS level, it does not exist in the model as "CONSTRUCT_EXTPRICE",
					// but instead an expanded text statement with the same anme
					formula = DiagFormula.ExtPriceFormula;
				} else {
					return new {
						id = formulaId,
						isError = true,
						errorMessage = String.Concat("Formula \"", formulaId, "\" not found. Please refresh the panel and try again.")
					};
				}
			}
			var dataTree = parseFormulaTree(formula.Text);

			return new {
				id = formula.Id,
				type = formula.Type.ToString(),
				text = formula.Text,
				tree = dataTree
			};
		}

		/// <summary>
		/// Method explicitly used by Anaylze Formula tree navigation for fully parsed trees.
		/// </summary>
		/// <param name="formulaText">Formula text to parse for nodes</param>
		private static dynamic parseFormulaTree(string formulaText) {
			var parser = MasterServiceProvider.Current.GetRequiredService<IFormulaParser>();
			var tree = parser.Parse(formulaText);
			var rootNode = getFormulaNodeRecursive(tree.Root);
			return new { root = rootNode };
		}

		/// <summary>
		/// Recursion stops past MaxTreeDepth, and that subtree becomes a null entry in the parent's
		/// children list, so deeply nested formulas come back cut short rather than overflowing the
		/// stack.
		/// </summary>
		private static Dictionary<string, dynamic> getFormulaNodeRecursive(FormulaNode formulaNode, int depth = 0) {
			if (depth > MaxTreeDepth)
				return null;
			var dictionary = new Dictionary<string, dynamic> {
				["token"] = formulaNode.Token,
				["nodeType"] = $"{formulaNode.NodeType}"
			};
			if (formulaNode.IsAggregateFunction) {
				dictionary["isAggregate"] = formulaNode.IsAggregateFunction;
			}
			if (formulaNode.ValueType != null) {
				dictionary["valueType"] = formulaNode.ValueType.Name;
			}
			if (formulaNode.Children != null) {
				dictionary["children"] = formulaNode.Children
				.Select((c) => getFormulaNodeRecursive(c, depth + 1))
				.ToList();
			}
			return dictionary;
		}

		/// <summary>
		/// Gets the actual formula text supplied in user data relative to the supplied usage.
		/// </summary>
		/// <param name="formulaId">Formula id</param>
		/// <param name="pageSize">Size of result set</param>
		/// <param name="filterType">Type of filter to use to filter the list</param>
		/// <param name="filterText">Filter text to filter on usage instances</param>
		/// <param name="navType">Navigation type</param>
		[WebMethod(true)]
		public static dynamic AnalyzeFormula(string formulaId, int pageSize, bool isUsage = false, string filterType = "All", string filterText = "", FormulaNavigationType navType = FormulaNavigationType.None) {
			checkPanelAvailability();
			DiagFormula formula;
			// -2 is a sentinel meaning "no navigation happened". It is returned as a null
			// pageIndex. The navigation helpers set -1 when they bail out, and that value is
			// passed back to the client as it is.
			var pageIndex = -2;
			switch (navType) {
				case FormulaNavigationType.Next:
					formula = getNextFormula(formulaId, pageSize, isUsage, filterType, filterText, out pageIndex);
					break;
				case FormulaNavigationType.Prev:
					formula = getPrevFormula(formulaId, pageSize, isUsage, filterType, filterText, out pageIndex);
					break;
				default:
					formula = isUsage
						? getFormulaUsage(formulaId)
						: MasterCacheUtil.GetFormula(UserState.Util.GetEngineDirect(null).Model, formulaId);
					break;
			}
			if (formula == null) {
				return new {
					id = formulaId,
					isError = true,
					errorMessage = $"Formula or usage not found. Please refresh the panel and try again." + ((navType != FormulaNavigationType.None) ? $" Navigation: {navType}" : string.Empty),
				};
			}

			var usage = formula as DiagFormulaUsage;
			var engine = UserState.Util.GetEngineDirect(null);
			return new {
				id = formula.Id,
				usage = usage?.UsageDisplay,
				clientId = usage?.ClientId,
				type = formula.Type.ToString(),
				text = formula.Text,
				pageIndex = pageIndex < -1 ? default(int?) : pageIndex,
				instances = getFormulaInstances(formula.Id),
				optionCount = engine.CategoryOptionInfo?.EnumSelections().Count()
			};
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Formulas
		/// </summary>
		/// <param name="formulaId"></param>
		/// <returns></returns>
		private static DiagFormulaUsage getFormulaUsage(string formulaId) {
			// Since we are finding a "usage", filter on the current selections
			// in this case we don't care if the client has "all" selected
			var usages = getFilteredFormulaUsages(null, null);
			foreach (var fUsage in usages) {
				if (formulaId.AreEqual(fUsage.UsageDisplay)){
					return fUsage;
				}
			}
			return null;
		}

		private static IEnumerable<dynamic> getFormulaInstances(string formulaId) {
			var allInstances = new List<dynamic>();
			var engine = UserState.Util.GetEngineDirect(null);
			var formula = MasterCacheUtil.GetFormula(engine.Model, formulaId);
			var optionIds = MasterCacheUtil.GetFormulaOptionIds(engine.Model, formulaId);
			var ruleIds = MasterCacheUtil.GetFormulaRuleIds(engine.Model, formulaId);
			if (optionIds != null) {
				allInstances.AddRange(getOptionInstances(engine, formula, optionIds.ToArray()));
			}
			if (ruleIds != null) {
				allInstances.AddRange(getRuleInstances(engine, formula, ruleIds.ToArray()));
			}
			return allInstances;
		}

		private static IEnumerable<dynamic> getOptionInstances(CompatEngine engine, DiagFormula formula, string[] optionIds) {
			if (engine == null) throw new ArgumentNullException(nameof(engine));
			if (formula == null) yield break;
			if (optionIds == null) yield break;
			// Since getFormulaInstances returns a flat list, we don't want to list each
			// non-selected instance for code blocks. The "Filter/apply filter" on/off for optin-only
			// will implicity cause the engine to evaluate the formula anyway.
			// This is specifically used for the "implicit" option of a formula usage.
			bool includeNonSelectedOptions = false; 
			// We group to allow First Time Reset Optionss AFTER the first non-frt option in a category code block
			var instanceGroups = optionIds.Select(id => engine.CategoryOptionInfo.GetOptionById(id))
				.Where((opt) => opt != null)
				.OrderBy(opt => opt.Category.SeqNo)
				.ThenBy(opt => opt.SeqNo)
				.GroupBy(opt => opt.Category);
			foreach (var categoryOrderedByOption in instanceGroups) {
				foreach (var opt in categoryOrderedByOption) {
					if (opt == null) continue;
					if (opt.SelCount > 0) {
						// We generate an opt and selection id to differentiate duplicate id (multi-sel)
						int nextIdx = 0;
						foreach (ISelection sel in opt.EnumSelections()) {
							// Get prop
							var propId = MasterCacheUtil.GetFormulaPropIds(engine.Model, formula.Id, opt.Id).FirstOrDefault();
							yield return new {
								id = opt.Id,
								catId = opt.Category.Id,
								label = opt.Description,
								catLabel = opt.Category.Description,
								sel = ++nextIdx,
								selId = sel.ClientId,
								optId = opt.Id,
								instanceType = FormulaInstanceType.Selection,
								value = PropertyValuesHelper.GetPropertyValue(opt.Category.Id, propId, engine, sel, true),
								hasValue = true,
								multiSel = (opt.SelCount > 1),
								formulaTokens = FormulaPropParser.GetFormulaTokens(formula.Text, sel, engine)
							};
						}
					} else {
						// includeNonSelectedOptions is a fixed false, so options with no
						// selections are never emitted.
						if (includeNonSelectedOptions) {
							yield return new {
								id = opt.Id,
								catId = opt.Category.Id,
								label = opt.Description,
								catLabel = opt.Category.Description,
								sel = 0,
								selId = opt.ClientId,
								optId = opt.Id,
								instanceType = FormulaInstanceType.Option,
								value = "Not selected",
								hasValue = false,
								multiSel = false,
								formulaTokens = (object[])null
							};
						}
					}
				}
			}
		}

		private static IEnumerable<dynamic> getRuleInstances(CompatEngine engine, DiagFormula formula, string[] ruleIds) {
			if (engine == null) throw new ArgumentNullException(nameof(engine));
			if (formula == null) yield break;
			if (ruleIds == null) yield break;
			foreach (var ruleId in ruleIds) {
				// Each rule's formula component is matched by Id. When a rule has no such
				// component, optId becomes "False" and value becomes null.
				var rule = engine.ResolveRuleById(ruleId);
				var ruleFormula = rule.EnumRuleComponents()
					.OfType<RuleFormula>()
					.FirstOrDefault(rf => rf.Id == formula.Id);
				yield return new {
					id = (string)null,
					catId = (string)null,
					label = (string)null,
					catLabel = (string)null,
					sel = 0,
					selId = ruleId,
					instanceType = FormulaInstanceType.Rule,
					optId = ruleFormula?.EvaluateState().ToString() ?? "False",
					value = ruleFormula?.EvaluateState() ?? null,
					hasValue = false,
					formulaTokens = FormulaPropParser.GetFormulaTokens(formula.Text, null, engine)
				};
			}
		}

		private static DiagFormula getPrevFormula(string formulaId, int pageSize,
			bool isUsage, string filterType, string filterText, out int pageIndex) {
			pageIndex = -1;
			if (string.IsNullOrWhiteSpace(formulaId))
				return null;
			// We get the result sets according to the list type and filter/text
			// We take the result array and get the index of our formula, then
			// subtract 1, take the new Nth item and return it for usage, then
			// set the next page index for pagination update.
			DiagFormula[] result = isUsage ?
				getFilteredFormulaUsages(filterType, filterText).ToArray() :
				getFilteredFormulas(filterType, filterText).ToArray();
			// An id that is absent gives -1 - 1 = -2, which wraps to the last item below. A match
			// on the first item gives -1, which also wraps to the last item.
			var prevIdx = result.FirstIndexOf((f) => {
				var usageFound = f as DiagFormulaUsage;
				if (usageFound != null) {
					return formulaId.AreEqual(usageFound.UsageDisplay);
				}
				return formulaId.AreEqual(f.Id);
			}) - 1;
			// On an empty result both checks leave prevIdx at -1 or 0, and
			// Skip(...).FirstOrDefault() returns null, which the caller reports as not found.
			if (prevIdx < 0)
				prevIdx = result.Length - 1; // move to the end of the list
			if (prevIdx >= result.Length)
				prevIdx = 0; // move to the beginning of the list
			// Maps the zero-based list position to a zero-based page. With pageSize 10, position 0
			// gives page 0, position 9 gives page 0 and position 10 gives page 1. A pageSize of
			// zero makes the division infinite, so callers must pass a positive page size.
			pageIndex = Convert.ToInt32(Math.Ceiling((prevIdx + 1d) / pageSize)) - 1;
			return result.Skip(prevIdx).FirstOrDefault();
		}

		private static DiagFormula getNextFormula(string formulaId, int pageSize,
			bool isUsage, string filterType, string filterText, out int pageIndex) {
			pageIndex = -1;
			if (string.IsNullOrWhiteSpace(formulaId))
				return null;
			// We get the result sets according to the list type and filter/text
			// We take the result array and get the index of our formula, then
			// add 1, take the new Nth item and return it for usage, then
			// set the next page index for pagination update.
			DiagFormula[] result = isUsage ?
				getFilteredFormulaUsages(filterType, filterText).ToArray() :
				getFilteredFormulas(filterType, filterText).ToArray();
			// FirstIndexOf yields -1 when the id is absent, so nextIdx becomes 0 and navigation
			// restarts at the first item. Usages are matched on UsageDisplay because several
			// expanded usages can share one formula Id.
			var nextIdx = result.FirstIndexOf((f) => {
				var usageFound = f as DiagFormulaUsage;
				if (usageFound != null) {
					return formulaId.AreEqual(usageFound.UsageDisplay);
				}
				return formulaId.AreEqual(f.Id);
			}) + 1;
			// If not found by id, move to top
			if (nextIdx >= result.Length)
				nextIdx = 0;
			if (nextIdx < 0)
				nextIdx = result.Length - 1; // move to the end of the list
			// Same position-to-page mapping as the previous-item navigation. With pageSize 25,
			// position 24 gives page 0 and position 25 gives page 1.
			pageIndex = Convert.ToInt32(Math.Ceiling((nextIdx + 1d) / pageSize)) - 1;
			return result.Skip(nextIdx).FirstOrDefault();
		}


		/// <summary>
		/// Returns the count and usage result set according to the supplied params
		/// </summary>
		/// <param name="pageSize"></param>
		/// <param name="pageIndex"></param>
		/// <param name="filterType"></param>
		/// <param name="filterText"></param>
		/// <param name="totalRecordCount"></param>
		/// <param name="lastPageIndex"></param>
		/// <returns></returns>
		private static dynamic getFormulaUsages(int pageSize, int pageIndex,
			string filterType, string filterText, out int totalRecordCount, out int lastPageIndex) {
			var sortedResults = new List<dynamic>(pageSize);
			DiagFormulaUsage[] sortedFormulas = getFilteredFormulaUsages(filterType, filterText).ToArray();
			// Get the paged result set
			var result = sortedFormulas.Skip(pageIndex * pageSize).Take(pageSize);
			foreach (DiagFormulaUsage usage in result) {
				sortedResults.Add(new {
					usage = usage.UsageDisplay,
					cat = usage.CatId,
					opt = usage.OptionId,
					prop = usage.PropId,
					clientId = usage.ClientId,
					instNum = usage.InstanceId,
					id = usage.Id,
					type = usage.Type.ToString(),
					value = usage.Value,
					text = usage.Text
				});
			}
			totalRecordCount = sortedFormulas.Length;
			// Integer division. For example, 45 rows at size 20 give 1, while the real last page
			// index is 2, so this is exact only when total is a multiple of pageSize.
			lastPageIndex = totalRecordCount / pageSize - 1;
			return sortedResults;
		}

		/// <summary>
		/// Gets the filtered and sorted usages of formulas from the last initialized calc engine
		/// </summary>
		/// <returns></returns>
		private static IEnumerable<DiagFormulaUsage> getFilteredFormulaUsages(string filterTypeString, string filterText) {
			FormulaFilterType typeFilter = getFilterType(filterTypeString);
			var engine = UserState.Util.GetEngineDirect(null);
			IEnumerable<DiagFormulaUsage> usages = MasterCacheUtil.GetFormulaUsages(engine.Model);

			// filter out returns we couldn't resolve, and selections that don't have
			// sel count (user didn't select these options)
			usages = usages.Where(fu => {
				return engine.CategoryOptionInfo?.GetOptionById(fu.OptionId)?.SelCount > 0;
			});

			// Only the type filter is applied here. The text filter is deferred until after
			// expansion, because it matches UsageDisplay, which is per selection.
			if (string.IsNullOrWhiteSpace(filterText) == false || typeFilter != FormulaFilterType.All) {
				if (typeFilter != FormulaFilterType.All) {
					usages = usages.Where(df => matchesType(df.Type, typeFilter));
				}
			}

			usages = usages.OrderBy(f => f.UsageDisplay);
			var expanded = new List<DiagFormulaUsage>();

			foreach (var fu in usages) {
				int selNum = 1;
				var opt = engine.CategoryOptionInfo.GetOptionById(fu.OptionId);
				// Each selection of an option becomes its own usage. The number is 0 for a single
				// selection and 1, 2, … when the option is multi-selected.
				foreach (var order in opt.EnumSelections()) {
					expanded.Add(fu.GetUsage(order, opt.SelCount > 1 ? selNum++ : 0, PropertyValuesHelper.GetPropertyValue(fu.CatId, fu.PropId, engine, order, true)));
				}
			}


			// Since the "expanded" list now contains multiple usages/counts 
			// for codeblock formulaas, reapply the filter to also filter
			// out those instances that don't match.
			if (!string.IsNullOrWhiteSpace(filterText)) {
				var filterRegex = WildcardFilterHelper.GetFilterRegex(filterText);
				// Tried a second time with "( " and " )" collapsed, so that a filter written
				// without padding still matches padded display text.
				return expanded.Where(df => filterRegex.IsMatch(df.UsageDisplay) || 
					// Parens often have space padding to cover precedence so we
					// clean it on possible filter reject
					filterRegex.IsMatch($"{df.UsageDisplay}".Replace("( ", "(").Replace(" )",")")));
			}
			return expanded;
		}

		/// <summary>
		/// Returns the count and parsed formula result set according to the supplied params
		/// </summary>
		/// <param name="pageSize"></param>
		/// <param name="pageIndex"></param>
		/// <param name="filterType"></param>
		/// <param name="filterText"></param>
		/// <param name="totalRecordCount"></param>
		/// <param name="lastPageIndex"></param>
		/// <returns></returns>
		private static dynamic getFormulas(int pageSize, int pageIndex,
			string filterType, string filterText, out int totalRecordCount, out int lastPageIndex) {
			var sortedResults = new List<dynamic>(pageSize);
			DiagFormula[] sortedFormulas = getFilteredFormulas(filterType, filterText).ToArray();
			// Get the paged result set
			var result = sortedFormulas.Skip(pageIndex * pageSize).Take(pageSize);
			foreach (DiagFormula formula in result) {
				sortedResults.Add(new {
					formula = formula.Id,
					type = formula.Type.ToString(),
					text = formula.Text
				});
			}
			totalRecordCount = sortedFormulas.Length;
			lastPageIndex = totalRecordCount / pageSize - 1;
			return sortedResults;
		}

		/// <summary>
		/// Gets the filtered and sorted formulas from the last initialized calc engine
		/// </summary>
		/// <returns></returns>
		private static IEnumerable<DiagFormula> getFilteredFormulas(string filterTypeString, string filterText) {
			FormulaFilterType typeFilter = getFilterType(filterTypeString);
			var engine = UserState.Util.GetEngineDirect(null);
			// Get the unfiltered formulas from cache if available or from the engine to sort and filter
			IEnumerable<DiagFormula> filteredFormulas = MasterCacheUtil.GetFormulas(engine.Model);

			// Here the text filter matches only the formula Id, and is applied before sorting. An
			// empty filter with type All returns every formula.
			if (!string.IsNullOrWhiteSpace(filterText) || typeFilter != FormulaFilterType.All) {
				if (typeFilter != FormulaFilterType.All) {
					filteredFormulas = filteredFormulas.Where(df => matchesType(df.Type, typeFilter));
				}
				if (!string.IsNullOrWhiteSpace(filterText)) {
					var filterRegex = WildcardFilterHelper.GetFilterRegex(filterText);
					filteredFormulas = filteredFormulas.Where(df => filterRegex.IsMatch(df.Id));
				}
			}
			
			return filteredFormulas.OrderBy(f => f.Id);
		}

		private static bool matchesType(DiagFormulaType formulaType, FormulaFilterType filterType) {
			// Relies on FormulaFilterType values 1 to 3 matching DiagFormulaType values one to
			// one. All (0) is never passed here.
			return formulaType == (DiagFormulaType)filterType;
		}

		private static FormulaFilterType getFilterType(string filterType) {
			if (string.IsNullOrWhiteSpace(filterType))
				return FormulaFilterType.All;
			// Matching is case-insensitive and accepts short aliases. Any unknown string falls
			// back to All, which applies no type filter.
			switch (filterType.ToLower()) {
				case "text":
				case "t":
					return FormulaFilterType.Text;
				case "number":
				case "n":
					return FormulaFilterType.Number;
				case "boolean":
				case "bool":
				case "b":
					return FormulaFilterType.Boolean;
				default:
					return FormulaFilterType.All;
			}
		}

		#endregion
	}

}
