using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Messaging;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.BoolExprParser;
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;
using Renlerio.MPC.Common.Web;
using Renlerio.RegexLib.Common;
using Renlerio.RegexLib.WebConfig;
using DataType = Renlerio.Core.Mpc.DataAccess.DataType;

namespace Renlerio.MPC.Common.Rules
{
    [Serializable]
    [DebuggerDisplay("Key: {Key}")]
    public class UserRule : IUserRule
    {
        #region Declarations

        /// <summary>
        /// Sub-rule IDs look like "&lt;rule&gt;|X&lt;n&gt;" or "&lt;rule&gt;|Z&lt;n&gt;",
        /// optionally prefixed "D:" and followed by a '&lt;'-suffix; RULEID captures the primary
        /// rule and SUBTYPE 'Z' marks an else branch.
        /// </summary>
        private const string SubRuleRegexString = @"^(D:)?(?'RULEID'.+)\|(?'SUBTYPE'[XZ])\d+(\<.+)?$";
        /// <summary>
        /// {0} is filled with a rule ID unescaped, so regex metacharacters in that ID change what
        /// the pattern matches.
        /// </summary>
        private const string SubRuleRegexMatchFormat = @"^(D:)?{0}\|[XZ]\d+(\<.+)?$";

        private static readonly RegRulePremise _regRulePremise = new RegRulePremise();
        private static readonly RegNonWhitespace _regNonWS = new RegNonWhitespace();
        private static readonly Regex _regSubRule = new Regex(SubRuleRegexString, RegexOptions.ExplicitCapture | RegexOptions.Singleline);

        private readonly MasterRule _master;
        private bool _noEffects;
        private int _setRuleEvalCount;
        private long _lastRunTime;
        private long _totalRunTime;

        #endregion

        #region Methods
        public bool EvaluateState(int depthCount = 0)
        {
            var state = Element.EvaluateState(depthCount + 1);
            System.Diagnostics.Debug.WriteLine("Evaluating " + this.Id + ": " + this.Premise + "   " + state.ToString());
            Spew.WriteLine(() => $"cc Evaluating {this.Id}: {this.Premise}   {state}");
            return state;
        }
        #endregion

        #region Properties

        public string Id { get { return _master.Id; } }
        public string Premise { get { return _master.Premise; } }
        public string Conclusion { get { return _master.Conclusion; } }
        public string RawType { get { return _master.RawType; } }
        public RuleType Type { get { return _master.Type; } }
        public RuleBehavior RuleBehavior { get { return _master.RuleBehavior; } }
        public bool IsActivePremise { get { return _master.IsActivePremise; } }

        // DEFERRED properties:

        ///<summary>If true, rule evaluation is skipped, unless the user clicked the Save button (in which case it's evaluated).</summary>
        public bool IsDeferred { get { return this._master.RuleBehavior.HasFlag(RuleBehavior.OnSave); } }

        public bool IsRunningDeferredRules { get { return CompatEngine.IsRunningDeferredRules; } }

        ///<summary>If true, the rule is evaluated when the configuration is validated: it is not deferred, or deferred rules are being run.</summary>
        public bool EvalOnValidation { get { return !IsDeferred || IsRunningDeferredRules; } }

        // SUGGEST properties:

        /// <summary>
        /// Returns true if the type of rule maps directly into CF.CT_Rule.SuggestAdd, SuggestRemove, or SuggestLink, false otherwise.
        /// </summary>
        public bool IsSuggestRule
        {
            get
            {
                return RuleType.SuggestAdd == Type || RuleType.SuggestRemove == Type || RuleType.SuggestLink == Type;
            }
        }

        #region EDITING properties

        public bool IsEditingExisting { get { return this.CompatEngine.EditMode == ConfigEditMode.Existing; } }

        #endregion EDITING

        public ShowMessageBehavior ShowMessageBehavior { get { return this._master.ShowMessageBehavior; } }

        public AutoFixBehavior AutoFixBehavior { get { return this._master.AutoFixBehavior; } }

        public bool ShouldAutoFixOnEdit { get { return this._master.ShouldAutoFixOnEdit; } }

        public RuleIncompatOptionBehavior IncompatOptionBehavior { get { return this._master.IncompatOptionBehavior; } }

        public short Priority { get { return this._master.Priority; } }

        public bool IsRuleFlag { get { return _master.IsRuleFlag; } }

        public bool IsMirror { get { return _master.IsMirror; } }

        internal string Message { get; private set; }

        public bool State { get; private set; }

        public IMasterRule MasterRule { get; }

        public bool CopyState(bool newState)
        {
            return State = newState;
        }

        public RuleElement Element { get; private set; }

        internal CompatEngine CompatEngine { get; }

        public int ExecutionCount { get; private set; }

        /// <summary>
        /// Stopwatch ticks divided by 10000 give milliseconds only when the Stopwatch frequency is
        /// 10,000,000 ticks per second; on other hardware the scale differs.
        /// </summary>
        public double LastExecutionTime { get { return _lastRunTime / 10000d; } }

        public double TotalExecutionTime { get { return _totalRunTime / 10000d; } }

        /// <summary>
        /// Internal identifier used by the RuleSetMgr to store and retrieve rules. Rules of type Definition are stored under their Conclusion string, all other rules are stored under their ID.
        /// </summary>
        public string Key { get { return RuleType.Definition == Type ? Conclusion : Id; } }

        /// <summary>
        /// Indicates whether the rule has been fired.
        /// </summary>
        public bool HasRun { get; set; }

        private bool IsCloneInProgress { get { return CompatEngine.IsCloneInProgress; } }

        #endregion Properties

        #region Constructors

        internal UserRule(MasterRule master, CompatEngine compatEngine)
        {
            Debug.WriteLine("Loading rule " + master?.Id + "  " + master?.Premise + " " + master?.Type + " " + master?.Conclusion);
            Spew.WriteLine(() => $"cc Loading rule {master?.Id}  {master?.Premise} {master?.Type} {master?.Conclusion}");

            if (null == master)
                throw new ArgumentNullException("master");

            _master = master;
            MasterRule = this._master;

            this.CompatEngine = compatEngine;
            // ALLOW rules start true so their targets are not excluded before the first
            // evaluation; all other types start false.
            State = RuleType.Allow == this.Type; // Default rule state is false except for ALLOW rules.
        }
        #endregion

        #region IEnumerable<object> Members
        public System.Collections.Generic.IEnumerable<object> EnumRuleComponents()
        {
            // Walks the premise tree depth-first without recursion: nested RuleElements push the
            // current enumerator and descend, and only leaf values are yielded.
            System.Collections.Generic.Stack<IEnumerator<RuleElementItemBase>> stack = new Stack<IEnumerator<RuleElementItemBase>>();
            IEnumerator<RuleElementItemBase> enumerator = Element.EnumItems().GetEnumerator();
            try
            {
                while (true)
                {
                    if (enumerator.MoveNext())
                    {
                        RuleElementItemBase current = enumerator.Current;
                        object value = current?.Value;
                        RuleElement subElement = value as RuleElement;
                        if (subElement != null)
                        {
                            stack.Push(enumerator);
                            enumerator = subElement.EnumItems().GetEnumerator();
                        }
                        else
                        {
                            yield return current?.Value;
                        }
                    }
                    else if (stack.Count > 0)
                    {
                        enumerator.Dispose();
                        enumerator = stack.Pop();
                    }
                    else
                    {
                        break;
                    }
                }
            }
            finally
            {
                enumerator.Dispose();
                while (stack.Count > 0)
                {
                    enumerator.Dispose();
                    enumerator = stack.Pop();
                }
            }
        }
        #endregion

        /// <summary>
        /// Indexes a Rule's premise for faster evaluation.
        /// </summary>
        public void Index()
        {
            try
            {
                // Any parse failure below turns the rule into an invalid no-op instead of
                // propagating.
                MatchCollection m = _regRulePremise.Matches(Premise);
                Spew.WriteLine(() => $"cc Indexing {Id}: {Premise}");
                Element = buildElement(m, 0, m.Count - 1);
                scanForDefinitionTargets();
                buildAtMostOneGroups();
            }
            catch (Exception ex)
            {
                // If the premise is bad, reset it so that the rule will always be a no-op (instead of crashing).
                Log.WriteException(ex, "Error indexing rule " + Id + ": " + Premise);
                // Clearing the premise and marking the type Invalid makes Run return at once for
                // this rule.
                this._master.Premise = string.Empty;
                this._master.Type = RuleType.Invalid;
            }
        }

        public static bool IsSubRule(string id, out string primaryRuleId)
        {
            Match m = _regSubRule.Match(id);
            if (m.Success)
            {
                primaryRuleId = m.Groups["RULEID"].Value;
                return true;
            }
            else
            {
                primaryRuleId = null;
                return false;
            }
        }

        public bool IsSubRule()
        {
            string primaryRuleId;
            return UserRule.IsSubRule(this.Id, out primaryRuleId);
        }

        /// <summary>
        /// Indicates whether the provided rule ID is a subrule of the current rule.  Example:  
        /// If the currnet rule's ID is 'ABC' and the subrule ID is 'ABC|X1', then the 
        /// function will return true, because the subrule applies to the current rule.
        /// </summary>
        /// <param name="ruleId">The ID of the potential subrule</param>
        /// <returns></returns>
        public bool IsSubRuleOf(string ruleId)
        {
            // The pattern is built per call from ruleId, so it is not cached like _regSubRule.
            Regex regSubRuleOf = new Regex(string.Format(SubRuleRegexMatchFormat, ruleId));
            return regSubRuleOf.IsMatch(this.Id);
        }

        public bool IsElse()
        {
            Match m = _regSubRule.Match(Id);
            return m.Success && m.Groups["SUBTYPE"].Value == "Z";
        }

        private void buildAtMostOneGroups()
        {
            // Only AtMostOne rules group their conclusion targets; an empty target list creates no
            // group.
            if (Type == RuleType.AtMostOne)
            {
                var targets = new List<IRuleTarget>();
                buildAtMostOneGroups(this, Conclusion, targets);
                if (targets.Count > 0)
                {
                    AtMostOneGroup.GroupTargets(targets);
                }
            }
        }

        private static void buildAtMostOneGroups(UserRule rule, string ruleExpression, IList<IRuleTarget> ruleTargets)
        {
            string lastCatId = null;
            var regNonWS = new RegNonWhitespace();
            for (Match m2 = regNonWS.Match(ruleExpression); m2.Success; m2 = m2.NextMatch())
            {
                string token = m2.Value;
                var target = rule.GetRuleTarget(token);
                if (target == null)
                {
                    // The GetRuleTarget function didn't identify a valid target, so check to see whether 
                    // the token is an AND Operator.  If so, produce a warning message that AND Operators should not
                    // be used in AMO rules.
                    if (RuleType.Definition == rule.Type && token.AreEqual("AND"))
                        Log.WriteWarning($"Definition rule '{rule.Id}' is used in an AtMostOne (AMO) rule, but contains the AND operator in its Premise.");

                    // Either an operator token or an invalid option id was encountered.
                    continue;
                }
                var ruleTargetType = target.GetType();
                // A target already collected with the same runtime type and ID is skipped, so
                // duplicates in the conclusion are grouped once.
                if (ruleTargets.Any(x => ruleTargetType == x.GetType() && x.Id.AreEqual(target.Id)))
                    continue;

                // The conflict test uses the category seen just before, so only a change of
                // category next to an always-required one is reported.
                bool reported = false;
                switch (target)
                {
                    case UserRuleCategory ruleCat:
                        if (IsRequiredCategoryConflict(ruleCat.Master, lastCatId))
                            reported = true;
                        lastCatId = ruleCat.Master.Id;
                        break;

                    case UserRuleOption ruleOpt:
                        if (IsRequiredCategoryConflict(ruleOpt.Category.Master, lastCatId))
                            reported = true;
                        lastCatId = ruleOpt.Category.Master.Id;
                        break;

                    // Definition targets are left out of the group entirely.
                    case DefinitionTarget defTarget:
                        // This is the extra test to support definition rules in AMO rules. We just need to ignore them.
                        continue;
                }

                if (reported)
                {
                    Log.WriteWarning($"AtMostOne (AMO) rule '{rule.Id}' contains a conclusion with a required target: {target.Id}.");
                }

                ruleTargets.Add(target);
            }
        }

        private RuleElement buildElement(MatchCollection matches, int first, int last, bool isSubElement = false)
        {
            // Util function to parse a premise rule string into a tree where the leaves are:
            // Option IDs (which are Guids, and are preceeded by "S:" in the parse),   
            // Not operator,   Or operator,   And operator,   parentheses
            RuleElement re = new RuleElement(this, CompatEngine);
            IUserCategory tryUseCat = null;
            IUserCategory cat = null;
            // isSingleCat stays true only while every operand is an option of the same category;
            // any category, formula or definition token clears it.
            bool isSingleCat = true;
            for (int i = first; i <= last; i++)
            {
                string val = matches[i].Value;
                // Each token's first character picks its kind; for S, C, F and D the ID follows a
                // two-character prefix such as "S:".
                switch (val[0])
                {
                    case 'S':
                        var opt = this.CompatEngine.CategoryOptionInfo.GetOptionById(val.Substring(2)) as UserRuleOption;
                        if (opt != null)
                        {
                            re.AddItem(opt, this);
                            if (isSingleCat)
                            {
                                tryUseCat = opt.Category;
                                if (null != cat && !ReferenceEquals(cat, tryUseCat))
                                    isSingleCat = false;

                                cat = tryUseCat;
                            }
                        }
                        else
                        {
                            // An unknown ID is kept as its raw string rather than dropped, so the
                            // tree still has an operand in that position.
                            re.AddItem(val);
                        }
                        break;

                    case 'C':
                        var cat1 = this.CompatEngine.CategoryOptionInfo.GetCategoryById(val.Substring(2)) as UserRuleCategory;
                        if (cat1 != null)
                        {
                            re.AddItem(cat1, this);
                        }
                        else
                        {
                            re.AddItem(val);
                        }
                        isSingleCat = false;
                        break;

                    case 'F':
                        var rFormula = CompatEngine.RuleFormulas[val.Substring(2)];
                        if (rFormula != null)
                        {
                            re.AddItem(rFormula, this);
                        }
                        else
                        {
                            re.AddItem(val);
                        }
                        isSingleCat = false;
                        break;

                    case 'D':
                        var defRule = CompatEngine.RuleMgr[CompatEngine.Rules][val.Substring(2)] as UserDefRule;
                        if (defRule != null)
                        {
                            re.AddItem(defRule, this);
                        }
                        else
                        {
                            re.AddItem(val);
                        }
                        isSingleCat = false;
                        break;

                    case 'A':
                        re.AddItem(RuleOperator.And);
                        break;

                    case 'O':
                        re.AddItem(RuleOperator.Or);
                        break;

                    case 'N':
                        re.AddItem(RuleOperator.Not);
                        break;

                    case '(':
                        i++;
                        var startPos = i;
                        // The loop leaves i one past the matching ')'; the decrement below puts it
                        // on that ')' so the outer i++ moves past it. An unbalanced '(' runs off
                        // the end of the matches and throws, which Index catches.
                        for (int p = 1; p > 0; i++)
                        {
                            val = matches[i].Value;
                            if (val[0] == ')') --p;
                            else if (val[0] == '(') ++p;
                        }
                        --i;
                        // startPos..endPos is the span strictly inside the parentheses. Example:
                        // tokens "( S:a O S:b )" starting at 0 give startPos 1 and endPos 3.
                        var endPos = i - 1;
                        re.AddItem(buildElement(matches, startPos, endPos, true));
                        break;
                }
            }
            if (isSingleCat)
            {
                re.SingleCat = cat; //Is needed for mirror rules.
                // A required single-category mirror ALLOW premise gains "OR NOT category", so it
                // also holds while that category has nothing selected. Sub-elements are skipped so
                // the clause is added once, at the top level only.
                if (this._master.IsMirror && this.Type == RuleType.Allow && cat != null && cat.Required && !isSubElement)
                {
                    re.AddItem(RuleOperator.Or);
                    re.AddItem(RuleOperator.Not);
                    re.AddItem((UserRuleCategory)cat, this);
                }
            }
            return re;
        }

        private void scanForDefinitionTargets(int level = 0)
        {
            // Definition targets are added to the CompatEngine.DefinitionTargets collection
            // when the rules are loaded.

            string ruleExpr = level == 0 ? Conclusion : Premise;
            // Cheap pre-check that skips tokenizing when no definition reference is present.
            if (!ruleExpr.Contains("D:")) return;

            for (Match m2 = _regNonWS.Match(ruleExpr); m2.Success; m2 = m2.NextMatch())
            {
                string token = m2.Value;
                if (token[0] != 'D') continue;
                string id = token.Substring(2);
                if (this.CompatEngine.DefinitionTargets.GetById(id) == null)
                {
                    IUserRule defineTargetRule;
                    this.CompatEngine.RuleMgr[this.CompatEngine.Rules].TryGetValue(id, out defineTargetRule);
                    var defTargetRuleCheck = defineTargetRule as UserRule;
                    if (defTargetRuleCheck != null)
                    {
                        this.CompatEngine.DefinitionTargets.Add(defTargetRuleCheck);
                        // Recursion into nested definitions stops after level 5 so cyclic
                        // definition references cannot recurse forever; deeper references are only
                        // logged.
                        if (level > 4)
                            Log.WriteDiagIf(2, "Maximum depth (5) of definition rule recursion reached.");
                        else
                            defTargetRuleCheck.scanForDefinitionTargets(level + 1);
                    }
                }
            }
        }

        protected bool StateChange(int depthCount = 0)
        {
            // Works with Run function to determine whether to alert the user about a Rule's firing, and whether
            // the rule evaluates to TRUE.

            CompatEngine.RuleTracker.Reset();
            bool newState = EvaluateState(depthCount);
            // Reports whether the state flipped, and stores the new state as a side effect either
            // way.
            bool isNewState = newState != State;
            State = newState;
            return isNewState;
        }

        public void Run(UserState state)
        {
            // Invalid rules, rules whose last run found no targets, and any run during a clone are
            // skipped.
            if (!((RuleType.Invalid != Type) && !_noEffects) || IsCloneInProgress)
                return;
            if (IsDeferred && !IsRunningDeferredRules)
                return;  // Defer the rule with errors until save.

            // Read once so a load completing mid-run cannot change the skip decision below.
            bool loadComplete = CompatEngine.LoadComplete;  // Keep a copy of this value so that in the rare event the load completes and a recalc happens just after the below line which would set this.HasRun to false. (WEB-3155)
            Spew.WriteLine(() => $"cc running rule {Id}:    {Premise}  {RawType}  {Conclusion}");

            // There is a condition where rule recursion would happen and this.HasRun would be false; for example, a
            // Zero-Out-a-Category rule would be inside a child rule that was run prior to the parent rule being run.  
            // We need to allow the evaluation to happen only if the rule has not been run yet, but always evaluate it
            // if its state changes (this will let it fall through to the logic below this point.)
            // We also need to evaluate the rule when its premise is active and its evaluation state is True.  This assures
            // that we will always evaluate an All-True Definition rule at the end of the rule execution, as its state might be affected
            // by other rule targets that were set after the Definition rule was fired.
            if ((!this.StateChange() && (loadComplete != false) && HasRun) && !(IsActivePremise && State))
                return;

            // Log output to the diagTracking History.
            IMessageChannel diagChan = MessageHelper.GetDiagOutputChannel();
            diagChan.Send(2, () => string.Format("Rule: {0} : {1}", Id, State ? "TRUE" : "FALSE"));

            // Add this rule to the collection of rules we have run (note: rules with errors, referenced in Definition rule premises are handled elsewhere).
            CompatEngine.RulesLastRun.Add(this);
            CompatEngine.RulesExecutionMgr.RegisterRule(this);

            Debug.WriteLine("firing rule " + State.ToString().Substring(0, 1) + " " + Id + ":    " + Premise + "  " + RawType + "  " + Conclusion);
            Spew.WriteLine(() => $"cc firing rule {State.ToString().Substring(0, 1)} {Id}:    {Premise}  {RawType}  {Conclusion}");
            Stopwatch runTime = Stopwatch.StartNew();

            switch (Type)
            {
                case RuleType.Message:
                    if (State && ShouldDisplayMessage())
                        CompatEngine.MessageSet.Add(UIMessageType.General, GetRuleMessage(), ruleId: Id);
                    break;

                case RuleType.Set:
                    // Changes the value of a specified property of a specified option or category.
                    // Read rule and message will be the first.  May want to move further up.
                    if (!State
                        || _master.SetRuleTargets == null) break;
                    if (shouldRunSetRule())
                    {
                        CompatEngine.RulesExecutionMgr.SetCurrentRuleIndex(this);
                        updateSetRuleTargets(state);
                    }
                    break;

                default:
                    var shouldDisplayRecommendation = false;
                    var showRecommendedAdd = true;
                    _noEffects = true;
                    RuleSetMgr rules = CompatEngine.RuleMgr;
                    for (Match m2 = _regNonWS.Match(Conclusion); m2.Success; m2 = m2.NextMatch())
                    {
                        IRuleTarget target = GetRuleTarget(m2.Value);
                        var defTarget = target as DefinitionTarget;
                        if (defTarget != null && defTarget.Rule.Type == RuleType.Invalid)
                            continue;

                        if (target == null) continue;
                        _noEffects = false;
                        // On a true rule in which the target is in the conclusion, we ex/=allow the target, and check for a potential causal relation
                        if (State && (Type == RuleType.Exclude) || (!State && (Type == RuleType.Allow || Type == RuleType.Link)))
                        {
                            UpdateRuleEffectsList(target, RuleEffectType.Excluded, Priority);
                            if (Type == RuleType.Allow) target.UpdatePriority(RuleEffectType.Allowed, -1);
                            checkReqExcOnExclude(target);
                        }

                        // The mirror of the case above: the conditions under which this rule's
                        // exclusion is lifted.
                        if (!State && (Type == RuleType.Exclude) || (State && (Type == RuleType.Allow || Type == RuleType.Link)))
                        {
                            UpdateRuleEffectsList(target, RuleEffectType.Excluded, -1, true);
                            if (Type == RuleType.Allow) target.UpdatePriority(RuleEffectType.Allowed, Priority);
                            checkReqExcOnExclude(target);
                        }

                        if (State && (Type == RuleType.Require || Type == RuleType.Link))
                        {
                            UpdateRuleEffectsList(target, RuleEffectType.Required, Priority);
                            CheckReqExc(target, Type == RuleType.Exclude);
                        }

                        if (!State && (Type == RuleType.Require || Type == RuleType.Link))
                        {
                            UpdateRuleEffectsList(target, RuleEffectType.Required, -1, true);
                            CheckReqExc(target, Type == RuleType.Exclude);
                        }

                        if (State && (Type == RuleType.Error)) addRule(rules, target.ErrorBy);
                        if (!State && (Type == RuleType.Error)) deleteRuleWithCheck(rules, target.ErrorBy);

                        // Suggest-add applies only to unselected targets and suggest-remove only
                        // to selected ones.
                        if (State && ((0 == target.SelCount && Type == RuleType.SuggestAdd) || (0 < target.SelCount && Type == RuleType.SuggestRemove)))
                        {
                            // This part of the code is executed from a rule evaluation process AFTER an.
                            // option has been clicked, and creates the list of suggest options if the
                            // user has chosen to auto-fix all selectable suggest options.  This is different
                            // than the re-initialization of the rule code on the load of a configuration,
                            // which is what generates the list when all the options in the list are not
                            // selectable (see CompatEngine.FireRulesOnLoad().
                            if (CompatEngine.ShouldAutoFix(AutoFixBehavior) && !ShouldDisplayMessage())
                            {
                                addRule(rules, Type == RuleType.SuggestAdd ? target.SuggestedToAddBy : target.SuggestedToDelBy);
                            }
                            else
                            {
                                shouldDisplayRecommendation = true;
                                showRecommendedAdd = Type == RuleType.SuggestAdd;
                            }
                        }

                        if (!State && CompatEngine.ShouldAutoFix(this.AutoFixBehavior)
                            && (RuleType.SuggestAdd == this.Type || RuleType.SuggestRemove == this.Type))
                        {
                            // If the rule is false, we just need to assure that the rule has been removed from the configuration, which might be needed if the
                            // rule wasn't removed during a CompatEngine.Clone() operation.  Unlike the "True" state above, we can always delete the "False" state
                            // here, because this is a logical opposite that the rule wasn't true, so it doesn't belong in the configuration.
                            RuleSetRef suggestedRules = (this.Type == RuleType.SuggestAdd) ? target.SuggestedToAddBy : target.SuggestedToDelBy;
                            deleteRuleWithCheck(rules, suggestedRules);
                        }

                        if (this.Type == RuleType.SuggestLink)
                        {
                            // This is the same logic as above, but for a "Link" suggest rule.
                            var needToAddRecommendation = State && target.SelCount == 0;
                            var needToDelRecommendation = !State && target.SelCount > 0;
                            if (needToAddRecommendation || needToDelRecommendation)
                            {
                                if (this.CompatEngine.ShouldAutoFix(this.AutoFixBehavior) && !this.ShouldDisplayMessage())
                                {
                                    // We do not need to put up a recommendation in this case, because the Suggest Rule
                                    // will take care of merely turning on or off the rule. The next block of logic is
                                    // to display a recommendation to process all the targets listed in the premise,
                                    // which would consume more processing time in this degenerate case.
                                    addRule(rules, needToAddRecommendation ? target.SuggestedToAddBy : target.SuggestedToDelBy);
                                }
                                else
                                {
                                    shouldDisplayRecommendation = true;
                                    showRecommendedAdd = needToAddRecommendation;
                                }
                            }
                            else
                            {
                                if (this.CompatEngine.ShouldAutoFix(this.AutoFixBehavior))
                                {
                                    // In the "False" state, remove the Suggest Rule entirely (not deactivate it) from the configuration. (WEB-2344)
                                    deleteRuleWithCheck(rules, target.SuggestedToAddBy);
                                    deleteRuleWithCheck(rules, target.SuggestedToDelBy);
                                }
                            }
                        }
                    }

                    // Any real target queues this rule for forward-chain checks.
                    if (!_noEffects) addRule(rules, CompatEngine.FwChainChecks);

                    if (shouldDisplayRecommendation)
                    {
                        var messageType = showRecommendedAdd ? UIMessageType.SuggestAdd : UIMessageType.SuggestRemove;
                        IRuleTarget[] recTargets = Type == RuleType.SuggestLink
                            ? GetSuggestedLinkRuleTargets(showRecommendedAdd)
                            : GetSuggestedRuleTargets();
                        // A recommendation message goes out only when at least one target still
                        // qualifies after filtering out excluded targets.
                        if (recTargets.Any() && ShouldDisplayMessage())
                        {
                            CompatEngine.RuleLastRunAffectingOptions.Add(this);
                            CompatEngine.MessageSet.Add(messageType, GetRuleMessage(), recTargets.Select(t => new UIMessageSuggestItem(t)), autoFix: CompatEngine.ShouldAutoFix(AutoFixBehavior), affectedState: State, ruleId: Id);
                        }
                    }
                    break;
            }

            HasRun = true;

            // Timing covers only the effect phase, not the state evaluation above.
            runTime.Stop();
            ExecutionCount++;
            this._lastRunTime = runTime.ElapsedTicks;
            this._totalRunTime += this._lastRunTime;
        }

        public bool ShouldDisplayMessage()
        {
            bool result;
            // None always hides messages; at runtime only the Live flag counts; otherwise Create
            // applies to new configurations and Edit to existing ones.
            if (this.ShowMessageBehavior == ShowMessageBehavior.None)
            {
                result = false;
            }
            else if (this.CompatEngine.IsAtRuntime)
            {
                result = this.ShowMessageBehavior.HasFlag(ShowMessageBehavior.Live);
            }
            else
            {
                result = (this.CompatEngine.EditMode == ConfigEditMode.New
                            && this.ShowMessageBehavior.HasFlag(ShowMessageBehavior.Create))
                         || (this.CompatEngine.EditMode == ConfigEditMode.Existing
                            && this.ShowMessageBehavior.HasFlag(ShowMessageBehavior.Edit));
            }
            return result;
        }

        private bool shouldRunSetRule()
        {
            bool result;
            if (IsEditingExisting)
            {
                result = AutoFixBehavior.HasFlag(this.CompatEngine.IsAtRuntime ? AutoFixBehavior.Live : AutoFixBehavior.Edit);
            }
            else // new
            {
                // For a new configuration a SET rule runs again only once loading is complete, or
                // the first time before that.
                result = AutoFixBehavior.HasFlag(AutoFixBehavior.Create) && (this.CompatEngine.LoadComplete || !HasRun);
            }
            return result;
        }

        private void updateSetRuleTargets(UserState state)
        {
            // More than five runs of this SET rule count as a loop; the counter resets and this
            // pass is skipped, so evaluation resumes on the next call.
            if (++this._setRuleEvalCount > 5)
            {
                // If a rule has been evaluated more than 5 times in this configuration, it is considered
                // to be within an endless loop, so reset
                Log.WriteDiagIf(3, () => $"Detected Rule Loop: '{Id}' was evaluated {_setRuleEvalCount} times before evaluation stopped.");
                ResetSetRuleCounter();
                return;
            }

            var messageItems = new List<UIMessageItem>();
            var changeableProps = new HashSet<UserProperty>();

            // move any "ALL" targets to the front of the list, so category specific
            // targets (which would be overwritten by "ALL") are always set last, if needed
            foreach (var setRuleTarget in _master.SetRuleTargets.OrderByDescending(t => t.TargetOptionId.IsEqualTo("All")))
            {
                // we can use the below value for performance improvements below;
                // note that for ALL we do not change the referenced value.
                var typeOfRefAndTargetPropertyAreIdentical = true;

                // The below custom string will be used for all selections if all records have
                // the identical type; otherwise, the below string is always populated from the
                // selection.
                var refStr = string.Empty;

                foreach (var sel in enumSelections(setRuleTarget))
                {
                    // The localized reset token restores the property's default value instead of
                    // setting a literal.
                    if (setRuleTarget.Value.Equals(StringCache.GetStrings(state)["RUL_SET_RESET"]))
                    {
                        setTargetToDefaultValue(sel, setRuleTarget, messageItems, changeableProps);
                    }
                    else if (PropertyFormulaToken.TextIsPropertyToken(setRuleTarget.Value))
                    {
                        var propToken = new PropertyFormulaToken(setRuleTarget.Value);
                        if (!propToken.IsValid) continue;
                        // this next line is very important, because it defines whehter the below code will be the same for all selections or not.
                        if (typeOfRefAndTargetPropertyAreIdentical)
                        {
                            refStr = getPropRefVal(propToken.CatId, sel, propToken.PropId);
                            typeOfRefAndTargetPropertyAreIdentical = false;
                        }

                        setTargetPropToProvidedValue(sel, setRuleTarget, refStr, messageItems, changeableProps);
                    }
                    else
                    {
                        setTargetPropToProvidedValue(sel, setRuleTarget, setRuleTarget.Value, messageItems, changeableProps);
                    }
                }
            }

            if (messageItems.Count > 0)
            {
                CompatEngine.MessageSet.Add(UIMessageType.SetPropValue, GetRuleMessage(), messageItems, AutoFixBehavior.HasFlag(AutoFixBehavior.Live), affectedState: State, ruleId: this.Id);
                CompatEngine.ChangeableProps.AddRange(changeableProps);
            }

            // When values are applied directly instead of shown as a message, formulas are
            // recalculated at once so later rules read the new values.
            if (!ShouldDisplayMessage())
            {
                // We have to reinit the fp as the values are applied (due to another rule possibly being reapplied)
                // otherwise another rule get's the value if it is applied after and the first results in a wrong message
                // going out to the UI. This means no more practical multi rule setting is possible, when we have the
                // setting of properties done in the fp directly. Need to have this changed to a central backing store.
                // PRJ_32286 ST4 Needing to implement the central backing store. (WEB-8697/REB-47)
                CompatEngine.Fps.Recalculate();
            }
            CompatEngine.FwChainSetRules = true;
        }

        private void setTargetPropToProvidedValue(Selection sel, SetRuleTarget target, string newValue, List<UIMessageItem> messageItems, HashSet<UserProperty> changeableProps)
        {
            UserProperty targetProp = sel.Category.GetProperty(target.TargetCatPropId);
            if (targetProp == null)
            {
                Log.WriteWarningIf(1, () => $"SET rule '{this.Id}' targets unresolved property [{sel.Category.Id}.{target.TargetCatPropId}].");
                return;
            }
            if (!targetProp.IsEditable)
            {
                Log.WriteWarningIf(1, () => $"SET rule '{this.Id}' targets non-editable property [{sel.Category.Id}.{target.TargetCatPropId}].");
                return;
            }

            if (ShouldDisplayMessage())
            {
                // We must check if the target prop was already set before in another message item in our list.
                // If yes we have to replace the item as otherwise it will produce the message multiple times.
                string fullClientId = targetProp.GetControlClientId(sel);
                // One message item per client control: a later write to the same property replaces
                // the earlier item instead of duplicating it.
                int index = messageItems.FindIndex(i => i.Target.ClientId == fullClientId);
                if (index != -1)
                {
                    var setPropDescription = getSetPropDescription(sel, newValue, targetProp);
                    messageItems[index] = new UIMessageItem(targetProp, sel, setPropDescription, newValue);
                }
                else
                {
                    var setPropDescription = getSetPropDescription(sel, newValue, targetProp);
                    messageItems.Add(new UIMessageItem(targetProp, sel, setPropDescription, newValue));
                    changeableProps.Add(targetProp);
                }
            }
            else
            {
                CompatEngine.RulesExecutionMgr.RegisterChangeForProperty(sel.Option, targetProp, newValue);
                CompatEngine.Fps.SetProperty(newValue, targetProp.Row, sel.Col);
            }
        }

        private static FormatString getSetPropDescription(Selection sel, string newValue, UserProperty targetProp)
        {
            return FormatString.New(StringCache.GetStrings()["RUL_SET_NEWVAL"]).
                   AddParam("TARGETPROPLABEL", targetProp, x => x.Label).
                   AddParam("TARGETOPTDESC", sel, x => x.Description).
                   AddParam("TARGETCATDESC", sel.Category, x => x.Description).
                   AddParam("NEWVALUE", targetProp.ApplyFormat(newValue));
        }

        private string getPropRefVal(string catId, Selection sel, string propId)
        {
            // when the catId portion of the property token is null, the token is referring
            // to a property in the same category
            if (catId == null)
            {
                UserProperty refProp = sel.Category.GetProperty(propId);
                // With no category in the token, the referenced property is read from the
                // selection's own category.
                return CompatEngine.GetPropValue(sel, refProp.Row).ToString();
            }

            UserCategory cat = CompatEngine.CategoryOptionInfo.GetCategoryById(catId);
            if (cat == null)
            {
                Log.WriteErrorIf(1, $"SET rule '{Id}' cannot set the value of '{propId}' because category '{catId}' does not exist in this series; the SET rule target will be ignored.");
                return String.Empty;
            }
            // With nothing selected there is no value to copy; the empty string returned is used
            // as the new value.
            if (cat.SelCount == 0)
            {
                Log.WriteErrorIf(1, $"SET rule '{Id}' cannot set the value of '{propId}' because category '{catId}' has no selections; the SET rule target will be ignored.");
                return String.Empty;
            }
            UserProperty catProp = cat.GetProperty(propId);
            // Only the first selection of the referenced category supplies the value.
            return CompatEngine.GetPropValue(cat.FirstSelection(), catProp.Row).ToString();
        }

        private void setTargetToDefaultValue(Selection sel, SetRuleTarget target, List<UIMessageItem> messageItems, HashSet<UserProperty> changeableProps)
        {
            if (ShouldDisplayMessage())
            {
                // We must check if the target prop was already set before in another message item in our list.
                // If yes we have to replace the item as otherwise it will produce the message multiple times.
                UserProperty targetProp = sel.Category.GetProperty(target.TargetCatPropId);
                string fullClientId = targetProp.GetControlClientId(sel);
                int index = messageItems.FindIndex(i => i.Target.ClientId == fullClientId);
                if (index != -1)
                {
                    var resetPropDescription = getResetPropDescription(sel, targetProp);
                    messageItems[index] = new UIMessageItem(targetProp, sel, resetPropDescription, target.Value);
                }
                else
                {
                    var resetPropDescription = getResetPropDescription(sel, targetProp);
                    messageItems.Add(new UIMessageItem(targetProp, sel, resetPropDescription, target.Value));
                    changeableProps.Add(targetProp);
                }
            }
            else
            {
                sel.ReInitProperty(target.TargetCatPropId, target.Value);
            }
        }

        private static FormatString getResetPropDescription(Selection sel, UserProperty targetProp)
        {
            return FormatString.New(StringCache.GetStrings()["RUL_SET_DEFAULTVAL"])
                                   .AddParam("TARGETPROPLABEL", targetProp, x => x.Label)
                                   .AddParam("TARGETOPTDESC", sel, x => x.Description)
                                   .AddParam("TARGETCATDESC", sel.Category, x => x.Description);
        }

        private IEnumerable<Selection> enumSelections(SetRuleTarget target)
        {
            UserCategory cat = CompatEngine.CategoryOptionInfo.GetCategoryById(target.TargetCatId);
            if (cat == null) yield break;
            // "All" targets every selection in the category; otherwise only selections of the
            // named option.
            if (target.TargetOptionId.IsEqualTo("All"))
            {
                foreach (Selection sel in cat.EnumSelections())
                    yield return sel;

                yield break;
            }
            foreach (Selection sel in cat.EnumSelections().Where(s => s.Option.Id.IsEqualTo(target.TargetOptionId)))
                yield return sel;
        }

        internal void CheckReqExc(IRuleTarget target, bool isExclude)
        {
            IUserCategory cat = null;
            RuleElement targetRuleElement = null;

            if (Type != RuleType.Require && Type != RuleType.Link) return; // not a required or linked rule do nothing

            // we have 2 cases here: 
            // a)	rule where conclusion has required targets to check whether it has any requirements

            var ruleOpt = target as UserRuleOption;
            if (ruleOpt != null) cat = ruleOpt.Category;

            // b)	definition rules that have a conclusion containing options or category selections
            var defTarget = target as DefinitionTarget;
            if (defTarget != null)
            {
                targetRuleElement = defTarget.Rule.Element;
                cat = targetRuleElement.CatForReqExc();
            }

            // Only single-select categories are handled; multi-select categories, or no resolvable
            // category, return without changes.
            if (cat == null || cat.IsMultiSelect) return; // we only handle single select or multi/single selects case, not multi/multi 

            // here we have a few issues: 
            // 1) for case where all options have to be excluded if a required conclusion becomes false
            // 2) we can also have a situation where only some options should be excluded, because 1 or more are satisfying the require from other premises
            // 3) we can have a situation where the first required rule that is false (based on count of selections (en/disabled/false))
            //  was not initially caused by the conclusion which as changed to false
            // 4) if non of the checks, (3) to (4), we are getting an infinite loop 

            if (!isExclude)
            {
                Action<UserRuleOption, RuleSetRef> checkReqExcFunc;
                // If this rule is among the target's requirers the sibling options get excluded;
                // otherwise this rule's exclusion of them is lifted.
                if (this.CompatEngine.RuleMgr[target.RequiredBy].Any(kvp => kvp.Value == this))
                    checkReqExcFunc = (opt, rcr) =>
                        {
                            this.UpdateRuleEffectsList(opt, RuleEffectType.Excluded, this.Priority);  // This is the effect we want to undo for ALL rules that were running.
                            this.CompatEngine.AddTouchedItem(opt);
                        };
                else
                    checkReqExcFunc = (opt, rcr) =>
                        {
                            UpdateRuleEffectsList(opt, RuleEffectType.Excluded, -1, true);
                            this.CompatEngine.AddTouchedItem(opt);
                        };
                foreach (UserRuleOption opt in cat.EnumRuleOptions())
                {
                    // Get the options that do not belong to the target element (WEB-3346)
                    bool rcBool = ruleOpt == null ? !targetRuleElement.OptionExists(opt) : opt != ruleOpt;
                    if (rcBool)
                        checkReqExcFunc(opt, opt.ReqExcludedBy);
                }
            }
        }

        private void checkReqExcOnExclude(IRuleTarget target)
        {
            IUserCategory cat = null;
            RuleSet requiredByRules = null;

            var ruleOpt = target as UserRuleOption;
            if (ruleOpt != null)
            {
                cat = ruleOpt.Category;
                requiredByRules = ruleOpt.GetRequiredByRules();
            }

            var defTarget = target as DefinitionTarget;
            bool isExclude;
            if (defTarget != null)
            {
                RuleElement re = defTarget.Rule.Element;
                cat = re.CatForReqExc();
                requiredByRules = defTarget.GetRequiredByRules();
            }

            if (cat == null || cat.IsMultiSelect) return; // in case of (target being in the premise)

            // The flag passed on is true only for EXCLUDE rules.
            isExclude = this.Type == RuleType.Exclude;  // only exclude rules satisfy the condition (those that were always on, but not the excluded rule)

            // Each rule requiring the target re-checks its sibling exclusions.
            foreach (UserRule ur in requiredByRules.EnumRules(false))
                ur.CheckReqExc(target, isExclude);
        }

        public void UpdateIncompatOptionBehavior()
        {
            for (Match m2 = _regNonWS.Match(Conclusion); m2.Success; m2 = m2.NextMatch())
            {
                IRuleTarget target = GetRuleTarget(m2.Value);
                if (target == null) continue;

                if (this.introducingExclusion() || this.removingExclusion())
                {
                    RuleSet tRuleSet = this.CompatEngine.RuleMgr[target.ExcludedBy];
                    // Take the rule with the highest UI priority.
                    IUserRule tRule = tRuleSet.EnumRules(false).OrderBy(r => r.Priority).FirstOrDefault();
                    if (tRule != null)
                    {
                        // Update the options and inactive options for the target
                        // based on the value in the rule. (WEB-2440)
                        target.UpdateIncompatOptionBehavior(tRule.IncompatOptionBehavior);

                        // If the rule that is making the change is a category rule,
                        // get the options and inactive options in the rule, and update them 
                        // based on the value in the rule. (WEB-2440)
                        var ruleCat = target as UserRuleCategory;
                        if (ruleCat != null)
                        {
                            checkRuleOptions(ruleCat, tRule);
                        }
                    }
                    else
                    {
                        var ruleOpt = target as UserRuleOption;
                        var ruleCat = ruleOpt?.Category as UserRuleCategory;
                        if (ruleCat?.ExcludedBy != null)
                        {
                            tRuleSet = this.CompatEngine.RuleMgr[ruleCat.ExcludedBy];
                            tRule = tRuleSet.EnumRules(false).OrderBy(r => r.Priority).FirstOrDefault();
                            if (tRule != null)
                            {
                                checkRuleOptions(ruleCat, tRule);
                            }
                        }
                    }
                }
            }
        }

        private static void checkRuleOptions(UserRuleCategory ruleCat, IUserRule rule)
        {
            foreach (UserRuleOption ruleOpt in ruleCat.EnumRuleOptions())
            {
                ruleOpt.UpdateIncompatOptionBehavior(rule.IncompatOptionBehavior);
            }
        }

        private bool removingExclusion()
        {
            return (!State && this.Type == RuleType.Exclude) || (State && (this.Type == RuleType.Allow || this.Type == RuleType.Link));
        }

        private bool introducingExclusion()
        {
            return (State && this.Type == RuleType.Exclude) || (!State && (this.Type == RuleType.Allow || this.Type == RuleType.Link));
        }

        public void ProcessEffects(CompatEngine.DelayRecalcContext delayRecalcContext = null)
        {
            // This function processes the message rule effects of the rule, and should be
            // called on True and False state when the rule is assumed to be true, allowing
            // false state to be processed if we need to toggle a rule.
            CompatEngine.RulesExecutionMgr.SetCurrentRuleIndex(this);
            RegNonWhitespace regNonWS = new RegNonWhitespace();
            for (Match m2 = regNonWS.Match(Conclusion); m2.Success; m2 = m2.NextMatch())
            {
                IRuleTarget target = GetRuleTarget(m2.Value);
                if (target == null) continue;

                CompatEngine.RulesExecutionMgr.RegisterRuleTarget(target);

                CompatEngine.CheckTarget(target, this, false, false, delayRecalcContext);
            }
        }

        public string GetRuleMessage()
        {
            // A cached message is reused, except for SuggestAdd rules, which always re-query.
            if (Message == null || this.Type == RuleType.SuggestAdd)
            {
                // Retrieve the message from the db, since we didn't get it out of a saved configuration, or this is a dynamic rule with variable text.

                bool isLangInvariant = CompatEngine.CategoryOptionInfo.IsLanguageInvariant;
                var query = isLangInvariant ?
                            "SELECT r.Message FROM dbo.CT_Rule r WHERE r.PublishSetID = @publishSetID AND r.RuleID = @ruleID " :
                            "SELECT ISNULL(rl.Message, r.Message) FROM dbo.CT_Rule r LEFT OUTER JOIN dbo.CT_Rule_Lang rl ON r.PublishSetID = rl.PublishSetID AND r.RuleID = rl.RuleID AND rl.LangID = @langID WHERE r.PublishSetID = @publishSetID AND r.RuleID = @ruleID";
                using (var cmd = new DataCommand(query))
                {
                    if (!isLangInvariant)
                        cmd.AddParameter("@langID", DataType.Char, 15).Value = CompatEngine.CategoryOptionInfo.Language.Name;
                    cmd.AddParameter("@publishSetID", DataType.Identifier).Value = CompatEngine.PublishSetId;
                    // A SourceId, when set, takes precedence over the rule ID for the lookup; a
                    // missing row yields an empty message.
                    cmd.AddParameter("@ruleID", DataType.Char, 55).Value = _master.SourceId ?? this.Id; // WEB-3020
                    Message = Data.GetValue(cmd, string.Empty);
                }
            }

            return CompatEngine.Fps.PopulateTextTemplate(Message);
        }

        public IRuleTarget[] GetSuggestedRuleTargets()
        {
            // This function is assumed to be called when this.Type == RuleType.SuggestAdd or RuleType.SuggestRemove.
            List<IRuleTarget> tempTargets = new List<IRuleTarget>();
            if (RuleType.SuggestAdd == Type || RuleType.SuggestRemove == Type)
            {
                var regNonWS = new RegNonWhitespace();
                for (Match m2 = regNonWS.Match(Conclusion); m2.Success; m2 = m2.NextMatch())
                {
                    IRuleTarget target = GetRuleTarget(m2.Value);
                    if (target == null || (target.Excluded && !target.AllowIncompatOption))
                        continue;
                    if ((RuleType.SuggestAdd == Type && 0 == target.SelCount)
                        || (RuleType.SuggestRemove == Type && 0 < target.SelCount))
                        tempTargets.Add(target);
                }
            }
            return tempTargets.ToArray();
        }

        public IRuleTarget[] GetSuggestedLinkRuleTargets(bool isAdding)
        {
            // This function is assumed to be called when this.Type == RuleType.SuggestLink
            List<IRuleTarget> tempTargets = new List<IRuleTarget>();
            if (RuleType.SuggestLink == Type)
            {
                var regNonWS = new RegNonWhitespace();
                for (Match m2 = regNonWS.Match(Conclusion); m2.Success; m2 = m2.NextMatch())
                {
                    IRuleTarget target = GetRuleTarget(m2.Value);
                    if (target == null || (target.Excluded && !target.AllowIncompatOption))
                        continue;
                    var needToAddRecommendation = isAdding && target.SelCount == 0;
                    var needToDelRecommendation = !isAdding && target.SelCount > 0;
                    if (needToAddRecommendation || needToDelRecommendation)
                        tempTargets.Add(target);
                }
            }
            return tempTargets.ToArray();
        }

        public IRuleTarget GetRuleTarget(string s)
        {
            // Since options and categories are being indexed during rule evaluation,
            // particularly with messaging rules, I thought it would be best to use ID to minimize locks.
            IRuleTarget retVal;
            // Token prefixes: C category, S option, D definition target; anything else, such as
            // operators, has no target. An empty token throws.
            if ('C' == s[0]) retVal = this.CompatEngine.CategoryOptionInfo.GetCategoryById(s.Substring(2)) as IRuleTarget;
            else if ('S' == s[0]) retVal = this.CompatEngine.CategoryOptionInfo.GetOptionById(s.Substring(2)) as IRuleTarget;
            else if ('D' == s[0]) retVal = this.CompatEngine.DefinitionTargets.GetById(s.Substring(2));
            else retVal = null;
            return retVal;
        }

        #region Action By String and Rule
        /// <summary>
        /// Informs selection and category state updates by updating
        /// the fed target argument's rule effects list.
        /// </summary>
        private void addRule(RuleSetMgr rules, RuleSetRef ruleSetRef)
        {
            rules.PrepForAdd(ruleSetRef).Add(this);
        }

        public void UpdateRuleEffectsList(IRuleTarget target, RuleEffectType ruleEffectType, int priority, bool doRemove = false, bool inXref = false)
        {
            // tag match || update new target fields
            RuleSetMgr rules = CompatEngine.RuleMgr;
            RuleSetRef rRuleSetMgr = null;
            switch (ruleEffectType)
            {
                case RuleEffectType.Allowed: rRuleSetMgr = target.AllowedBy; break;
                case RuleEffectType.Excluded: rRuleSetMgr = target.ExcludedBy; break;
                case RuleEffectType.Required: rRuleSetMgr = target.RequiredBy; break;
            }

            // When the removal finds no allocated set, nothing else changes: neither priority, the
            // definition element nor the xrefs.
            if (!doRemove)
                addRule(rules, rRuleSetMgr);
            else
            {
                if (!deleteRuleWithCheck(rules, rRuleSetMgr))
                    return;
            }

            target.UpdatePriority(ruleEffectType, priority);

            var targetRule = target as DefinitionTarget;
            if (targetRule != null)
            {
                targetRule.Rule.Element.UpdateRuleEffectsList(this, ruleEffectType, priority, doRemove);
            }

            var ruleOpt = target as UserRuleOption;
            // inXref keeps the propagation to one hop, so linked options do not cascade to their
            // own links.
            if (ruleOpt != null && !inXref && (ruleOpt.Category.XrefType != null))
            {
                // Allow effects follow OptionID to XrefID; exclude and require effects run the
                // link the other way.
                var idFld = ruleEffectType == RuleEffectType.Allowed ? "OptionID" : "XrefID";
                var xrefFld = ruleEffectType == RuleEffectType.Allowed ? "XrefID" : "OptionID";
                const string csSQL = @"SELECT {0} FROM CT_OptionXrefRule WHERE {1} = @ID";
                using (DataCommand cmd = new DataCommand(String.Format(csSQL, xrefFld, idFld)))
                {
                    cmd.AddParameter("@ID", DataType.Char, 30).Value = target.Id;
                    using (var dr = Data.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            string xrefID = dr[0].ToString();
                            IRuleTarget xrefTarget = this.CompatEngine.CategoryOptionInfo.GetOptionById(xrefID) as IRuleTarget;
                            if (xrefTarget != null)
                            {
                                UpdateRuleEffectsList(xrefTarget, ruleEffectType, priority, doRemove, true);
                            }
                        }
                    }
                }
            }
        }

        private bool deleteRuleWithCheck(RuleSetMgr rules, RuleSetRef ruleSetRef)
        {
            // An unallocated set means this rule was never added, so there is nothing to delete.
            if (!ruleSetRef.IsAllocated) return false;
            rules[ruleSetRef].DeleteItem(Key);
            return true;
        }
        #endregion Action By String and Rule

        internal void ResetSetRuleCounter()
        {
            _setRuleEvalCount = 0;
        }

        public static RuleTokenState GetRuleTokenStateForElement(IRuleEvaluationElement element)
        {
            return element == null
                    ? RuleTokenState.NotInConfig
                    : element.EvaluateState()
                                ? RuleTokenState.True
                                : RuleTokenState.False;
        }

        public static RuleTokenState GetRuleTokenStateForTarget(IRuleTarget target)
        {
            // Precedence: error, then excluded, then selected; unselected options and categories
            // are available and other targets are false.
            return target == null
                    ? RuleTokenState.NotInConfig
                    : target.Error
                        ? RuleTokenState.Error
                        : target.Excluded
                            ? RuleTokenState.Excluded
                            : target.SelCount > 0
                                ? RuleTokenState.Selected
                                : target is UserRuleOption || target is UserRuleCategory
                                    ? RuleTokenState.Available
                                    : RuleTokenState.False;
        }

        public static RuleTokenState GetRuleTokenStateForToken(string token, UserRule rule, CompatEngine engine)
        {
            if (rule == null) return RuleTokenState.NotInConfig;
            IRuleTarget target = rule.GetRuleTarget(token);
            if (target != null)
            {
                return GetRuleTokenStateForTarget(target);
            }
            RuleFormula ruleFormula = engine.ResolveRuleFormula(token);
            if (ruleFormula != null)
            {
                return GetRuleTokenStateForElement(ruleFormula);
            }
            var defRule = engine.ResolveRuleById(token) as UserDefRule;
            if (defRule != null)
            {
                return GetRuleTokenStateForElement(defRule);
            }
            return RuleTokenState.NotInConfig;
        }

        public RuleTokenDisplayInfo GetTokenDisplayInfo(string token)
        {
            RuleTokenDisplayInfo info = null;
            if (RuleTokenCheck.IsOperator(token)) return null;
            if (RuleTokenCheck.IsParen(token)) return null;

            IRuleTarget target = GetRuleTarget(token);

            if (target != null)
            {
                info =  new RuleTokenDisplayInfo
                        {
                            RawText = token,
                            Description = target.Description,
                            DisplayId = target.Id
                        };
            }

            // Display info may be replaced by token kind: formulas get their own entry, and
            // definitions drop the description.
            switch (token[0])
            {
                case 'S':
                    if (target is UserRuleOption ruleOption)
                        info.CatId = ruleOption.Category.Id;
                    break;
                case 'F':
                    RuleFormula rFormula = CompatEngine.ResolveRuleFormula(token);
                    if (rFormula != null)
                    {
                        info = new RuleTokenDisplayInfo
                        {
                            RawText = token,
                            DisplayId = token
                        };
                    }
                    else
                    {
                        info = null;
                    }
                    break;
                case 'D':
                    IUserRule rDef = CompatEngine.ResolveRuleById(token);
                    if (rDef != null)
                    {
                        if (info == null)
                        {
                            info = new RuleTokenDisplayInfo
                            {
                                RawText = token,
                                DisplayId = rDef.Id
                            };
                        }
                        info.Description = null;
                    }
                    break;
            }

            return info;
        }

        public BooleanExpression GetEvaluationTree(out IList<IParseToken> parseTokens)
        {
            var premiseTokens = new RegRulePremise().Matches(Premise);
            var tokens = new List<IParseToken>();

            foreach (Match m in premiseTokens)
            {
                var tokStr = m.Value;
                var tok = GetRuleTokenStateForToken(tokStr, this, CompatEngine);
                // A token with no configuration match has a null state; only selected or true
                // counts as true.
                var tokState = tok == RuleTokenState.NotInConfig
                    ? (bool?)null
                    : tok == RuleTokenState.Selected || tok == RuleTokenState.True;
                var parseToken = new RulePremiseParseToken(tokStr, tokState);

                if (!RuleTokenCheck.IsOperator(tokStr) && !RuleTokenCheck.IsParen(tokStr)
                    && !RuleTokenCheck.IsLiteralBoolean(tokStr) && tok == RuleTokenState.NotInConfig)
                {
                    parseToken.IsInvalid = true;
                }

                tokens.Add(parseToken);
            }

            // An empty premise becomes one always-true token so the evaluator still gets input.
            if (tokens.Count == 0)
            {
                tokens.Add(new RulePremiseParseToken(Premise, true));
            }

            parseTokens = tokens;
            AbstractSyntaxTree tree = LtrEvaluator.Evaluate(parseTokens);

            return tree?.Root as BooleanExpression;
        }

        internal static bool IsRequiredCategoryConflict(IMasterCategory cat, string lastCatId)
        {
            // A conflict needs an always-required category and a different category seen just
            // before it; the first category in the list never conflicts.
            return cat.IsAlwaysRequired && !string.IsNullOrEmpty(lastCatId) && !string.Equals(lastCatId, cat.Id);
        }
    }
}
