/*
 * Turns a parse tree into abstract syntax tree nodes by recursively dispatching on each parse
 * node's grammar name. Visit checks the child count expected for that kind of node, visits the
 * children through Accept(this), casts each result to VisitorResult of FormulaSyntaxTreeNode and
 * wraps the new node in that same result type. The additive, multiplicative and exponent chains
 * share getMultiOperationParts, which splits alternating operand and operator children and maps
 * each operator's text through one of the static lookups. Any unexpected node name, child count or
 * operator text throws FormulaParserException.
 */
using System;
using System.Linq;

namespace Renlerio.MPC.Common.FormulaParsing.Visitors
{
	/// <summary>
	/// Concrete visitor that builds an Abstract Syntax Tree representation from a parse tree.
	/// </summary>
	internal sealed class SyntaxTreeBuilderParseTreeVisitor : IFormulaParseTreeVisitor
	{
		public VisitorResultBase Visit(ParseTree.FormulaParseTreeNode node)
		{
			var numChildren = node.Children.Count;
			// Both helpers close over numChildren, which is computed once per call, so they check
			// the count of the node currently being visited.
			var throwHelperOneArg = new Action<int>(validCount =>
			{
				if (numChildren != validCount)
					throw new FormulaParserException(string.Format(
						"Unable to handle {0} with this many children (expected {1}): {2}.", node.Name, validCount, node.Children.Count));
			});
			var throwHelperMultipleArgs = new Action<int[]>(validCounts =>
			{
				if (!validCounts.Contains(numChildren))
					throw new FormulaParserException(string.Format(
						"Unable to handle {0} with this many children (expected one of: {1}): {2}.", node.Name,
						string.Join(",", validCounts.Select(c => c.ToString())), node.Children.Count));
			});

			switch (node.Name)
			{
				// outer_expr only passes its single child's result through and adds no syntax tree
				// node of its own.
				case "outer_expr":
					throwHelperOneArg(1);
					return node.Children[0].Accept(this);
				case "relational_expr":
					throwHelperOneArg(3);
					var leftOperand = node.Children[0];
					var relOpNode = node.Children[1];
					var rightOperand = node.Children[2];

					if (relOpNode.Name != "rel_op")
						throw new FormulaParserException("Unexpected second child of relational_expr (expected rel_op): " + relOpNode.Name);

					// Arguments are evaluated left to right, so unrecognized operator text throws
					// before either operand is visited.
					return new VisitorResult<AbstractSyntaxTree.FormulaSyntaxTreeNode>(
						new AbstractSyntaxTree.RelationalExpression(getRelOp(relOpNode.Contents),
							((VisitorResult<AbstractSyntaxTree.FormulaSyntaxTreeNode>) leftOperand.Accept(this)).Value,
							((VisitorResult<AbstractSyntaxTree.FormulaSyntaxTreeNode>) rightOperand.Accept(this)).Value));
				// There is no count check here: every child is visited as an operand, and a node
				// with no children gives an empty parts array.
				case "concatenation_expr":
					var concatenationParts = new AbstractSyntaxTree.FormulaSyntaxTreeNode[numChildren];
					for (var i = 0; i < numChildren; i++)
					{
						concatenationParts[i] = ((VisitorResult<AbstractSyntaxTree.FormulaSyntaxTreeNode>) node.Children[i].Accept(this))
						   .Value; 
					}

					return new VisitorResult<AbstractSyntaxTree.FormulaSyntaxTreeNode>(new AbstractSyntaxTree.ConcatenationExpression(concatenationParts));
				case "additive_expr":
					AbstractSyntaxTree.FormulaSyntaxTreeNode[] additiveOperands;
					AbstractSyntaxTree.AdditiveOperator[] additiveOperators;
					// For children [a, add_op "+", b, add_op "-", c], this gives operands [a, b,
					// c] and operators [Plus, Minus].
					getMultiOperationParts(node, "add_op", getAddOp, out additiveOperands, out additiveOperators);
					return new VisitorResult<AbstractSyntaxTree.FormulaSyntaxTreeNode>(
						new AbstractSyntaxTree.AdditiveExpression(additiveOperands, additiveOperators));
				case "multiplicative_expr":
					AbstractSyntaxTree.FormulaSyntaxTreeNode[] multiplicationOperands;
					AbstractSyntaxTree.MultiplicativeOperator[] multiplicationOperators;
					getMultiOperationParts(node, "mul_op", getMulOp, out multiplicationOperands, out multiplicationOperators);
					return new VisitorResult<AbstractSyntaxTree.FormulaSyntaxTreeNode>(
						new AbstractSyntaxTree.MultiplicativeExpression(multiplicationOperands, multiplicationOperators));
				case "exponent_expr":
					AbstractSyntaxTree.FormulaSyntaxTreeNode[] exponentOperands;
					AbstractSyntaxTree.ExponentOperator[] exponentOperators;
					getMultiOperationParts(node, "exp_op", getExpOp, out exponentOperands, out exponentOperators);
					return new VisitorResult<AbstractSyntaxTree.FormulaSyntaxTreeNode>(new AbstractSyntaxTree.ExponentExpression(exponentOperands,
						exponentOperators));
				case "unary_expr":
					// A unary_expr must have exactly two children, the operator first and then the
					// operand.
					throwHelperOneArg(2);

					var unaryOpNode = node.Children[0];
					if (unaryOpNode.Name != "unary_op")
						throw new FormulaParserException("Unexpected first child of unary_expr (expected unary_op): " + unaryOpNode.Name);

					var unaryOp = getUnaryOp(unaryOpNode.Contents);
					var unaryOperand = ((VisitorResult<AbstractSyntaxTree.FormulaSyntaxTreeNode>) node.Children[1].Accept(this)).Value;
					return new VisitorResult<AbstractSyntaxTree.FormulaSyntaxTreeNode>(new AbstractSyntaxTree.UnaryExpression(unaryOp, unaryOperand));
				case "function_call":
					// A call has its function_name child and, optionally, an arg_list child.
					throwHelperMultipleArgs(new[] {1, 2});

					var functionNameNode = node.Children[0];
					if (functionNameNode.Name != "function_name")
						throw new FormulaParserException("Unexpected first child of function_call (expected function_name): " +
						                                 functionNameNode.Name);

					var argList = node.Children.Count == 2 ? node.Children[1] : null;
					if (argList != null && argList.Name != "arg_list")
						throw new FormulaParserException("Unexpected second child of function_call (expected arg_list): " +
						                                 argList.Name);

					// With no arg_list the call gets zero arguments.
					var numArgs = argList?.Children.Count ?? 0;
					var functionArgs = new AbstractSyntaxTree.FormulaSyntaxTreeNode[numArgs];
					for (var i = 0; i < numArgs; i++)
					{
						var child = argList.Children[i];
						// An empty_arg child is not visited; it becomes an EmptyArgument
						// placeholder. For example, an arg_list of [integer_literal, empty_arg,
						// integer_literal] yields three arguments with the middle one empty.
						functionArgs[i] = child.Name == "empty_arg" ? (AbstractSyntaxTree.FormulaSyntaxTreeNode) new AbstractSyntaxTree.EmptyArgument() : ((VisitorResult<AbstractSyntaxTree.FormulaSyntaxTreeNode>) child.Accept(this)).Value;
					}

					// A lone empty argument collapses to no arguments, so it has the same shape as
					// a call without an arg_list; two or more empty arguments are kept.
					if (functionArgs.Length == 1 && functionArgs[0] is AbstractSyntaxTree.EmptyArgument) functionArgs = new AbstractSyntaxTree.FormulaSyntaxTreeNode[0];

					return new VisitorResult<AbstractSyntaxTree.FormulaSyntaxTreeNode>(
						new AbstractSyntaxTree.FunctionCall(functionNameNode.Contents, functionArgs));
				case "boolean_literal":
					// Literals are leaves. They must have no children, and their token text is
					// handed to the node unchanged.
					throwHelperOneArg(0);

					return new VisitorResult<AbstractSyntaxTree.FormulaSyntaxTreeNode>(new AbstractSyntaxTree.BooleanLiteral(node.Contents));
				case "integer_literal":
					throwHelperOneArg(0);

					return new VisitorResult<AbstractSyntaxTree.FormulaSyntaxTreeNode>(new AbstractSyntaxTree.IntegerLiteral(node.Contents));
				case "floating_literal":
					throwHelperOneArg(0);

					return new VisitorResult<AbstractSyntaxTree.FormulaSyntaxTreeNode>(new AbstractSyntaxTree.FloatingLiteral(node.Contents));
				case "string_literal":
					throwHelperOneArg(0);

					return new VisitorResult<AbstractSyntaxTree.FormulaSyntaxTreeNode>(new AbstractSyntaxTree.StringLiteral(node.Contents));
				case "property_ref":
					throwHelperMultipleArgs(new[] {1, 2});

					// After the count check, children are matched by name and any other names are
					// ignored; if several share a name, the first one wins.
					var catidChild = node.Children.FirstOrDefault(c => c.Name == "catid");
					var propidChild = node.Children.FirstOrDefault(c => c.Name == "propid");

					if (propidChild == null)
						throw new FormulaParserException("property_ref node missing required propid");

					return new VisitorResult<AbstractSyntaxTree.FormulaSyntaxTreeNode>(
						new AbstractSyntaxTree.PropertyReference(catidChild?.Contents, propidChild.Contents));
				default:
					throw new FormulaParserException("Unrecognized parse tree node type: " + node.Name);
			}
		}

		/// <summary>
		/// Expects children that alternate operand, operator, operand. With 5 children, operands
		/// get (5+1)/2 = 3 slots taken from indices 0, 2 and 4, and operators get (5-1)/2 = 2 slots
		/// taken from indices 1 and 3. With one child there is one operand and no operators. With
		/// no children, both arrays are empty because (0-1)/2 truncates to 0.
		/// </summary>
		private void getMultiOperationParts<T>(ParseTree.FormulaParseTreeNode parseTreeNode, string expectedOpName,
			Func<string, T> getOpFunc, out AbstractSyntaxTree.FormulaSyntaxTreeNode[] operands, out T[] operators)
		{
			var numChildren = parseTreeNode.Children.Count;

			operands = new AbstractSyntaxTree.FormulaSyntaxTreeNode[(numChildren + 1) / 2];
			int j = 0;
			// All operands are visited before any operator is checked, so an error inside an
			// operand surfaces first.
			for (var i = 0; i < numChildren; i += 2)
			{
				var child = parseTreeNode.Children[i];
				operands[j++] = ((VisitorResult<AbstractSyntaxTree.FormulaSyntaxTreeNode>) child.Accept(this)).Value;
			}

			operators = new T[(numChildren - 1) / 2];
			j = 0;
			for (var i = 1; i < numChildren; i += 2)
			{
				var parseOpNode = parseTreeNode.Children[i];
				// Each odd-indexed child must carry the operator name that the caller passed in.
				if (parseOpNode.Name != expectedOpName)
					throw new FormulaParserException(string.Format("Unexpected second {0}th child of {1} (expected {2}): {3}", i,
						parseTreeNode.Name, expectedOpName, parseOpNode.Name));

				// operators[k] sits between operands[k] and operands[k+1], which keeps the
				// left-to-right order of the source.
				operators[j++] = getOpFunc(parseOpNode.Contents);
			}
		}

		/// <summary>
		/// Matching is exact on the whole string, so "&lt;=" and "&lt;" cannot be confused, and any
		/// other text throws.
		/// </summary>
		private static AbstractSyntaxTree.RelationalOperator getRelOp(string parsedOp)
		{
			switch (parsedOp)
			{
				case "=":
					return AbstractSyntaxTree.RelationalOperator.EqualTo;
				case "<>":
					return AbstractSyntaxTree.RelationalOperator.NotEqualTo;
				case "<=":
					return AbstractSyntaxTree.RelationalOperator.LessThanOrEqualTo;
				case ">=":
					return AbstractSyntaxTree.RelationalOperator.GreaterThanOrEqualTo;
				case "<":
					return AbstractSyntaxTree.RelationalOperator.LessThan;
				case ">":
					return AbstractSyntaxTree.RelationalOperator.GreaterThan;
				default:
					throw new FormulaParserException("Unrecognized relOp: \"" + parsedOp + "\".");
			}
		}

		/// <summary>
		/// getUnaryOp uses the same "+" and "-" text but maps it to sign operators. Which lookup
		/// runs depends on the parse node's name, add_op or unary_op, not on the text itself.
		/// </summary>
		private static AbstractSyntaxTree.AdditiveOperator getAddOp(string parsedOp)
		{
			switch (parsedOp)
			{
				case "+":
					return AbstractSyntaxTree.AdditiveOperator.Plus;
				case "-":
					return AbstractSyntaxTree.AdditiveOperator.Minus;
				default:
					throw new FormulaParserException("Unrecognized addOp: \"" + parsedOp + "\".");
			}
		}

		/// <summary>
		/// Only "*" and "/" are accepted.
		/// </summary>
		private static AbstractSyntaxTree.MultiplicativeOperator getMulOp(string parsedOp)
		{
			switch (parsedOp)
			{
				case "*":
					return AbstractSyntaxTree.MultiplicativeOperator.Times;
				case "/":
					return AbstractSyntaxTree.MultiplicativeOperator.DivideBy;
				default:
					throw new FormulaParserException("Unrecognized mulOp: \"" + parsedOp + "\".");
			}
		}

		/// <summary>
		/// "^" is the only exponent operator this lookup accepts.
		/// </summary>
		private static AbstractSyntaxTree.ExponentOperator getExpOp(string parsedOp)
		{
			switch (parsedOp)
			{
				case "^":
					return AbstractSyntaxTree.ExponentOperator.PowerOf;
				default:
					throw new FormulaParserException("Unrecognized expOp: \"" + parsedOp + "\".");
			}
		}

		/// <summary>
		/// Used only for the first child of a unary_expr, after its name has been checked as
		/// unary_op.
		/// </summary>
		private static AbstractSyntaxTree.UnaryOperator getUnaryOp(string parsedOp)
		{
			switch (parsedOp)
			{
				case "+":
					return AbstractSyntaxTree.UnaryOperator.PositiveSign;
				case "-":
					return AbstractSyntaxTree.UnaryOperator.NegativeSign;
				default:
					throw new FormulaParserException("Unrecognized unaryOp: \"" + parsedOp + "\".");
			}
		}
	}
}
