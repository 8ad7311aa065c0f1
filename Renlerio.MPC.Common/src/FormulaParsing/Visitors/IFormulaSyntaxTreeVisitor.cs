/*
 * Declares one Visit overload for each formula syntax tree element: the whole tree; relational,
 * concatenation, additive, multiplicative, exponent and unary expressions; function calls and
 * empty arguments; and literals and property references. The argument's static type picks the
 * overload, and each overload returns a VisitorResultBase.
 */
using Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree;

namespace Renlerio.MPC.Common.FormulaParsing.Visitors
{
    /// <summary>
    /// Defines a visitor for the elements of a formula syntax tree.
    /// </summary>
    public interface IFormulaSyntaxTreeVisitor
    {
        VisitorResultBase Visit(FormulaSyntaxTree tree);

        VisitorResultBase Visit(RelationalExpression node);

        VisitorResultBase Visit(ConcatenationExpression node);

        VisitorResultBase Visit(AdditiveExpression node);

        VisitorResultBase Visit(MultiplicativeExpression node);

        VisitorResultBase Visit(ExponentExpression node);

        VisitorResultBase Visit(UnaryExpression node);

        VisitorResultBase Visit(FunctionCall node);

        VisitorResultBase Visit(EmptyArgument node);

        VisitorResultBase Visit(BooleanLiteral node);

        VisitorResultBase Visit(IntegerLiteral node);

        VisitorResultBase Visit(FloatingLiteral node);

        VisitorResultBase Visit(StringLiteral node);

        VisitorResultBase Visit(PropertyReference node);
    }
}
