#nullable enable

namespace Renlerio.MPC.Common.FormulaParsing.Checking;

using Renlerio.MPC.Common.Compiler;
using Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree;
using Renlerio.MPC.Common.FormulaParsing.ParseTree;
using Renlerio.MPC.Common.FormulaParsing.TypeChecking;
using Renlerio.MPC.Common.FormulaParsing.Visitors;

using Renlerio.Core.Utility;

using MoreLinq;

using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Provides methods for checking the validity of formula definitions.
/// </summary>
public sealed class FormulaChecker {

    /// <param name="checkerMessage">The message.</param>
    public delegate void FormulaCheckerMessageDelegate(FormulaCheckerMessage checkerMessage);

    private readonly string _formulaId;
    private readonly string _formulaText;
    private readonly string _formulaType;
    private readonly string? _contextCategoryId;
    private readonly IReferenceResolver _referenceResolver;
    private readonly FormulaCheckerMessageDelegate? _emitWarningAction;

    private bool _hasWarnings;

    private FormulaChecker(
        string formulaId,
        string formulaText,
        string formulaType,
        string? contextCategoryId,
        IReferenceResolver referenceResolver,
        FormulaCheckerMessageDelegate? emitWarningAction
    ) {
        _formulaId = formulaId ?? throw new ArgumentNullException(nameof(formulaId));
        _formulaText = formulaText ?? throw new ArgumentNullException(nameof(formulaText));
        _formulaType = formulaType ?? throw new ArgumentNullException(nameof(formulaType));
        _contextCategoryId = contextCategoryId;
        _referenceResolver = referenceResolver ?? throw new ArgumentNullException(nameof(referenceResolver));
        _emitWarningAction = emitWarningAction;
    }

    /// <summary>
    /// Verifies a formula's text, cycling through the source code and analyzing it. If there
    /// are any problems, then the return value will be false.
    /// </summary>
    /// <param name="formulaId">The unique identifier of the formula whose text is to be checked.</param>
    /// <param name="formulaText">The formula text.</param>
    /// <param name="formulaType">The type of the formula (one of "F" for category formula, "G" for global formula, or
    /// "Q" for category qualifier).</param>
    /// <param name="contextCategoryId">If the formula being checked is a category formula, the id of the category. Otherwise this is null.</param>
    /// <param name="referenceResolver">
    /// An object used for resolving the existence and type of property references in the formula.
    /// </param>
    /// <param name="emitWarningAction">
    /// <para>A callback method that is invoked to emit warning messages during checker execution.</para>
    /// </param>
    /// <returns>True if no errors were detected, otherwise false.</returns>
    public static bool CheckFormula(string formulaId, string formulaText, string formulaType, string? contextCategoryId,
        IReferenceResolver referenceResolver, FormulaCheckerMessageDelegate? emitWarningAction) {
        var checker = new FormulaChecker(formulaId, formulaText, formulaType, contextCategoryId, referenceResolver, emitWarningAction);
        return checker.checkFormula();
    }

    /// <summary>
    /// Blank or whitespace-only text is rejected before parsing, so the parser never sees empty
    /// input and exactly one error is reported.
    /// </summary>
    private bool checkFormula() {
        if (string.IsNullOrWhiteSpace(_formulaText)) {
            emitWarning($"Text of formula \"{_formulaId}\" is blank.", CompilerMessageType.Error);
            return false;
        }

        // The type check and the other rules run only on a built syntax tree, so a syntax failure
        // skips them entirely.
        bool checkStatus = checkFormulaSyntax(out FormulaSyntaxTree? syntaxTree);

        if (checkStatus) {
            // Both checks run before their results are combined, so the rule checks still report
            // problems when the type check fails.
            bool typeCheckStatus = checkFormulaTypes(syntaxTree!);
            bool otherRulesStatus = checkOtherFormulaRules(syntaxTree!);
            checkStatus = typeCheckStatus && otherRulesStatus;
        } else if (!_hasWarnings) {
            emitWarning("Formula contains a syntax error.", CompilerMessageType.Error);
        }

        return checkStatus;
    }

    /// <summary>
    /// Checks the syntax of the formula. This includes tokenization, parsing and (if all of that
    /// is successful) converting the parse tree into an abstract syntax tree.
    /// </summary>
    /// <param name="syntaxTree">Out parameter to receive the generated syntax tree.</param>
    /// <returns>True if there were no issues.</returns>
    private bool checkFormulaSyntax(out FormulaSyntaxTree? syntaxTree) {
        // The out parameter stays null on every failure path; callers read it only when this
        // method returns true.
        syntaxTree = null; // for the return-paths where we didn't actually produce a syntax tree

        FormulaParseTree? parseTree;

        // Any exception from the parser becomes a reported error plus a null tree instead of
        // escaping CheckFormula.
        try {
            parseTree = FormulaParser.ParseToParseTree(_formulaText);
        } catch (Exception ex) {
            emitWarning($"Syntax error in formula \"{_formulaId}\":  {ex.Message}", CompilerMessageType.Error);
            parseTree = null;
        }

        bool checkStatus = parseTree != null;

        if (checkStatus) {
            // A null result from Build is also treated as a syntax failure.
            syntaxTree = FormulaSyntaxTree.Build(parseTree!);
            checkStatus = syntaxTree != null;
        }

        return checkStatus;
    }

    /// <summary>
    /// Checks the types of the formula's operands and the declared formula type.
    /// </summary>
    /// <param name="syntaxTree">The formula's syntax tree.</param>
    /// <returns>True if there were no issues.</returns>
    private bool checkFormulaTypes(FormulaSyntaxTree syntaxTree) {
        // Only the first character of the formula type is used, so "F", "G" and "Q" select the
        // type. An empty string throws IndexOutOfRangeException here.
        DesignCenterType formulaType = TypeInfo.GetDesignCenterTypeFromCharCode(_formulaType[0]);

        bool checkStatus = syntaxTree.PerformTypeCheck(
            formulaType,
            _referenceResolver,
            msg => emitWarning($"Possible error in formula \"{_formulaId}\":  {msg.Message}", msgType: msg.Type)
        );

        return checkStatus;
    }

    /// <summary>
    /// Checks the formula based on other rules.
    /// </summary>
    /// <param name="syntaxTree">The formula's syntax tree.</param>
    /// <returns>True if there were no issues.</returns>
    private bool checkOtherFormulaRules(FormulaSyntaxTree syntaxTree) {

        #region [ Global Aggregate Check - Global Aggregates can Only Appear as their own Aggregate Function Arg, not as part of complex expressions ]

        // Each rule uses its own visitor with its own success flag. All four always run, so one
        // failing rule does not hide messages from the others.
        var globalAggCheckVisitor = new GlobalAggCheckSyntaxTreeVisitor(emitWarning);

        globalAggCheckVisitor.Visit(syntaxTree);

        bool checkStatus = globalAggCheckVisitor.OverallSuccess;

        #endregion [ Global Aggregate Check - Global Aggregates can Only Appear as their own Aggregate Function Arg, not as part of complex expressions ]

        #region [ Property Reference Check - Property References Must Exist with the Specified Cat/Prop Name Combination ]

        var propRefCheckVisitor = new PropRefCheckSyntaxTreeVisitor(
            emitWarning,
            _referenceResolver,
            _contextCategoryId
        );

        propRefCheckVisitor.Visit(syntaxTree);

        checkStatus = checkStatus && propRefCheckVisitor.OverallSuccess;

        #endregion [ Property Reference Check - Property References Must Exist with the Specified Cat/Prop Name Combination ]

        #region [ Function Argument Count Check - Function Calls cannot Exceed the Maximum Number of Arguments ]

        var functionArgCountCheckVisitor = new FunctionArgCountCheckSyntaxTreeVisitor(emitWarning);

        functionArgCountCheckVisitor.Visit(syntaxTree);

        checkStatus = checkStatus && functionArgCountCheckVisitor.OverallSuccess;

        #endregion [ Function Argument Count Check - Function Calls cannot Exceed the Maximum Number of Arguments ]

        var validFunctionArgCheckVisitor = new ValidFunctionArgCheckSyntaxTreeVisitor(emitWarning);

        validFunctionArgCheckVisitor.Visit(syntaxTree);

        checkStatus = checkStatus && validFunctionArgCheckVisitor.OverallSuccess;

        return checkStatus;
    }

    /// <summary>
    /// Every message, warning or error, sets _hasWarnings; checkFormula relies on this to avoid a
    /// duplicate syntax error. Without a callback, messages are dropped but the flag is still set.
    /// </summary>
    private void emitWarning(FormulaCheckerMessage msg) {
        _hasWarnings = true;
        _emitWarningAction?.Invoke(msg);
    }

    private void emitWarning(string msg, CompilerMessageType msgType) {
        _hasWarnings = true;
        _emitWarningAction?.Invoke(new(msg, msgType));
    }

    /// <summary>
    /// Shared tree walk for the rule visitors. Subclasses override only the node kinds they
    /// inspect. CurrentDepth and CurrentParent describe the position of the node being visited.
    /// </summary>
    private abstract class CheckSyntaxTreeVisitorBase : IFormulaSyntaxTreeVisitor {

        /// <summary>
        /// Names are stored upper-case; lookups upper-case the function name with ToUpperInvariant,
        /// so matching ignores case.
        /// </summary>
        protected static readonly HashSet<string> AggregateFunctionNames = [
            "AVERAGE", "CHOOSE", "CONCATENATEEX", "COUNT", "COUNTA", "COUNTDISTINCT", "COUNTIF", "DUPCHECK", "INDEX",
            "ISINRANGE", "MATCH", "MATCHEX", "MAX", "MIN", "PRODUCT", "STDEV", "STDEVP", "SUM", "SUMIF", "SUMSQ", "VAR", "VARP"
        ];

        private readonly FormulaCheckerMessageDelegate _errorMessageEmitterAction;

        protected int CurrentDepth { get; private set; }
        protected FormulaSyntaxTreeCompositeNode? CurrentParent { get; private set; }
        public bool OverallSuccess { get; private set; }

        protected CheckSyntaxTreeVisitorBase(FormulaCheckerMessageDelegate errorMessageEmitterAction) {
            _errorMessageEmitterAction = errorMessageEmitterAction ?? throw new ArgumentNullException(nameof(errorMessageEmitterAction));
            CurrentDepth = 0;
            CurrentParent = null;
            OverallSuccess = true;
        }

        #region [ IFormulaSyntaxTreeVisitor Implementation ]

        /// <summary>
        /// Visits start at depth 0. A node at the root sees a null CurrentParent.
        /// </summary>
        public virtual VisitorResultBase Visit(FormulaSyntaxTree tree) {
            tree.Root.Accept(this);
            return null!; // indicates check is complete
        }

        public virtual VisitorResultBase Visit(RelationalExpression node) {
            visitChildren(node, [ node.Left, node.Right ]);
            return null!; // indicates check is complete
        }

        public virtual VisitorResultBase Visit(ConcatenationExpression node) {
            visitChildren(node, node.Operands);
            return null!; // indicates check is complete
        }

        public virtual VisitorResultBase Visit(AdditiveExpression node) {
            visitChildren(node, node.Operands);
            return null!; // indicates check is complete
        }

        public virtual VisitorResultBase Visit(MultiplicativeExpression node) {
            visitChildren(node, node.Operands);
            return null!; // indicates check is complete
        }

        public virtual VisitorResultBase Visit(ExponentExpression node) {
            visitChildren(node, node.Operands);
            return null!; // indicates check is complete
        }

        public virtual VisitorResultBase Visit(UnaryExpression node) {
            visitChildren(node, [ node.Operand ]);
            return null!; // indicates check is complete
        }

        /// <summary>
        /// An overriding FunctionCall visitor that does not call the base method does not descend
        /// into the arguments.
        /// </summary>
        public virtual VisitorResultBase Visit(FunctionCall node) {
            visitChildren(node, node.Args);
            return null!; // indicates check is complete
        }

        public virtual VisitorResultBase Visit(EmptyArgument node) {
            return null!; // indicates check is complete
        }

        public virtual VisitorResultBase Visit(BooleanLiteral node) {
            return null!; // indicates check is complete
        }

        public virtual VisitorResultBase Visit(IntegerLiteral node) {
            return null!; // indicates check is complete
        }

        public virtual VisitorResultBase Visit(FloatingLiteral node) {
            return null!; // indicates check is complete
        }

        public virtual VisitorResultBase Visit(StringLiteral node) {
            return null!; // indicates check is complete
        }

        public virtual VisitorResultBase Visit(PropertyReference node) {
            return null!; // indicates check is complete
        }

        #endregion [ IFormulaSyntaxTreeVisitor Implementation ]

        /// <summary>
        /// CurrentParent is reset before each child, because visiting an earlier child's subtree
        /// overwrites it. For (SUM(x) + y), the parent is restored to the additive node before y is
        /// visited.
        /// </summary>
        private void visitChildren(FormulaSyntaxTreeCompositeNode parentNode, IEnumerable<FormulaSyntaxTreeNode> childNodes) {
            // Depth counts composite ancestors. In SUM(G.P) the reference is at depth 1. In
            // SUM(G.P * 2) it is at depth 2.
            CurrentDepth++;

            foreach (FormulaSyntaxTreeNode childNode in childNodes) {
                CurrentParent = parentNode;
                childNode.Accept(this);
            }

            // CurrentParent is not restored on exit; it holds a correct value only while a child
            // of parentNode is being visited.
            CurrentDepth--;
        }

        /// <summary>
        /// Sets OverallSuccess to false and passes the specified error message along to the caller-provided error message
        /// emitter action.
        /// </summary>
        protected void EmitError(string msg, CompilerMessageType msgType) {
            // Failure is latched: once an error or warning is emitted, OverallSuccess never
            // returns to true.
            OverallSuccess = false;
            _errorMessageEmitterAction(new(msg, msgType));
        }
    }

    /// <summary>
    /// Checks a formula to make sure all global aggregate property references appear okay. For now, "okay" means
    /// the global property appears alone as the function argument of an aggregate function.
    /// </summary>
    private sealed class GlobalAggCheckSyntaxTreeVisitor : CheckSyntaxTreeVisitorBase {

        public GlobalAggCheckSyntaxTreeVisitor(FormulaCheckerMessageDelegate errorMessageEmitterAction) : base(errorMessageEmitterAction) { }

        // visitor has to walk the tree anyway, so we're using it to find places where global properties occur in formulas

        public override VisitorResultBase Visit(PropertyReference node) {

            // Global aggregate properties are recognized by their category id "ALL_CATEGORIES".

            if (node.CatId.AreEqual("ALL_CATEGORIES")) {

                // the only time we allow a globalprop reference is when it's an aggregate function arg at depth=1
                // we're using depth here as a proxy for formula complexity

                if (CurrentDepth > 1)
                    EmitError($"Global aggregate property [{node.CatId}.{node.PropId}] appears in complex expression.", CompilerMessageType.Error);
                else if (CurrentParent is FunctionCall functionCallNode) {

                    // at depth=1 the parent function must also be an aggregate function

                    if (!AggregateFunctionNames.Contains(functionCallNode.FunctionName.ToUpperInvariant()))
                        EmitError($"Global aggregate property [{node.CatId}.{node.PropId}] appears in non-aggregate function {functionCallNode.FunctionName}.",
                            CompilerMessageType.Error);
                } else if (CurrentParent != null)
                    EmitError($"Global aggregate property [{node.CatId}.{node.PropId}] appears in complex expression.", CompilerMessageType.Error);
            }

            return null!; // indicates check is complete
        }
    }

    /// <summary>
    /// Checks each property reference (e.g. CAT.PROP), to ensure the category and property exist within the
    /// scope of the current formula.
    /// </summary>
    private sealed class PropRefCheckSyntaxTreeVisitor : CheckSyntaxTreeVisitorBase {

        private readonly IReferenceResolver _referenceResolver;
        private readonly string? _contextCategoryId;

        public PropRefCheckSyntaxTreeVisitor(FormulaCheckerMessageDelegate errorMessageEmitterAction,
            IReferenceResolver referenceResolver, string? contextCategoryId) : base(errorMessageEmitterAction) {
            _referenceResolver = referenceResolver;
            _contextCategoryId = contextCategoryId;
        }

        public override VisitorResultBase Visit(PropertyReference node) {
            string? catId = node.CatId;
            string propId = node.PropId;

            // The existence check runs for every reference, so a missing property can produce both
            // this error and a category-specific one.
            if (!_referenceResolver.PropertyExists(catId, propId))
                EmitError($"In property reference [{catId}.{propId}], the property doesn't exist.",
                    CompilerMessageType.Error);

            if (!String.IsNullOrEmpty(catId)) {

                if (!_referenceResolver.CategoryExists(catId))
                    EmitError($"In property reference [{catId}.{propId}], the category {catId} doesn't exist in this series.", CompilerMessageType.Warning);
                else if (!_referenceResolver.CatPropExists(catId, propId))
                    EmitError($"In property reference [{catId}.{propId}], the property doesn't exist in the category {catId}.", CompilerMessageType.Error);
            } else {
                // without an explicit category, the property is looked up in the context category, if any
                if (!String.IsNullOrEmpty(_contextCategoryId) && !_referenceResolver.CatPropExists(_contextCategoryId, propId))
                    EmitError($"In property reference [{catId}.{propId}], the property doesn't exist in the category {_contextCategoryId}.",
                        CompilerMessageType.Error);
            }

            return null!; // indicates check is complete
        }
    }

    /// <summary>
    /// Rejects any single call whose argument count exceeds the limit.
    /// </summary>
    private sealed class FunctionArgCountCheckSyntaxTreeVisitor : CheckSyntaxTreeVisitorBase {

        /// <summary>
        /// The limit is 255, the largest value a byte can hold. A call with 256 arguments fails.
        /// </summary>
        private const int MaxArgCount = byte.MaxValue;

        public FunctionArgCountCheckSyntaxTreeVisitor(FormulaCheckerMessageDelegate errorMessageEmitterAction)
            : base(errorMessageEmitterAction) { }

        /// <summary>
        /// This override does not visit the arguments, so a nested call inside another call's
        /// arguments is not counted.
        /// </summary>
        public override VisitorResultBase Visit(FunctionCall node) {
            int argCount = node.Args.Length;

            if (argCount > MaxArgCount)
                EmitError($"Too many arguments in \"{node.FunctionName}\" function call: {argCount} (the maximum is {MaxArgCount})."
                    , CompilerMessageType.Error);

            return null!; // indicates check is complete
        }
    }

    /// <summary>
    /// Checks function calls having arg values that are not allowed in case of aggregate functions. 
    /// </summary>
    private sealed class ValidFunctionArgCheckSyntaxTreeVisitor : CheckSyntaxTreeVisitorBase {

        /// <summary>
        /// Stored upper-case to match the ToUpperInvariant lookup below.
        /// </summary>
        private static readonly HashSet<string> _nestedConfigFunctionNames = [
            "CHILDVALUE", "HASCHILDCONFIGURATION", "PARENTREFERENCE", "PARENTVALUE"
        ];

        public ValidFunctionArgCheckSyntaxTreeVisitor(FormulaCheckerMessageDelegate errorMessageEmitterAction)
            : base(errorMessageEmitterAction) { }

        /// <summary>
        /// This override also visits the arguments through the base walk, so nested calls are examined. A
        /// nested configuration function is caught only when it is a direct argument of the
        /// aggregate.
        /// </summary>
        public override VisitorResultBase Visit(FunctionCall node) {
            validateAggregateFunctionArgs(node);
            base.Visit(node);
            return null!; // indicates check is complete
        }

        private void validateAggregateFunctionArgs(FunctionCall node) {
            if (!AggregateFunctionNames.Contains(node.FunctionName.ToUpperInvariant()))
                return;

            foreach (var argNode in node.Args) {
                if (argNode is FunctionCall argFunctionCall && _nestedConfigFunctionNames.Contains(argFunctionCall.FunctionName.ToUpperInvariant())) {
                    // One error is emitted for each offending argument, so two such arguments give
                    // two messages.
                    EmitError("Nested configuration functions cannot be passed as arguments to aggregate functions."
                        , CompilerMessageType.Error);
                }
            }
        }
    }
}
