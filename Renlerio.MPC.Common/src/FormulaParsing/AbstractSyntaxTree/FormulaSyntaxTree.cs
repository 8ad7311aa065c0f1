namespace Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree {
using Renlerio.MPC.Common.FormulaParsing.Checking;
using Renlerio.MPC.Common.FormulaParsing.ParseTree;
using Renlerio.MPC.Common.FormulaParsing.TypeChecking;
using Renlerio.MPC.Common.FormulaParsing.Visitors;

/// <summary>
/// An in-memory object-oriented tree representation of the syntax of a Design Center formula.
/// </summary>
public class FormulaSyntaxTree : IVisitable<IFormulaSyntaxTreeVisitor> {

    /// <summary>
    /// The root node of the tree.
    /// </summary>
    public FormulaSyntaxTreeNode Root { get; set; } = null!;

    /// <summary>
    /// Builds an abstract syntax tree from a formula parse tree.
    /// </summary>
    /// <param name="parseTree">The parse tree to convert to an abstract syntax tree.</param>
    /// <returns>The abstract syntax tree.</returns>
    public static FormulaSyntaxTree Build(FormulaParseTree parseTree) {
        var builder = new SyntaxTreeBuilderParseTreeVisitor();
        // The cast assumes the builder returns a node result for the root. Any other result type
        // throws InvalidCastException here.
        var res = (VisitorResult<FormulaSyntaxTreeNode>)builder.Visit(parseTree.Root);
        var tree = new FormulaSyntaxTree { Root = res.Value };
        return tree;
    }

    /// <summary>
    /// Every tree gets its own resolver, which delegates to the static FunctionTypeRegistry.
    /// </summary>
    private readonly IFunctionTypeResolver _functionTypeResolver = new BuiltInFunctionTypeResolver();

    /// <summary>
    /// Performs type-checking on the formula syntax tree, verifying that the declared formula type and
    /// the property references within the formula are type-compatible.
    /// </summary>
    /// <param name="formulaType">The declared type of the formula.</param>
    /// <param name="referenceResolver">
    /// An object used for resolving the existence and type of property references in the formula.
    /// </param>
    /// <param name="errorMessageEmitterAction">A callback method that will be invoked if a type error is detected.</param>
    /// <returns>True if the formula passes type checking, otherwise false.</returns>
    public bool PerformTypeCheck(DesignCenterType formulaType, IReferenceResolver referenceResolver,
        FormulaChecker.FormulaCheckerMessageDelegate errorMessageEmitterAction) {
        // The formula type is wrapped with false as the second argument before the visitor runs,
        // so both overloads share one code path.
        return PerformTypeCheck(DeclaredTypeInfo.MakeType(formulaType, false), referenceResolver, errorMessageEmitterAction);
    }

    /// <summary>
    /// Performs type-checking on the formula syntax tree, verifying that the declared formula type and
    /// the property references within the formula are type-compatible.
    /// </summary>
    /// <param name="formulaType">The declared type of the formula.</param>
    /// <param name="referenceResolver">
    /// An object used for resolving the existence and type of property references in the formula.
    /// </param>
    /// <param name="errorMessageEmitterAction">A callback method that will be invoked if a type error is detected.</param>
    /// <returns>True if the formula passes type checking, otherwise false.</returns>
    public bool PerformTypeCheck(DeclaredTypeInfo formulaType, IReferenceResolver referenceResolver,
        FormulaChecker.FormulaCheckerMessageDelegate errorMessageEmitterAction) {
        var visitor = new TypeCheckSyntaxTreeVisitor(formulaType, _functionTypeResolver, referenceResolver, errorMessageEmitterAction);
        // The visitor reports through the callback while walking. The return value only says
        // whether anything failed.
        visitor.Visit(this);
        return visitor.OverallSuccess;
    }

    public VisitorResultBase Accept(IFormulaSyntaxTreeVisitor visitor) {
        return Root.Accept(visitor);
    }
}
}
