/*
 * Implements every Visit overload of IFormulaSyntaxTreeVisitor by returning null without reading
 * the node. It never calls Accept on any child, so nothing below the node handed to it is visited.
 * Callers that read a visitor result must be ready for null when given this visitor.
 */
using Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree;

namespace Renlerio.MPC.Common.FormulaParsing.Visitors
{
    internal sealed class NoOpSyntaxTreeVisitor : IFormulaSyntaxTreeVisitor
    {
        /// <summary>
        /// Returning null here means the root is not visited either.
        /// </summary>
        public VisitorResultBase Visit(FormulaSyntaxTree tree) => null;
        public VisitorResultBase Visit(RelationalExpression node) => null;
        public VisitorResultBase Visit(ConcatenationExpression node) => null;
        public VisitorResultBase Visit(AdditiveExpression node) => null;
        public VisitorResultBase Visit(MultiplicativeExpression node) => null;
        public VisitorResultBase Visit(ExponentExpression node) => null;
        public VisitorResultBase Visit(UnaryExpression node) => null;
        public VisitorResultBase Visit(FunctionCall node) => null;
        public VisitorResultBase Visit(EmptyArgument node) => null;
        public VisitorResultBase Visit(BooleanLiteral node) => null;
        public VisitorResultBase Visit(IntegerLiteral node) => null;
        public VisitorResultBase Visit(FloatingLiteral node) => null;
        public VisitorResultBase Visit(StringLiteral node) => null;
        public VisitorResultBase Visit(PropertyReference node) => null;
    }
}
