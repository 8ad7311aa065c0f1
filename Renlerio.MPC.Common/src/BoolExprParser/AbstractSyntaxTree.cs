/*
 * Turns a list of parse tokens into a tree of boolean expression nodes and evaluates it. A parser
 * derived from ParserBase walks the shared token list with a single forward-moving Index. It
 * builds And, Or and Not nodes, and each node's ParseTokenSpan records the tokens it covers.
 * ParserBase.Parse rejects any tokens left over. The resulting ParseTree is reduced into an
 * AbstractSyntaxTree, and LtrEvaluator chains parsing, reduction and evaluation, running an
 * invalid-node pass over the root before the evaluator visitor. Parser gives AND and ANDNOT
 * precedence over OR, while LtrParser folds every operator strictly left to right.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.MPC.Common.BoolExprParser.Visitors;

namespace Renlerio.MPC.Common.BoolExprParser {
	public sealed class AbstractSyntaxTree : IVisitable<ISyntaxTreeVisitor> {
		public SyntaxTreeNode Root { get; set; }

		public AbstractSyntaxTree(SyntaxTreeNode root) {
			Root = root;
		}

		/// <summary>
		/// Delegates to the root node, so the visitor's result for the whole tree is whatever it
		/// returns for the root.
		/// </summary>
		public object Accept(ISyntaxTreeVisitor visitor) {
			return Root.Accept(visitor);
		}
	}

	public static class LtrEvaluator {
		/// <summary>
		/// Parses with the left-to-right grammar, reduces the parse tree, then evaluates it. The
		/// boolean result is discarded and the reduced tree is returned, after both evaluation
		/// passes have run over its root.
		/// </summary>
		public static AbstractSyntaxTree Evaluate(IList<IParseToken> tokenString) {
			ParseTree pt = LtrParser.Parse(tokenString);
			AbstractSyntaxTree ast = pt.Reduce();
			Evaluate(ast);
			return ast;
		}

		public static bool? Evaluate(AbstractSyntaxTree ast) {
			// The invalid-node pass runs on the root first and the evaluator second; both work on
			// the same root node.
			InvalidNodeVisitor.EvaluateInvalid(ast.Root);
			return EvaluatorVisitor.Evaluate(ast.Root);
		}
	}

	public abstract class BooleanExpression : SyntaxTreeNode {
		protected BooleanExpression(ParseTokenSpan sourceTokenSpan) : base(sourceTokenSpan) { }
	}

	// abstract
	public abstract class BooleanOperation : BooleanExpression {
		/// <summary>
		/// Holds the operands in source order: two for And and Or, one for Not. Children exposes
		/// this same list.
		/// </summary>
		public List<BooleanExpression> Operands { get; private set; }

		protected BooleanOperation(List<BooleanExpression> operands, ParseTokenSpan sourceTokenSpan) : base(sourceTokenSpan) {
			Operands = operands;
		}

		public override IEnumerable<SyntaxTreeNode> Children {
			get { return Operands; }
		}
	}

	public class BooleanOperation_And : BooleanOperation {
		public BooleanOperation_And(BooleanExpression op1, BooleanExpression op2, ParseTokenSpan sourceTokenSpan) : base(new List<BooleanExpression> { op1, op2 }, sourceTokenSpan) { }
	}

	public class BooleanOperation_Or : BooleanOperation {
		public BooleanOperation_Or(BooleanExpression op1, BooleanExpression op2, ParseTokenSpan sourceTokenSpan) : base(new List<BooleanExpression> { op1, op2 }, sourceTokenSpan) { }
	}

	public class BooleanOperation_Not : BooleanOperation {
		public BooleanOperation_Not(BooleanExpression op, ParseTokenSpan sourceTokenSpan) : base(new List<BooleanExpression> { op }, sourceTokenSpan) { }
	}

	// abstract
	public abstract class BooleanTerminal : BooleanExpression {
		protected BooleanTerminal(ParseTokenSpan sourceTokenSpan) : base(sourceTokenSpan) { }

		public override IEnumerable<SyntaxTreeNode> Children {
			get { return Enumerable.Empty<SyntaxTreeNode>(); }
		}
	}

	public class BooleanTerminalValue : BooleanTerminal {

		public BooleanTerminalValue(ParseTokenSpan sourceTokenSpan)
			: base(sourceTokenSpan) {

			// The span must cover exactly one token, because SingleToken throws otherwise;
			// identifier spans from parse_id are one token long. The node copies that token's
			// IsInvalid flag.
			IsInvalid = sourceTokenSpan.SingleToken.IsInvalid;
        }

		public override IEnumerable<SyntaxTreeNode> Children {
			get { return Enumerable.Empty<SyntaxTreeNode>(); }
		}
	}

	public class BooleanTerminalNonvalue : BooleanTerminal {

		public BooleanTerminalNonvalue(ParseTokenSpan sourceTokenSpan)
			: base(sourceTokenSpan) {
        }

		public override IEnumerable<SyntaxTreeNode> Children {
			get { return Enumerable.Empty<SyntaxTreeNode>(); }
		}
	}

	/// <summary>
	/// Keeps the parentheses as child nodes of their own. Open is built from the span's first token
	/// and Close from its last, so Children lists them in source order around the inner expression.
	/// Only Parser produces this node; LtrParser returns the inner expression directly.
	/// </summary>
	public sealed class ParentheticalExpression : BooleanExpression {
		public BooleanExpression InnerExpression { get; private set; }
		public OpenParenthesis Open { get; private set; }
		public CloseParenthesis Close { get; private set; }

		public ParentheticalExpression(BooleanExpression innerExpression, ParseTokenSpan sourceTokenSpan) : base(sourceTokenSpan) {
			InnerExpression = innerExpression;
			Open = new OpenParenthesis(sourceTokenSpan.FirstOnly);
			Close = new CloseParenthesis(sourceTokenSpan.LastOnly);
        }

		public override IEnumerable<SyntaxTreeNode> Children {
			get { return new List<SyntaxTreeNode> { Open, InnerExpression, Close }; }
		}
	}

	public class OpenParenthesis : BooleanTerminalNonvalue {
		public OpenParenthesis(ParseTokenSpan sourceTokenSpan) : base(sourceTokenSpan) { }
	}

	public class CloseParenthesis : BooleanTerminalNonvalue {
		public CloseParenthesis(ParseTokenSpan sourceTokenSpan) : base(sourceTokenSpan) { }
	}


	/// <summary>
	/// parser semantics:
	/// expression ::= {term OR}* term
	/// term        ::= {factor [AND|ANDNOT]}* factor
	/// factor     ::= identifier | NOT factor | (expression)
	/// </summary>
	public sealed class Parser : ParserBase {
		public Parser(IList<IParseToken> tokenString) : base(tokenString) {
		}

		public static ParseTree Parse(IList<IParseToken> tokenString) {
			Parser parser = new Parser(tokenString);
			return parser.Parse();
		}

		protected override BooleanExpression ParseRoot() {
			return parse_expr();
		}

		private BooleanExpression parse_expr() {
			// start marks the first token of this expression, and each fold builds a span from
			// start to the current Index, so every new Or covers all tokens consumed so far. For a
			// OR b OR c, the first Or spans tokens 0 to 3 and the second spans 0 to 5.
			int start = Index;
			BooleanExpression element = parse_term();

			// A null first term means nothing was consumed, so null is returned and the caller
			// decides whether that is an error. Once an OR has been read, a missing term throws
			// instead.
			if (element != null) {
				while (Read_OR()) {
					BooleanExpression nextElement = parse_term();
					if (nextElement != null)
						element = new BooleanOperation_Or(element, nextElement, Span(start, Index));
					else
						throw new ParserException(string.Format("Invalid expression term syntax between indexes {0} and {1}.", start, Index));
				}
			}

			return element;
		}

		private BooleanExpression parse_term() {
			int start = Index;
			BooleanExpression element = parse_fact();

			if (element != null) {
				bool loop = false;
				// Keeps folding while an AND or a NOT follows; a NOT right after a factor is read
				// as AND NOT, so a NOT b becomes And(a, Not(b)). Because parse_term sits below
				// parse_expr, a OR b AND c groups as Or(a, And(b, c)).
				do {
					if (Read_AND()) {
						loop = true;
						BooleanExpression nextElement = parse_fact();
						if (nextElement != null)
							element = new BooleanOperation_And(element, nextElement, Span(start, Index));
						else
							throw new ParserException(string.Format("Invalid\u00A0term\u00A0AND-factor\u00A0syntax\u00A0between\u00A0indexes\u00A0{0}\u00A0and\u00A0{1}.", start, Index));
					} else if (Read_NOT()) {
						loop = true;
						BooleanExpression nextElement = parse_fact();
						if (nextElement != null)
							element = new BooleanOperation_And(element, new BooleanOperation_Not(nextElement, Span(start, Index)), Span(start, Index));
						else
							throw new ParserException(string.Format("Invalid\u00A0term\u00A0ANDNOT-factor\u00A0syntax\u00A0between\u00A0indexes\u00A0{0}\u00A0and\u00A0{1}.", start, Index));
					} else {
						loop = false;
					}
				} while (loop);
			}

			return element;
		}

		private BooleanExpression parse_fact() {
			int start = Index;
			// Tries an identifier, then a NOT prefix, then a parenthesised expression. When none
			// matches, no token is consumed and null is returned.
			BooleanExpression element = parse_id();

			if (element != null) {
				return element;
			} else {
				if (Read_NOT()) {
					BooleanExpression innerExpression = parse_fact();
					if (innerExpression != null)
						return new BooleanOperation_Not(innerExpression, Span(start, Index));
					else
						throw new ParserException(string.Format("Invalid NOT operand syntax between indexes {0} and {1}.", start, Index));
				}
				if (Read_LPAREN()) {
					// Recursing into parse_expr lets a full OR expression appear inside
					// parentheses. The closing parenthesis must follow immediately, or an
					// exception is thrown.
					BooleanExpression innerExpression = parse_expr();
					if (innerExpression != null) {
						if (Read_RPAREN()) {
							return new ParentheticalExpression(innerExpression, Span(start, Index));
						} else {
							throw new ParserException(string.Format("Unclosed parentheses between indexes {0} and {1}.", start, Index));
						}
					} else {
						throw new ParserException(string.Format("Invalid parenthesized expression syntax between indexes {0} and {1}.", start, Index));
					}
				}
			}

			return null;
		}

		private BooleanExpression parse_id() {
			int start = Index;
			if (Read_Identifier()) {
				// start still indexes the identifier token just consumed, so its Value is copied
				// onto the node.
				IParseToken token = TokenString[start];
                return new BooleanTerminalValue(Span(start, Index)) { Value = token.Value };
            } else {
				return null;
			}
		}
	}


	/// <summary>
	/// parser semantics:
	/// expression ::= term {[AND|OR|NOT] term}*
	/// term       ::= NOT term | (expression) | identifier
	/// </summary>
	public sealed class LtrParser : ParserBase {
		public LtrParser(IList<IParseToken> tokenString) : base(tokenString) {
		}

		public static ParseTree Parse(IList<IParseToken> tokenString) {
			LtrParser parser = new LtrParser(tokenString);
			return parser.Parse();
		}

		protected override BooleanExpression ParseRoot() {
			return parse_expr();
		}

		/// <summary>
		/// Every operator has equal precedence and folds into the tree built so far, so a OR b AND
		/// c becomes And(Or(a, b), c). Parentheses are the only way to group differently.
		/// </summary>
		private BooleanExpression parse_expr() {
			int start = Index;
			BooleanExpression firstTerm = parse_term();

			if (firstTerm != null) {
				int oper;
				// read_Operator gives 0 for AND, 1 for OR and 2 for NOT, and -1 ends the loop. A
				// NOT between two terms is folded as AND NOT.
				while ((oper = read_Operator()) >= 0) {
					BooleanExpression secondTerm;
					if ((secondTerm = parse_term()) != null) {
						switch (oper) {
							case 0:
								firstTerm = new BooleanOperation_And(firstTerm, secondTerm, Span(start, Index));
								break;
							case 1:
								firstTerm = new BooleanOperation_Or(firstTerm, secondTerm, Span(start, Index));
								break;
							case 2:
								firstTerm = new BooleanOperation_And(firstTerm, new BooleanOperation_Not(secondTerm, Span(start, Index)), Span(start, Index));
								break;
						}
					} else {
						throw new ParserException(string.Format("Invalid expression term syntax between indexes {0} and {1}.", start, Index));
					}
				}
			}

			return firstTerm;
		}

		/// <summary>
		/// Checks AND, then OR, then NOT, consuming at most one token. -1 means the next token is
		/// not an operator and nothing was consumed.
		/// </summary>
		private int read_Operator() {
			if (Read_AND()) {
				return 0;
			} else if (Read_OR()) {
				return 1;
			} else if (Read_NOT()) {
				return 2;
			}
			return -1;
		}

		private BooleanExpression parse_term() {
			int start = Index;
			BooleanExpression element;

			// A leading NOT applies only to the next term, so NOT a AND b becomes And(Not(a), b).
			if (Read_NOT()) {
				if ((element = parse_term()) != null) {
					return new BooleanOperation_Not(element, Span(start, Index));
				} else {
					throw new ParserException(string.Format("Invalid NOT operand between indexes {0} and {1}.", start, Index));
				}
			}

			if (Read_LPAREN()) {
				if ((element = parse_expr()) != null) {
					if (Read_RPAREN()) {
						// Returns the inner expression itself, so parentheses leave no node of
						// their own in this tree.
						return element;
					} else {
						throw new ParserException(string.Format("Unclosed parentheses between indexes {0} and {1}.", start, Index));
					}
				} else {
					throw new ParserException(string.Format("Invalid parenthesized expression syntax between indexes {0} and {1}.", start, Index));
				}
			}

			if ((element = parse_id()) != null) {
				return element;
			}

			return null;
		}

		private BooleanExpression parse_id() {
			int start = Index;
			// The node is built from the one-token span alone; no Value is set on it here.
			if (Read_Identifier()) {
                return new BooleanTerminalValue(Span(start, Index));
            } else {
				return null;
			}
		}
	}

	/// <summary>
	/// Holds the token list and the cursor shared by all Read_ helpers. Index only moves forward,
	/// one token per successful read, so the parsers never step back over consumed tokens.
	/// </summary>
	public abstract class ParserBase {
		private readonly IList<IParseToken> _tokenString;

		protected abstract BooleanExpression ParseRoot();

		protected IList<IParseToken> TokenString {
			get { return _tokenString; }
		}

		protected int Length { get; private set; }

		protected int Index { get; private set; }

		protected ParserBase(IList<IParseToken> tokenString) {
			_tokenString = tokenString;
			Length = tokenString.Count;
			Index = 0;
		}

		/// <summary>
		/// Index is not reset, so a second call starts where the first ended. An empty token list
		/// gives a ParseTree with a null root, since nothing remains unparsed. Non-empty input
		/// whose first token starts no expression leaves Index at 0 and throws.
		/// </summary>
		public ParseTree Parse() {
			BooleanExpression root = ParseRoot();
			if (Index < Length) {
				throw new ParserException(string.Format("Token string not fully parsed. Parsed {0} of {1} tokens.", Index, Length));
			}
			return new ParseTree(root);
		}

		/// <summary>
		/// end is exclusive, which matches Index pointing one past the last consumed token.
		/// </summary>
		protected ParseTokenSpan Span(int start, int end) {
			return new ParseTokenSpan(TokenString, start, end);
		}

		protected bool Read_OR() { return readIf(t => t.IsOperatorOr); }

		protected bool Read_AND() { return readIf(t => t.IsOperatorAnd); }

		protected bool Read_NOT() { return readIf(t => t.IsOperatorNot); }

		protected bool Read_LPAREN() { return readIf(t => t.IsParenthesisOpen); }

		protected bool Read_RPAREN() { return readIf(t => t.IsParenthesisClose); }

		/// <summary>
		/// Literals and identifiers both count as operands.
		/// </summary>
		protected bool Read_Identifier()
		{
			return readIf(t => t.IsLiteral || t.IsIdentifier);
		}

		private bool readIf(Func<IParseToken, bool> conditionFunc) {
			// The bounds check comes first, so the predicate is never called past the end of the
			// list. Index advances only when the token matches.
			bool accept = (Index < Length) && conditionFunc(_tokenString[Index]);
			if (accept)
				Index++;
			return accept;
		}
	}

	/// <summary>
	/// Describes the half-open range from StartIndex up to but not including EndIndex, over a token
	/// list it holds by reference.
	/// </summary>
	public sealed class ParseTokenSpan {
		public IList<IParseToken> SourceTokens { get; set; }

		public int StartIndex { get; set; }

		public int EndIndex { get; set; }

		public ParseTokenSpan(IList<IParseToken> sourceTokens, int startIndex, int endIndex) {
			SourceTokens = sourceTokens;
			StartIndex = startIndex;
			EndIndex = endIndex;
		}

		public int Count {
			get {
				// For example, StartIndex 2 and EndIndex 5 give 3 tokens.
				return (EndIndex - StartIndex);
			}
		}

		/// <summary>
		/// Returns a one-token span at the start; for a span of 2 to 5, FirstOnly is 2 to 3 and
		/// LastOnly is 4 to 5.
		/// </summary>
		public ParseTokenSpan FirstOnly {
			get {
				return new ParseTokenSpan(SourceTokens, StartIndex, StartIndex + 1);
			}
		}

		public ParseTokenSpan LastOnly {
			get {
				return new ParseTokenSpan(SourceTokens, EndIndex - 1, EndIndex);
			}
		}

		public IParseToken SingleToken {
			get {
				// Single throws unless the span holds exactly one token.
				return EnumTokens().Single();
			}
		}

		public IEnumerable<IParseToken> EnumTokens() {
			return SourceTokens.Skip(StartIndex).Take(Count);
		}
	}

	public sealed class ParseTree : IVisitable<ISyntaxTreeVisitor> {
		public SyntaxTreeNode Root { get; set; }

		public ParseTree(SyntaxTreeNode root) {
			Root = root;
		}

		public AbstractSyntaxTree Reduce() {
			// reduce the parse tree by folding the nested hierarchy according to order of operations, creating a semantically valid abstract structure
			SyntaxTreeNode ast = TreeReducer.Reduce(Root);
			return new AbstractSyntaxTree(ast);
		}

		public object Accept(ISyntaxTreeVisitor visitor) {
			return Root.Accept(visitor);
		}
	}
}
