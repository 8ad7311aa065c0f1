/*
 * Serves a diagnostics panel that lists the configuration engine's rules, breaks one rule into
 * display tokens and turns its parsed premise into a graph tree. Every static web method first
 * runs the panel availability check, and the setters store panel options in the RuleAnalyzer
 * diagnostics settings, where the rule filter is read back when rules are listed. GetRuleList
 * builds a page of top-level rules, sorted by Id, with their sub-rules grouped under them.
 * AnalyzeRule and GetRuleGraphTree resolve one rule by id, search or next/previous navigation,
 * then build either premise and conclusion token sections or a tree of numbered nodes from the
 * rule's evaluation tree.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Rules;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using System.Web.Services;
using System.Text.RegularExpressions;
using System.Web;
using Renlerio.RegexLib.Common;
using Renlerio.RegexLib.WebConfig;
using BPBoolParser = Renlerio.MPC.Common.BoolExprParser;
using System.Collections;
using Renlerio.MPC.Common.Utility;
using Renlerio.MPC.Common.BoolExprParser.Visitors;
using Renlerio.MPC.Common.Web;
using Renlerio.MPC.WebComponents.Configurator.Handlers;

namespace Renlerio.MPC.WebComponents.Configurator.Diag
{
    /// <summary>
    /// Page whose server-side work is all in static page methods; the instance only runs the
    /// availability check during initialization.
    /// </summary>
    public class RuleAnalyzer : ConfigPageBase
    {
        #region Type and Class Definitions

        /// <summary>
        /// Picks how AnalyzeRule and GetRuleGraphTree resolve their rule id: None looks the id up
        /// directly, Next and Prev step through the filtered list from that id, and Search takes
        /// the first engine rule whose id contains the text.
        /// </summary>
        public enum RuleNavigationType
        {
            None = 0,
            Next,
            Prev,
            Search
        }

        /// <summary>
        /// Groups a top-level rule with the sub-rules that follow it in the sorted list, so one
        /// page row can show several conclusions.
        /// </summary>
        private sealed class RuleEntry
        {
            /// <summary>
            /// The first element is always the rule passed to the constructor and is what UserRule
            /// returns; every later element is a sub-rule added through AddSubRule.
            /// </summary>
            private readonly List<IUserRule> _rules = new List<IUserRule>();

            public RuleEntry(IUserRule rule)
            {
                _rules.Add(rule);
            }
                      
            public IUserRule UserRule => _rules[0];

            public bool HasSubRules => _rules.Count > 1;

            public void AddSubRule(IUserRule rule)
            {
                _rules.Add(rule);
            }

            /// <summary>
            /// With onlySubRules false the parent comes first, followed by its sub-rules in the
            /// order they were added; with true only the sub-rules are returned.
            /// </summary>
            public IEnumerable<IUserRule> EnumRules(bool onlySubRules)
            {
                return onlySubRules ? _rules.Skip(1) : _rules;
            }
        }

        /// <summary>
        /// One display token of a rule clause as sent to the client; a token may carry nested
        /// tokens for a definition's premise or a formula's properties.
        /// </summary>
        [DebuggerDisplay("{id}")]
        public class RuleToken
        {
            public RuleToken()
            { }

            /// <summary>
            /// The regex removes every S:, C:, D:, F: or R: prefix from the id to form displayId,
            /// so "S:ABC" is shown as "ABC"; a null id leaves displayId null.
            /// </summary>
            public RuleToken(string id, int indent)
            {
                this.id = id;
                indentLvl = indent;

                if (id != null)
                    displayId = Regex.Replace(id, @"[SCDFR]:", string.Empty);
            }

            public string id { get; set; }

            public string displayId { get; set; }

            public string type { get; set; }

            public string description { get; set; }

            public string formulaText { get; set; }
                        
            public string ruleText { get; set; }

            public string propValue { get; set; }

            public RuleTokenState state { get; set; }

            public string clientId { get; set; }

            public int indentLvl { get; set; }

            /// <summary>
            /// Null unless the token is the first target or open parenthesis after a NOT operator,
            /// in which case it is true.
            /// </summary>
            public bool? isNot { get; set; }

            public bool isInvalid { get; set; }

            public string catId { get; set; }

            /// <summary>
            /// Holds nested sections: one nested getTokens result for a definition, or the property
            /// tokens found in a formula.
            /// </summary>
            public IEnumerable<object> tokens { get; set; }

            public BPBoolParser.IParseToken ToParseToken()
            {
                // A premise token counts as true for the parser only when its state is Selected or
                // True.
                return new RulePremiseParseToken(id, state == RuleTokenState.Selected || state == RuleTokenState.True) 
                { 
                    IsInvalid = isInvalid 
                };
            }
        }

        /// <summary>
        /// Node of the rule graph tree; tid is unique within one tree, and parentid links the node
        /// to the tid of the node that contains it, with null at the root.
        /// </summary>
        public class GraphTreeToken
        {
            public int tid { get; set; }

            public string type { get; set; }

            public int? parentid { get; set; }

            public string dispRaw { get; set; }

            public string dispCat { get; set; }

            public string dispId { get; set; }

            public string dispDesc { get; set; }

            public string pre { get; set; }

            public bool isIdent { get; set; }

            public bool isInvalid { get; set; }

            public IList<GraphTreeToken> children { get; set; }

            /// <summary>
            /// The list is created on first use, a null operand is rejected, and a third child
            /// throws, so every node has at most two children.
            /// </summary>
            public void AddChild(GraphTreeToken operand)
            {
                if (children == null)
                    children = new List<GraphTreeToken>(2);

                if (operand == null)
                    throw new ArgumentNullException(nameof(operand));

                if (children.Count >= 2)
                    throw new InvalidOperationException("RuleGraphToken cannot contain more that 2 operands (children).");
                                                
                children.Add(operand);
            }
        }

        /// <summary>
        /// Type names sent to the client; the token builders also use the same strings as literals,
        /// so changing a value here alone would split the two.
        /// </summary>
        private static class TokenType
        {
            public const string Defn = "Defn";
            public const string Option = "Option";
            public const string Category = "Category";
            public const string Formula = "Formula";
            public const string Property = "Property";
            public const string Literal = "Literal";
            public const string Operator = "Operator";
        }

        private static class ClauseType
        {
            public const string Premise = "Premise";
            public const string Conclusion = "Conclusion";
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// The check runs here for a normal page request; the static web methods repeat it because
        /// page methods run without the page lifecycle.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            checkPanelAvailability();
        }

        #endregion

        #region Service Methods

        /// <summary>
        /// Passes the current response together with the RuleAnalyzer panel settings to the shared
        /// helper, which decides whether the panel may be used.
        /// </summary>
        private static void checkPanelAvailability()
        {
            DiagPanelHelper.ValidatePanelAvailability(HttpContext.Current.Response,
                ExpSettings.Diagnostics.Web.Panels.RuleAnalyzer, true);
        }

        [WebMethod(EnableSession = true)]
        public static void SetRuleFilter(string value)
        {
            checkPanelAvailability();

            ExpSettings.Diagnostics.Web.Panels.RuleAnalyzer.RuleFilter = value;
        }

        [WebMethod(EnableSession = true)]
        public static void SetDisplayType(int value)
        {
            checkPanelAvailability();

            ExpSettings.Diagnostics.Web.Panels.RuleAnalyzer.DisplayType = value;
        }

        [WebMethod(EnableSession = true)]
        public static void SetFlatten(bool value)
        {
            checkPanelAvailability();

            ExpSettings.Diagnostics.Web.Panels.RuleAnalyzer.Flatten = value;
        }

        [WebMethod(EnableSession = true)]
        public static void SetDetailView(int value)
        {
            checkPanelAvailability();

            ExpSettings.Diagnostics.Web.Panels.RuleAnalyzer.DetailView = value;
        }

        /// <summary>
        /// The setting is stored inverted: showing all conclusions means HideExtraConclusions is
        /// false.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public static void SetShowAllConclusions(bool value)
        {
            checkPanelAvailability();

            ExpSettings.Diagnostics.Web.Panels.RuleAnalyzer.HideExtraConclusions = !value;
        }

        [WebMethod(EnableSession = true)]
        public static void SetShowValidOnly(bool value)
        {
            checkPanelAvailability();

            ExpSettings.Diagnostics.Web.Panels.RuleAnalyzer.ShowValidOnly = value;
        }

        /// <summary>
        /// Returns one page of top-level rules with paging figures; any failure is logged and
        /// rethrown as a general exception that wraps the original.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public static object GetRuleList(int pageSize, int pageIndex, string searchText = null)
        {
            checkPanelAvailability();

            try
            {
                var engine = UserState.Util.GetEngineDirect();

                // A zero or negative page size falls back to the configured panel page size.
                if (pageSize <= 0)
                    pageSize = ExpSettings.Diagnostics.Web.Panels.RuleAnalyzer.PageSize;
                                
                // Only the page and the full filtered array are used here; the first and last
                // index outputs are discarded or left unused.
                var rulesPage = getHierarchyForPage(engine, pageSize, pageIndex, searchText, out _, out int lastPageIndex, out var ruleGraph);
                var results = getRules(rulesPage).ToArray();
                // Paging is counted in top-level rules, while totalRules is the length of the
                // filtered array including sub-rules.
                int ruleCount = ruleGraph.Count(r => !r.IsSubRule());

                // Example: 25 top-level rules with pageSize 10 give totalPages 3, and pageIndex 1
                // gives hasNext true because 2 × 10 < 25; a negative pageIndex counts as 0 for
                // hasNext.
                return new
                {
                    pageIndex,
                    pageSize,
                    hasNext = (Math.Max(pageIndex, 0) + 1) * pageSize < ruleCount,
                    lastPageIndex = ruleCount,
                    totalRules = ruleGraph.Length,
                    totalPages = (int)Math.Ceiling((double)ruleCount / pageSize),
                    results
                };
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, @"An unexpected error occurred in GetRuleList()");
                throw new Exception(@"Unable to retrieve list of rules.", ex);
            }
        }

        /// <summary>
        /// Page method for a single rule's token breakdown; the positional true argument turns
        /// session state on for this call.
        /// </summary>
        [WebMethod(true)]
        public static object AnalyzeRule(string ruleId, int pageSize, bool includeAllConclusions,
            string searchText, RuleNavigationType navType = RuleNavigationType.None)
        {
            checkPanelAvailability();

            var engine = UserState.Util.GetEngineDirect();

            return analyzeRuleImpl(engine, pageSize, ruleId, includeAllConclusions, searchText, navType);
        }

        /// <summary>
        /// Builds the premise and conclusion sections for the resolved rule; a rule that cannot be
        /// found returns a failure object instead of throwing, and any other exception is logged
        /// and rethrown.
        /// </summary>
        private static object analyzeRuleImpl(CompatEngine engine, int pageSize, string ruleId, bool includeAllConclusions,
            string searchText, RuleNavigationType navType = RuleNavigationType.None)
        {
            try
            {
                // A sub-rule id is replaced by its parent's id, so analysis and navigation always
                // start from the top-level rule.
                if (UserRule.IsSubRule(ruleId, out string parentRuleId))
                    ruleId = parentRuleId;

                var rule = resolveRuleNavSearch(ruleId, pageSize, searchText, navType, includeAllConclusions, engine, out int pageIndex);

                if (rule is null)
                    return new
                    {
                        ruleId,
                        failed = true,
                        message = @"Rule not found"
                    };

                // The id is taken from the resolved rule, because navigation or search can return
                // a rule other than the one requested.
                ruleId = rule.Id;

                var strings = StringCache.GetStrings();

                // pageIndex is null only below -1; the -1 left by a direct or search lookup is
                // returned as -1.
                return new
                {
                    id = rule.Id,
                    name = rule.Id,
                    state = rule.State,
                    type = rule.RawType,
                    premise = rule.Premise,
                    conclusion = rule.Conclusion,
                    priority = rule.Priority,
                    pageIndex = pageIndex < -1 ? (int?)null : pageIndex,
                    tokens = getRuleTokens(engine, rule, strings, includeAllConclusions).ToArray()
                };
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, $"An unexpected error occurred in AnalyzeRule() for rule: {ruleId}");
                throw new Exception($"Unable to analyze rule: {ruleId}", ex);
            }
        }

        /// <summary>
        /// Unlike AnalyzeRule, this neither maps sub-rule ids to their parent nor catches
        /// exceptions; a rule that cannot be resolved becomes a failure object inside getGraphTree.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public static object GetRuleGraphTree(string ruleId, int pageSize, bool includeAllConclusions,
            string searchText, RuleNavigationType navType = RuleNavigationType.None)
        {
            checkPanelAvailability();

            var engine = UserState.Util.GetEngineDirect();
            var rule = resolveRuleNavSearch(ruleId, pageSize, searchText, navType, includeAllConclusions, engine, out int ruleIndex);

            var graph = getGraphTree(rule, ruleId, ruleIndex);

            return graph;
        }

        #endregion

        #region private static methods

        #region next/prev

        /// <summary>
        /// Steps one place back through the filtered list sorted by Id, wrapping from the first
        /// rule to the last; an empty list yields no rule.
        /// </summary>
        private static IUserRule getPrevRule(string ruleId, int pageSize, CompatEngine engine, string searchText, out int pageIndex)
        {
            var rules = getFilteredRulesForPage(engine, ExpSettings.Diagnostics.Web.Panels.RuleAnalyzer.RuleFilter, searchText).ToArray();
            int prvIdx = rules.FirstIndexOf(r => StringExt.AreEqual(ruleId, r.Id)) - 1;

            // Example: with 5 rules and the current rule at index 0, the index becomes -1 and
            // wraps to 4.
            if (prvIdx < 0) prvIdx = rules.Length - 1;
            if (prvIdx >= rules.Length) prvIdx = 0;

            // The page index is counted over the flat filtered list, sub-rules included: index 4
            // with pageSize 2 gives ceil(5 / 2) - 1 = 2.
            pageIndex = Convert.ToInt32(Math.Ceiling((prvIdx + 1d) / pageSize)) - 1;

            return rules.Skip(prvIdx).FirstOrDefault();
        }

        /// <summary>
        /// Mirror of getPrevRule that steps one place forward and wraps from the last rule back to
        /// the first; an empty list yields no rule.
        /// </summary>
        private static IUserRule getNextRule(string ruleId, int pageSize, CompatEngine engine, string searchText, out int pageIndex)
        {
            var rules = getFilteredRulesForPage(engine, ExpSettings.Diagnostics.Web.Panels.RuleAnalyzer.RuleFilter, searchText).ToArray();
            int nxtIdx = rules.FirstIndexOf(r => StringExt.AreEqual(ruleId, r.Id)) + 1;

            // Example: with 5 rules and the current rule at index 4, the next index 5 wraps to 0,
            // which falls on page 0.
            if (nxtIdx >= rules.Length) nxtIdx = 0;
            if (nxtIdx < 0) nxtIdx = rules.Length - 1;

            pageIndex = Convert.ToInt32(Math.Ceiling((nxtIdx + 1d) / pageSize)) - 1;

            return rules.Skip(nxtIdx).FirstOrDefault();
        }

        #endregion

        #region ruleToken-related

        /// <summary>
        /// Lazily yields the premise section, then the rule's own conclusion, then one extra
        /// conclusion section for each engine rule that is a sub-rule of this rule when
        /// includeAllConclusions is set.
        /// </summary>
        private static IEnumerable<object> getRuleTokens(CompatEngine engine, IUserRule rule, StringCacheEntry strings, bool includeAllConclusions)
        {
            yield return getTokens(@"Premise", strings[@"DIAG_RULES_COL_PREMISE"], rule.Premise, rule, engine);
            yield return getTokens(@"Conclusion", getConclusionLabel(rule, strings), rule.Conclusion, rule, engine);

            if (includeAllConclusions)
            {
                string id = rule.Id;

                // Sub-rules are found by scanning the engine's rules, not the filtered list, so
                // they appear even when the current filter leaves them out.
                foreach (var additionalRule in engine.EnumRules(null, false).Where(r => r.IsSubRuleOf(id)))
                {
                    yield return getTokens(@"Conclusion", getConclusionLabel(additionalRule, strings), additionalRule.Conclusion, additionalRule, engine);
                }
            }
        }

        /// <summary>
        /// Maps the rule type to a localized label; Definition labels are prefixed with the rule
        /// id, and any type without a case gets an empty label.
        /// </summary>
        private static string getConclusionLabel(IUserRule rule, StringCacheEntry strings)
        {
            string label = string.Empty;

            switch (rule.Type)
            {
                case RuleType.Allow:
                    label = strings[@"DIAG_RULES_CONCL_ALLOW"];
                    break;
                case RuleType.Require:
                    label = strings[@"DIAG_RULES_CONCL_REQ"];
                    break;
                case RuleType.Link:
                    label = strings[@"DIAG_RULES_CONCL_LINK"];
                    break;
                case RuleType.Exclude:
                    label = strings[@"DIAG_RULES_CONCL_EXCL"];
                    break;
                case RuleType.SuggestAdd:
                case RuleType.SuggestLink:
                    label = strings[@"DIAG_RULES_CONCL_SUG"];
                    break;
                case RuleType.SuggestRemove:
                    label = strings[@"DIAG_RULES_CONCL_SUGREM"];
                    break;
                case RuleType.Definition:
                    label = $"{rule.Id} {strings[@"DIAG_RULES_CONCL_DEF"]}";
                    break;
                case RuleType.Error:
                    label = strings[@"DIAG_RULES_CONCL_ERR"];
                    break;
                case RuleType.Invalid:
                    label = strings[@"DIAG_RULES_CONCL_INV"];
                    break;
                case RuleType.Message:
                    label = strings[@"DIAG_RULES_CONCL_MSG"];
                    break;
            }

            return label;
        }

        /// <summary>
        /// A new RegRulePremise instance is created on every call; its matches are the premise or
        /// conclusion tokens that getTokens walks in order.
        /// </summary>
        private static MatchCollection getRegRulePremiseMatches(string text)
        {
            var regRulePremise = new RegRulePremise();
            var matches = regRulePremise.Matches(text);

            return matches;
        }

        /// <summary>
        /// A formula with no cached text yields an empty string, never null.
        /// </summary>
        private static string getFormulaText(Core.Mpc.DataAccess.Identifiers.ModelIdentifier modelId, string formulaId)
        {
            return MasterCacheUtil.GetFormulaText(modelId, formulaId) ?? string.Empty;
        }

        /// <summary>
        /// Splits clause text into RuleTokens and wraps them in a section object: premise sections
        /// are re-evaluated for invalid tokens, and conclusion sections also carry the rule's
        /// priority, behavior, else flag, type and message. setDefRuleParts calls this again with
        /// an empty section type for nested definitions, which produces the plain section shape.
        /// </summary>
        private static object getTokens(string sectionType, string label, string ruleText, IUserRule rule, CompatEngine engine, int? indentLvl = null)
        {
            var tokenList = new List<RuleToken>();
            // Nested calls pass their parent's level plus one, so tokens of a definition's premise
            // are indented under the definition token.
            int currentIndentLvl = indentLvl ?? 0;
            bool isNot = false;

            var matches = getRegRulePremiseMatches(ruleText);

            // Definition-rule conclusions are always handled as a single target token, even when the
            // text would tokenize, so that they resolve to the rule itself.
            if (matches.Count <= 0 || (rule.Type == RuleType.Definition && rule.Conclusion == ruleText))
            {
                // Text with no matches that is not a definition conclusion yields an empty token
                // list.
                if (rule.Type == RuleType.Definition)
                {
                    var target = rule.GetRuleTarget(ruleText);
                    var tokenState = UserRule.GetRuleTokenStateForTarget(target);
                    var rulePart = target is null
                        ? new RuleToken(ruleText, currentIndentLvl)
                        {
                            description = ruleText,
                            state = RuleTokenState.NotInConfig,
                            isInvalid = true
                        }
                        : new RuleToken(ruleText, currentIndentLvl)
                        {
                            description = target.Description ?? ruleText,
                            state = tokenState,
                            clientId = target.ClientId,
                            isInvalid = tokenState == RuleTokenState.NotInConfig
                        };

                    // Resolves the definition rule behind the text; when the resolved rule is this
                    // rule itself, no nested tokens are attached.
                    setDefRuleParts(sectionType, rule, engine, ruleText, ruleText, currentIndentLvl, ref rulePart);

                    if (rulePart != null)
                        tokenList.Add(rulePart);
                }
            }
            else
            {
                foreach (Match match in matches)
                {
                    string token = match.Value;
                    RuleToken rulePart;

                    // Any operator sets or clears the pending NOT flag, so the flag applies only
                    // when NOT is the operator directly before the next target or open
                    // parenthesis.
                    if (RuleTokenCheck.IsOperator(token))
                    {
                        isNot = RuleTokenCheck.IsNot(token);

                        rulePart = new RuleToken(token, currentIndentLvl)
                        {
                            description = token,
                            type = TokenType.Operator,
                            state = RuleTokenState.Evaluating
                        };
                    }
                    else if (RuleTokenCheck.IsParen(token))
                    {
                        // A closing parenthesis lowers the level before its token is made and an
                        // opening one raises it afterwards, so both brackets of a pair sit at the
                        // outer level: "(S:A)" gives "(" at 0, S:A at 1 and ")" at 0.
                        bool isCloseParen = RuleTokenCheck.IsCloseParen(token);
                        bool isOpenParen = RuleTokenCheck.IsOpenParen(token);
                        currentIndentLvl += isCloseParen ? -1 : 0;

                        rulePart = new RuleToken(token, currentIndentLvl)
                        {
                            description = token,
                            type = TokenType.Literal,
                            state = RuleTokenState.Evaluating
                        };

                        currentIndentLvl += isOpenParen ? 1 : 0;

                        if (isOpenParen && isNot)
                        {
                            rulePart.isNot = isNot;
                            isNot = false;
                        }
                    }
                    else
                    {
                        // An unresolved target becomes a NotInConfig token that is marked invalid;
                        // a resolved target takes its state from the target and is invalid only
                        // when that state is NotInConfig.
                        var target = rule.GetRuleTarget(token);
                        var tokenState = UserRule.GetRuleTokenStateForTarget(target);
                        // Drops the two-character type prefix, so "S:ABC" gives "ABC"; the token's
                        // first character then selects the branch below.
                        var tokenId = token.Substring(2);

                        rulePart = target is null
                            ? new RuleToken(token, currentIndentLvl)
                            {
                                description = tokenId,
                                state = RuleTokenState.NotInConfig,
                                isInvalid = true
                            }
                            : new RuleToken(token, currentIndentLvl)
                            {
                                description = target.Description ?? tokenId,
                                state = tokenState,
                                clientId = target.ClientId,
                                isInvalid = tokenState == RuleTokenState.NotInConfig
                            };

                        // add "NOT" when applicable
                        if (isNot)
                        {
                            rulePart.isNot = isNot;
                            isNot = false;
                        }

                        // The type is chosen by the prefix letter: C category, S option, F
                        // formula, D definition, R dropped, and any other letter becomes a
                        // NotInConfig literal.
                        switch (token[0])
                        {
                            case 'C':
                                rulePart.type = "Category";
                                break;

                            case 'S':
                                var opt = target as UserRuleOption;

                                if (opt != null)
                                    rulePart.catId = opt.Category.Id;

                                rulePart.type = "Option";
                                break;

                            case 'F':
                                // The formula is looked up among the rule's own components by id
                                // without the prefix; if it is missing, formulaText stays empty
                                // and the state comes from a null element.
                                var formula = rule.EnumRuleComponents().OfType<RuleFormula>().FirstOrDefault(f => f.Id.IsEqualTo(tokenId));
                                var tkSt = UserRule.GetRuleTokenStateForElement(formula);

                                rulePart.formulaText = formula is null ? string.Empty :
                                    getFormulaText(engine.Model, formula.Id);
                                rulePart.type = "Formula";
                                rulePart.state = tkSt;
                                rulePart.isInvalid = tkSt == RuleTokenState.NotInConfig;
                                rulePart.tokens = getFormulaTokens(formula, rulePart.formulaText, engine, currentIndentLvl);
                                break;

                            case 'D':
                                setDefRuleParts(sectionType, rule, engine, token, tokenId, currentIndentLvl, ref rulePart);
                                break;

                            case 'R':
                                // R tokens are set to null and are not added to the list below.
                                rulePart = null;
                                break;

                            default:
                                rulePart.type = "Literal";
                                rulePart.state = RuleTokenState.NotInConfig;
                                break;
                        }
                    }

                    if (rulePart != null)
                        tokenList.Add(rulePart);
                }
            }

            // Only premise sections are re-parsed; conclusion and nested sections keep the invalid
            // flags set while tokenizing.
            if (sectionType == ClauseType.Premise)
                tokenList = evaluatePremiseInvalidTokens(tokenList);

            switch (sectionType)
            {
                case ClauseType.Conclusion:
                    string ruleMessage = rule.GetRuleMessage();

                    // All is true on an empty list, so a section with no tokens reports
                    // hasInvalidTokens as true.
                    return new
                    {
                        section = sectionType,
                        priority = rule.Priority,
                        behavior = rule.IncompatOptionBehavior.ToStringValue(),
                        isElse = rule.IsElse(),
                        type = rule.RawType,
                        message = string.IsNullOrWhiteSpace(ruleMessage) ? string.Empty : ruleMessage,
                        label,
                        tokens = tokenList,
                        hasInvalidTokens = tokenList.All(rt => rt.isInvalid)
                    };

                default:
                    return new
                    {
                        section = sectionType,
                        label,
                        tokens = tokenList,
                        hasInvalidTokens = tokenList.All(rt => rt.isInvalid)
                    };
            }
        }

        /// <summary>
        /// Runs the premise tokens through the boolean parser and copies each node's invalid flag
        /// back onto the token at the same position; null or empty lists are returned unchanged.
        /// </summary>
        private static List<RuleToken> evaluatePremiseInvalidTokens(List<RuleToken> tokenList)
        {
            if (tokenList == null || !tokenList.Any())
                return tokenList;

            // A token counts as true for the parser only in the Selected or True state, and it
            // keeps the isInvalid flag it already has.
            var parseTokens = tokenList.Select(rt => rt.ToParseToken()).ToList();
            var parseTree = Renlerio.MPC.Common.BoolExprParser.Parser.Parse(parseTokens);

            parseTree = InvalidNodeVisitor.EvaluateInvalid(parseTree);

            var parseTreeNodes = EnumerableVisitor.EnumNodes(parseTree).ToArray();

            // Node i is assumed to belong to token i, so the enumerated tree must hold at least as
            // many nodes as there are tokens and in the same order.
            for (int i = 0; i < tokenList.Count; i++)
            {
                tokenList[i].isInvalid = parseTreeNodes[i].IsInvalid;
            }

            return tokenList;
        }

        /// <summary>
        /// Fills a definition token from the rule it refers to and always sets its type to Defn,
        /// whether or not a rule is found; the token object is changed in place.
        /// </summary>
        private static void setDefRuleParts(string sectionType, IUserRule rule, CompatEngine engine, string token, string tokenId,
            int currentIndentLvl, ref RuleToken rulePart)
        {
            IUserRule rulePartRule = null;

            // The lookup order is: a premise searches the rule's components by conclusion; a
            // Definition rule whose own conclusion equals the token resolves to itself; a
            // conclusion searches the components; anything still unresolved falls back to the
            // engine lookup.
            if (sectionType == ClauseType.Premise)
            {
                rulePartRule = rule.EnumRuleComponents().OfType<UserRule>().FirstOrDefault(r => r.Conclusion.IsEqualTo(tokenId));
            }
            else if (rule.Type == RuleType.Definition && rule.Conclusion.IsEqualTo(token))
            {
                rulePartRule = rule;
            }
            else if (sectionType == ClauseType.Conclusion)
            {
                rulePartRule = rule.EnumRuleComponents().OfType<UserRule>().FirstOrDefault(r => r.Conclusion.IsEqualTo(tokenId));
            }

            if (rulePartRule is null)
            {
                // The engine lookup uses the full token, prefix included, while the component
                // searches compare against the id without the prefix.
                rulePartRule = resolveRuleById(token, engine);
            }

            if (rulePartRule != null)
            {
                var tokenState = UserRule.GetRuleTokenStateForElement(rulePartRule as IRuleEvaluationElement);

                rulePart.id = rulePartRule.Id;
                rulePart.ruleText = rulePartRule.Premise;
                rulePart.state = tokenState;
                rulePart.isInvalid = tokenState == RuleTokenState.NotInConfig;
                rulePart.indentLvl = currentIndentLvl;
                // When the rule refers to itself, nested tokens stay null, which keeps a
                // definition's conclusion from expanding into its own premise again.
                rulePart.tokens = rulePartRule == rule ? null : new[] { getTokens(string.Empty,
                    $"{rulePartRule.Conclusion} is a {rulePartRule.Premise}", rulePartRule.Premise,
                    rulePartRule, engine, currentIndentLvl + 1) };
            }

            rulePart.type = "Defn";
        }

        /// <summary>
        /// Lists the properties referenced in a formula's text as tokens one level below the
        /// formula; each distinct property reference is listed once.
        /// </summary>
        private static IEnumerable<object> getFormulaTokens(RuleFormula formula, string formulaText, CompatEngine engine, int indentLvl)
        {
            var userState = UserState.Get(true);
            var tokenList = new List<RuleToken>();
            var regex = new RegProperty();
            int currentIndentLvl = indentLvl + 1;
            var processedGroups = new HashSet<string>();

            // The text is split into non-whitespace runs and each run is tested against the
            // property pattern, which supplies the CATID and PROPID groups.
            var propMatches = new RegNonWhitespace().Matches(formulaText);

            foreach (Match propMatch in propMatches)
            {
                string value = propMatch.Value;
                Match match = regex.Match(value);

                // Runs that are not property references are skipped, and a reference seen earlier
                // in the same formula is skipped by its matched text.
                if (!match.Success || processedGroups.Contains(match.Value))
                    continue;

                processedGroups.Add(match.Value);

                var coi = engine.CategoryOptionInfo;
                string catId = match.Groups[@"CATID"].Value;
                string propId = match.Groups[@"PROPID"].Value;
                string propertyDisplay = $"{catId}.{propId}";

                // The MPC category is not a model category: its ids are read as system properties
                // or, failing that, as context variables of the configuration.
                if (catId.IsEqualTo("MPC"))
                {
                    var isSysProp = Enum.TryParse(propId.ToLowerInvariant(), out SystemProperty sysProp);

                    // totalprice is accepted even if it fails to map to the enum, in which case
                    // GetSystemProperty receives totalprice, the enum's zero value.
                    if (isSysProp || propId.IsEqualTo(@"totalprice"))
                    {
                        var propVal = coi.PropSheet.GetSystemProperty(sysProp);

                        tokenList.Add(new RuleToken(propertyDisplay, currentIndentLvl)
                        {
                            description = propertyDisplay,
                            type = TokenType.Property,
                            propValue = propVal,
                            state = RuleTokenState.Normal,
                            formulaText = formulaText
                        });
                    }
                    else
                    {
                        // An MPC id that is neither a system property nor a known context variable
                        // adds no token.
                        if (userState.ConfigContext.TryGetContextVariable(propId, out (string name, string value) data))
                        {
                            tokenList.Add(new RuleToken(propertyDisplay, currentIndentLvl)
                            {
                                description = propertyDisplay,
                                type = TokenType.Property,
                                propValue = data.value,
                                state = RuleTokenState.Normal
                            });
                        }
                    }
                }
                else
                {
                    // Ordinary properties are resolved through the category/option info; without
                    // an option, the first selection in the category supplies the value.
                    addPropertyTokens(coi.GetProperty(catId, propId), engine, catId, propId,
                        tokenList, currentIndentLvl, null, propertyDisplay);
                }
            }

            return tokenList;
        }

        /// <summary>
        /// Appends one property token whose value is read from a current selection; nothing is
        /// added when the engine has no category/option info.
        /// </summary>
        private static void addPropertyTokens(UserProperty prop, CompatEngine engine, string catId, string propId,
            List<RuleToken> tokenList, int currentIndentLvl, UserOption opt = null, string propertyDisplay = null)
        {
            Selection selElement = null;
            var coi = engine.CategoryOptionInfo;

            if (coi is null)
                return;

            // With an option, the selection must also have a description equal to the option's
            // description; otherwise the first selection of the category is used.
            selElement = opt is null ? coi.EnumSelections().FirstOrDefault(s => catId.IsEqualTo(s.Category.Id)) :
                coi.EnumSelections().FirstOrDefault(s => catId.IsEqualTo(s.Category.Id) && s.Description.IsEqualTo(opt.Description));
            // A missing selection or property yields the NotAvailable error name as the value
            // instead of a lookup.
            var propVal = selElement is null || prop is null ? PropSheetCalcError.NotAvailable.ToString() : engine.GetPropValue(selElement, prop.Row);

            if (propertyDisplay is null)
                propertyDisplay = $"{catId}.{propId}";

            // The value is HTML-encoded before it is sent, and Text properties are wrapped in
            // double quotes, so a text value abc is shown as "abc".
            string safePropVal = HttpUtility.HtmlEncode(propVal.ToString());
            safePropVal = prop != null && prop.DataType == PropertyDataType.Text ? $"\"{safePropVal}\"" : safePropVal;

            tokenList.Add(new RuleToken(propertyDisplay, currentIndentLvl)
            {
                displayId = $@"[{propertyDisplay}]",
                clientId = prop?.ClientId,
                description = propertyDisplay,
                type = TokenType.Property,
                propValue = safePropVal,
                state = getPropertyState(coi, prop),
                catId = opt != null ? opt.Category.Id : null
            });
        }

        private static RuleTokenState getOptionState(UserOption opt)
        {
            // SelCount is tested for 0 and then for greater than 0, so the Hidden and Normal
            // branches are reached only for a negative SelCount.
            return opt.Excluded ? RuleTokenState.Excluded :
                opt.SelCount == 0 ? RuleTokenState.NotSelected :
                opt.SelCount > 0 ? RuleTokenState.Selected :
                opt.Category.HideOptions ? RuleTokenState.Hidden : RuleTokenState.Normal;
        }

        /// <summary>
        /// Checked in order: a missing property is NotInConfig, then a modified value cell wins
        /// over hidden, hidden over read-only, and the rest are Normal.
        /// </summary>
        private static RuleTokenState getPropertyState(IUserCategoryOptionInfo coi, UserProperty prop)
        {
            return prop is null ? RuleTokenState.NotInConfig :
                coi.PropSheet.GetModifiedRowsForCategory(coi.GetCategoryById(prop.CatId)).Contains((prop.Row, PropSheet.ColVal)) ? RuleTokenState.Modified :
                coi.PropSheet.IsHidden(prop.Row) ? RuleTokenState.Hidden :
                coi.PropSheet.IsReadOnly(prop.Row) ? RuleTokenState.ReadOnly :
                RuleTokenState.Normal;
        }

        #endregion

        #region helper methods

        /// <summary>
        /// Resolves the rule for the requested navigation type; pageIndex is set only by Next and
        /// Prev and stays -1 otherwise.
        /// </summary>
        private static IUserRule resolveRuleNavSearch(string ruleId, int pageSize, string searchText, RuleNavigationType navType, bool includeAllConclusions, CompatEngine engine, out int pageIndex)
        {
            // -1 means no page is known; callers turn it into a null page index.
            pageIndex = -1;
            IUserRule rule = null;

            switch (navType)
            {
                case RuleNavigationType.Next:
                    rule = getNextRule(ruleId, pageSize, engine, searchText, out pageIndex);
                    string firstNextId = rule?.Id;

                    // Skips sub-rules when they are shown under their parent. If every filtered
                    // rule is a sub-rule, or the list is empty, no rule is returned.
                    while (includeAllConclusions && rule != null && rule.IsSubRule())
                    {
                        rule = getNextRule(rule.Id, pageSize, engine, searchText, out pageIndex);
                        if (rule != null && StringExt.AreEqual(firstNextId, rule.Id))
                            rule = null;
                    }
                    break;

                case RuleNavigationType.Prev:
                    rule = getPrevRule(ruleId, pageSize, engine, searchText, out pageIndex);
                    string firstPrevId = rule?.Id;

                    while (includeAllConclusions && rule != null && rule.IsSubRule())
                    {
                        rule = getPrevRule(rule.Id, pageSize, engine, searchText, out pageIndex);
                        if (rule != null && StringExt.AreEqual(firstPrevId, rule.Id))
                            rule = null;
                    }
                    break;

                case RuleNavigationType.Search:
                    // Search scans every engine rule in engine order, ignoring the rule filter,
                    // the search text and the Id sort used by navigation.
                    rule = engine.EnumRules().FirstOrDefault(r => r.Id.Contains(ruleId, ignoreCase: true));
                    break;

                default:
                    // None and any other value resolve the id directly; a null engine gives a null
                    // rule.
                    rule = resolveRuleById(ruleId, engine);
                    break;
            }

            return rule;
        }

        private static IUserRule resolveRuleById(string ruleId, CompatEngine engine) => engine?.ResolveRuleById(ruleId);

        /// <summary>
        /// Builds one page of RuleEntry groups from the filtered, Id-sorted rules, counting pages
        /// in top-level rules while keeping sub-rules with their parent; also returns the full
        /// filtered array.
        /// </summary>
        private static List<RuleEntry> getHierarchyForPage(CompatEngine engine, int pageSize, int pageIndex, string searchText,
            out int firstPageIndex, out int lastPageIndex, out IUserRule[] rules)
        {
            var graphPage = new List<RuleEntry>(pageSize);
            rules = getFilteredRulesForPage(engine, ExpSettings.Diagnostics.Web.Panels.RuleAnalyzer.RuleFilter, searchText).ToArray();

            // Starts as the flat index of the page's first rule; sub-rules met before the page
            // starts push it forward, since they do not count toward the page. A negative
            // pageIndex starts at 0.
            firstPageIndex = Math.Max(pageIndex * pageSize, 0);
            int ruleIndex = -1;
            RuleEntry curRuleEntry = null;

            // Example: rules A, A.1, B, C, C.1, D with A.1 under A and C.1 under C, pageSize 2,
            // pageIndex 1. The start is 2; A.1 comes before any entry, so the start becomes 3; B
            // at 2 is skipped; C at 3 opens an entry; C.1 joins it; D at 5 fills the page. The
            // page is C (with C.1) and D.
            foreach (var curRule in rules)
            {
                ruleIndex++;
                bool isSubRule = curRuleEntry != null && curRule.IsSubRuleOf(curRuleEntry.UserRule.Id);

                if (isSubRule)
                {
                    // include subrule with rule entry only if within current page view, otherwise increment the first page index
                    if (ruleIndex >= firstPageIndex)
                    {
                        curRuleEntry.AddSubRule(curRule);
                    }
                    else
                    {
                        firstPageIndex++;
                    }
                    continue;
                }

                // ignore subrules that are not withing a user rule; before the page starts they
                // push the start back by one, as the page is counted in top-level rules
                if (curRule.IsSubRule())
                {
                    if (curRuleEntry == null)
                        firstPageIndex++;
                    continue;
                }

                // stop building page after number of rules equals page size
                if (graphPage.Count == pageSize)
                    break;
                
                // A sub-rule met after the page already holds pageSize entries is still attached
                // before the loop stops, since the size test is only reached by top-level rules.
                if (ruleIndex >= firstPageIndex) // only add rules to page if within page bounds
                {
                    curRuleEntry = new RuleEntry(curRule);
                    graphPage.Add(curRuleEntry);
                }
            }

            // When the loop breaks early this is the index of the first rule past the page; when
            // it runs out it is the last index.
            lastPageIndex = ruleIndex;

            return graphPage;
        }

        /// <summary>
        /// Returns rules matching the search text or, without search text, the rules chosen by the
        /// filter, as a list sorted by Id; a null source gives an empty array.
        /// </summary>
        private static IEnumerable<IUserRule> getFilteredRulesForPage(CompatEngine engine, string ruleFilter, string searchText)
        {
            IEnumerable<IUserRule> rules = null;

            // Search text takes precedence over the filter and is matched as a wildcard pattern
            // against rule ids only.
            if (!string.IsNullOrWhiteSpace(searchText))
            {
                var filterRegex = WildcardFilterHelper.GetFilterRegex(searchText);
                rules = engine.EnumRules().Where(r => filterRegex.IsMatch(r.Id));
            }
            else
            {
                int histIdx = getRuleHistoryIndex(ruleFilter);

                switch (ruleFilter)
                {
                    case @"RulesOptChange":
                    case @"RulesOptChange2":
                    case @"RulesOptChange3":
                        rules = engine.EnumLastOptionChangeRules(histIdx);
                        break;
                        
                    case @"AllLastChange":
                    case @"AllLastChange2":
                    case @"AllLastChange3":
                        rules = engine.EnumLastRunRules(histIdx);
                        break;

                    default:
                    // Unknown filter values, null included, show every rule, the same as All.
                    case @"All":
                        rules = engine.EnumRules();
                        break;
                }
            }

            if (rules is null)
                return Array.Empty<IUserRule>();

            // Sorting by Id is what lets getHierarchyForPage attach a sub-rule only when it
            // directly follows its parent's entry in this order.
            return rules.OrderBy(r => r.Id).ToList();
        }

        /// <summary>
        /// Maps the filter name's suffix to a history depth: no suffix gives 0, "2" gives 1 and "3"
        /// gives 2; any other value gives 0.
        /// </summary>
        private static int getRuleHistoryIndex(string ruleFilter)
        {
            switch (ruleFilter)
            {
                case @"RulesOptChange":
                case @"AllLastChange":
                    return 0;

                case @"RulesOptChange2":
                case @"AllLastChange2":
                    return 1;

                case @"RulesOptChange3":
                case @"AllLastChange3":
                    return 2;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Projects each page entry to its list row, with one conclusion row for the parent
        /// followed by one for each of its sub-rules.
        /// </summary>
        private static IEnumerable<object> getRules(List<RuleEntry> page)
        {
            foreach (var ruleEntry in page)
            {
                var userRule = ruleEntry.UserRule;

                // Mirror rules get a "<" before their type, the Int16.MaxValue priority is shown
                // blank, and run times keep two to four decimals, so 1.5 becomes "1.50" and
                // 0.123456 becomes "0.1235". The inverted premise and state are sent only for else
                // rules.
                yield return new
                {
                    id = userRule.Id,
                    state = userRule.State ? "T" : "F",
                    premise = userRule.Premise,
                    conclusions = ruleEntry.EnumRules(false).Select(r => new { r, isInverted = r.IsElse() }).Select(a => new
                            {
                                ruleid = a.r.Id,
                                conclusion = a.r.Conclusion,
                                ruletype = a.r.IsMirror ? $"<{a.r.RawType}" : a.r.RawType,
                                priority = a.r.Priority == System.Int16.MaxValue ? string.Empty : a.r.Priority.ToString(),
                                behavior = (int)a.r.RuleBehavior,
                                autoFix = getAutoFixDisplay(a.r.AutoFixBehavior),
                                incompatOptionBehavior = a.r.IncompatOptionBehavior.ToStringValue(),
                                triggerCount = a.r.ExecutionCount,
                                lastRunTime = a.r.LastExecutionTime.ToString(@"0.00##"),
                                totalRunTime = a.r.TotalExecutionTime.ToString(@"0.00##"),
                                inv = a.isInverted,
                                premInv = a.isInverted ? a.r.Premise : null,
                                stateInv = a.isInverted ? a.r.State ? "T" : "F" : null
                            }).ToArray()
                };
            }
        }

        /// <summary>
        /// Letters always appear in the order L, C, E; no flags give an empty string.
        /// </summary>
        private static string getAutoFixDisplay(AutoFixBehavior afb)
        {
            // Example: Live and Edit flags together produce "LE".
            return
                (afb.HasFlag(AutoFixBehavior.Live) ? @"L" : string.Empty) +
                (afb.HasFlag(AutoFixBehavior.Create) ? @"C" : string.Empty) +
                (afb.HasFlag(AutoFixBehavior.Edit) ? @"E" : string.Empty);
        }

        /// <summary>
        /// Builds the inspection result for a property token "category.property"; a blank id,
        /// missing engine or info, or text that does not match the pattern returns the default
        /// failure.
        /// </summary>
        private static object getPropertyInspectResult(CompatEngine engine, string tokenId, string tokenType)
        {
            var defaultResult = new
            {
                id = tokenId,
                display = tokenId,
                failed = true,
                message = @"Unable to inspect property: " + tokenId
            };

            if (string.IsNullOrWhiteSpace(tokenId)) return defaultResult;
            if (engine == null) return defaultResult;

            var coi = engine.CategoryOptionInfo;
            if (coi == null) return defaultResult;

            var regex = new RegProperty();
            var match = regex.Match(tokenId);

            // A missing category fails with its own message, but a missing property still returns
            // a result whose display holds the failure text and whose tokens are null.
            if (match.Success)
            {
                string catId = match.Groups[@"CATID"].Value;
                string propId = match.Groups[@"PROPID"].Value;

                var cat = coi.GetCategoryById(catId);

                if (cat is null)
                    return new { id = tokenId, failed = true, message = @"Category not included in this model." };

                var prop = cat.GetProperty(propId);
                var unknownPropFailMsg = $@"Unable to resolve property '{propId}' in category '{catId}'";

                return new
                {
                    id = tokenId,
                    display = prop is null ? unknownPropFailMsg : prop.Id,
                    type = tokenType,
                    tokens = getPropTokens(cat, prop, engine, 0),
                    catId
                };
            }
            else
            {
                return defaultResult;
            }
        }

        /// <summary>
        /// Returns a fixed set of eight label/value pairs for the property, or null when the
        /// property or engine is missing.
        /// </summary>
        private static object[] getPropTokens(UserCategory cat, UserProperty prop, CompatEngine engine, int indentLvl)
        {
            if (prop is null || engine == null) return null;

            return new object[] 
            {
                new { label = @"DataType", value = prop.DataType.ToString() },
                new { label = @"Label", value = prop.Label },
                new { label = @"DisplayFormat", value = prop.HasFormat ? prop.InternalFormat.FormatString : @"None" },
                new { label = @"Seq #", value = prop.SeqNo },
                new { label = @"Source", value = engine.GetPropSource(prop.Row) },
                new { label = @"Static", value = prop.IsStatic },
                new { label = @"Nullable", value = (int)prop.Nullability != 0 },
                new { label = @"Prompt on change", value = prop.PromptOnChange },
            };
        }

        /// <summary>
        /// Strips every "C:" from the token to find the category; an unknown category still returns
        /// a result with a "not included" display and null tokens.
        /// </summary>
        private static object getCatInspectResult(CompatEngine engine, string tokenId, string tokenType)
        {
            var defaultResult = new
            {
                id = tokenId,
                display = tokenId.Replace(@"C:", string.Empty),
                failed = true,
                message = @"Unable to inspect category: " + tokenId
            };

            if (string.IsNullOrWhiteSpace(tokenId)) return defaultResult;
            if (engine == null) return defaultResult;

            var coi = engine.CategoryOptionInfo;
            if (coi == null) return defaultResult;

            var cat = coi.GetCategoryById(tokenId.Replace(@"C:", string.Empty));
            string noRuleCatName = @"Category not included in this model.";

            return new
            {
                id = tokenId,
                display = cat is null ? noRuleCatName : cat.Id,
                type = tokenType,
                tokens = getCatTokens(cat, engine, 0)
            };
        }

        /// <summary>
        /// Lists the super category first, then sub-categories, then each option with its state and
        /// nested property tokens; a null category gives null.
        /// </summary>
        private static object[] getCatTokens(UserCategory cat, CompatEngine engine, int indentLvl)
        {
            if (cat is null) return null;

            var tokens = new List<object>();

            if (cat.SuperCategory != null && !string.IsNullOrWhiteSpace(cat.SuperCategory.Id))
                tokens.Add(new { type = @"SuperCategory", display = cat.SuperCategory.Description, id = cat.SuperCategory.Id, tokenId = (string)null });

            if (cat.HasSubCategories)
            {
                foreach (var subCat in cat.EnumSubCategories())
                {
                    tokens.Add(new { type = @"SubCategory", display = subCat.Description, id = subCat.Id, tokenId = (string)null });
                }
            }

            // Each option gets an "S:" token id so the client can inspect it, and its nested
            // property tokens are one level deeper than indentLvl.
            foreach (var opt in cat.EnumOptions())
            {
                tokens.Add(new
                {
                    type = "Option",
                    display = opt.Description,
                    id = opt.Id,
                    tokenId = @"S:" + opt.Id,
                    state = getOptionState(opt),
                    clientId = opt.ClientId,
                    indentLvl,
                    tokens = getOptionTokens(opt, engine, indentLvl),
                    catId = opt.Category.Id
                });
            }

            return tokens.ToArray();
        }

        /// <summary>
        /// Looks the option up by the token with every "S:" removed; when it is not found, display
        /// and catId carry "not included" messages and tokens is null.
        /// </summary>
        private static object getOptionInspectResult(CompatEngine engine, string tokenId, string tokenType)
        {
            var defaultResult = new
            {
                id = tokenId,
                display = tokenId.Replace(@"S:", string.Empty),
                name = tokenId.Replace(@"S:", string.Empty),
                failed = true,
                message = @"Unable to inspect option: " + tokenId
            };

            if (string.IsNullOrWhiteSpace(tokenId)) return defaultResult;
            if (engine == null) return defaultResult;

            var coi = engine.CategoryOptionInfo;
            if (coi == null) return defaultResult;

            var opt = coi.GetOptionById(tokenId.Replace(@"S:", string.Empty));
            string noRuleOptName = @"Option not included in this model.";
            string noRuleCatName = @"Category not included in this model.";

            return new
            {
                id = tokenId,
                display = opt is null ? noRuleOptName : opt.Id,
                fullDisp = tokenId.Replace(@"S:", string.Empty),
                type = tokenType,
                tokens = getOptionTokens(opt, engine, 0),
                catId = opt is null || opt.Category is null ? noRuleCatName : opt.Category.Id,
            };
        }

        /// <summary>
        /// Adds one property token for each property of the option's category, read from the
        /// selection whose description matches the option; a null option gives null.
        /// </summary>
        private static IEnumerable<object> getOptionTokens(UserOption opt, CompatEngine engine, int indentLvl)
        {
            if (opt is null) return null;

            var tokens = new List<RuleToken>();
            int currentIndentLvl = indentLvl + 1;

            var cat = opt.Category;

            foreach (var prop in cat.EnumProperties())
            {
                addPropertyTokens(prop, engine, cat.Id, prop.Id, tokens, currentIndentLvl, opt);
            }

            return tokens;
        }

        /// <summary>
        /// Returns null when there is no engine; otherwise the engine resolves the formula id.
        /// </summary>
        private static RuleFormula resolveFormula(string formulaId, CompatEngine engine)
        {
            if (engine is null) return null;
            return engine.ResolveRuleFormula(formulaId);
        }

        #endregion

        /// <summary>
        /// Converts the rule's evaluation tree into graph nodes; a missing rule, an Invalid-type
        /// rule or a tree that fails to parse each returns a failure object instead.
        /// </summary>
        private static object getGraphTree(IUserRule rule, string ruleId, int pageIndex)
        {
            if (rule is null)
                return new { id = ruleId, failed = true, message = @"UserRule not found" };

            if (rule.Type == RuleType.Invalid)
                return new { id = rule.Id, state = "INVALID", failed = true, message = $@"Invalid rule</br>Unable to load graph." };
            
            // The out tokens are passed along, but the graph is built from the expression tree
            // alone.
            var parseExpr = rule.GetEvaluationTree(out var parseTokens);

            if (parseExpr is null)
                return new { id = ruleId, failed = true, message = $@"Unable to parse rule: {ruleId}" };

            return evaluateParserResult(rule, parseExpr, pageIndex, parseTokens);
        }

        /// <summary>
        /// Wraps the node tree with the rule's summary; a negative page index is sent as null.
        /// </summary>
        private static object evaluateParserResult(IUserRule rule, BPBoolParser.BooleanExpression parseExpr,
            int pageIndex = -1, IList<BPBoolParser.IParseToken> parseTokens = null)
        {
            if (parseExpr is null) return null;

            object graphItems = null;
            // Starts at 0 and is pre-incremented for each node, so the root gets tid 1 and ids
            // follow a depth-first order.
            int index = 0;

            graphItems = recurseGraphTokens(rule, parseExpr, ref index);

            return new
            {
                id = rule.Id,
                name = rule.Id,
                state = rule.State,
                type = rule.RawType,
                premise = rule.Premise,
                conclusion = rule.Conclusion,
                priority = rule.Priority,
                behavior = rule.IncompatOptionBehavior.ToStringValue(),
                pageIndex = pageIndex > -1 ? (int?)pageIndex : null,
                tree = graphItems
            };
        }

        /// <summary>
        /// Shows the node's evaluated value as upper-case text, or N/A when there is no value.
        /// </summary>
        private static RuleTokenDisplayInfo getBoolDisplayText(BPBoolParser.BooleanExpression parseExpr) => new RuleTokenDisplayInfo()
        {
            DisplayId = (parseExpr.Value?.ToString() ?? "N/A").ToUpper()
        };

        /// <summary>
        /// Builds a node for an AND, OR or NOT operation or for a terminal value, then recurses
        /// into each operand, numbering every node before its children. Example: A AND B gives AND
        /// 1, LEAF A 2, TERM 3, LEAF B 4, TERM 5.
        /// </summary>
        private static GraphTreeToken recurseGraphTokens(IUserRule rule, BPBoolParser.BooleanExpression expr,
                         ref int currentIndex, int? parentIndex = null, string prefix = null,
                         string parentOperator = null)
        {
            GraphTreeToken graphToken = null;

            // An operation is flagged invalid when every source token it covers is an operator, a
            // parenthesis or invalid, meaning it has no valid operand; the cast requires the
            // source tokens to be RulePremiseParseToken.
            Func<IEnumerable<RulePremiseParseToken>, bool> isOpPrenthesisOnly = tokens => tokens.All(t => t.IsOperator || t.IsParenthesis || t.IsInvalid);

            if (expr is BPBoolParser.BooleanOperation_And)
            {
                graphToken = buildTreeToken(ref currentIndex, parentIndex, @"AND", prefix,
                    getBoolDisplayText(expr), isOpPrenthesisOnly(expr.Source.SourceTokens.Cast<RulePremiseParseToken>()));
            }
            else if (expr is BPBoolParser.BooleanOperation_Or)
            {
                graphToken = buildTreeToken(ref currentIndex, parentIndex, @"OR", prefix,
                    getBoolDisplayText(expr), isOpPrenthesisOnly(expr.Source.SourceTokens.Cast<RulePremiseParseToken>()));
            }
            else if (expr is BPBoolParser.BooleanOperation_Not)
            {
                graphToken = buildTreeToken(ref currentIndex, parentIndex, @"NOT",
                    prefix, getBoolDisplayText(expr), isOpPrenthesisOnly(expr.Source.SourceTokens.Cast<RulePremiseParseToken>()));
            }
            else if (expr is BPBoolParser.BooleanTerminalValue tExpr)
            {
                graphToken = getTerminalGraphTokens(rule, tExpr, ref currentIndex, parentIndex, prefix);
            }

            // Operands hang under this node's tid; operands of a NOT carry a NOT prefix, and since
            // AddChild allows only two children, an operation with more than two operands throws
            // here.
            if (expr is BPBoolParser.BooleanOperation bOpExpr)
            {
                bool first = false;

                foreach (var child in bOpExpr.Operands)
                {
                    graphToken.AddChild(recurseGraphTokens(rule, child, ref currentIndex,
                        parentIndex: graphToken.tid, prefix: expr is BPBoolParser.BooleanOperation_Not ? @"NOT" : null,
                        parentOperator: first ? graphToken.type : null));

                    first = true;
                }
            }

            return graphToken;
        }

        private static GraphTreeToken getTerminalGraphTokens(IUserRule rule, BPBoolParser.BooleanTerminalValue expr,
                         ref int currentIndex, int? parentIndex, string prefix)
        {
            // A terminal becomes two nodes: a LEAF holding the evaluated value and a TERM child
            // holding the display text.
            var token = (RulePremiseParseToken)expr.Source.SingleToken;
            var curExprToken = buildTreeToken(ref currentIndex, parentIndex, @"LEAF",
                prefix, getBoolDisplayText(expr), token.IsInvalid);

            // When the rule has no display info for the token, its raw text is used for both the
            // id and the raw text.
            var dispInfo = rule.GetTokenDisplayInfo(token.Text) ?? new RuleTokenDisplayInfo()
            {
                DisplayId = token.Text,
                RawText = token.Text
            };

            curExprToken.AddChild(buildTreeToken(ref currentIndex, curExprToken.tid, @"TERM",
                prefix, dispInfo, token.IsInvalid));

            return curExprToken;
        }

        /// <summary>
        /// Increments the shared counter before assigning, so ids are unique within one tree; only
        /// TERM nodes are marked as identifiers.
        /// </summary>
        private static GraphTreeToken buildTreeToken(ref int currentIndex, int? parentIndex, string type,
                         string prefix, RuleTokenDisplayInfo dispInfo, bool isInvalid)
        {
            return new GraphTreeToken()
            {
                tid = ++currentIndex,
                parentid = parentIndex,
                type = type,
                pre = prefix,
                dispRaw = dispInfo.RawText,
                dispId = dispInfo.DisplayId,
                dispDesc = dispInfo.Description,
                dispCat = dispInfo.CatId,
                isIdent = type.IsEqualTo("TERM"),
                isInvalid = isInvalid
            };
        }

        #endregion
    }
}
