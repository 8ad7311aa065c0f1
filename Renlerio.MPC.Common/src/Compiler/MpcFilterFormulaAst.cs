/*
 * Converts a parsed filter formula into a typed tree of nodes and renders that tree as SQL text.
 * The constructor walks the parse tree once through getAstNode. Each grammar symbol id either
 * becomes a node or passes straight through to its child, and the result is stored as Root. Every
 * node's Accept hands the node to the matching AstStringVisitor overload, so rendering is double
 * dispatch. SqlTextAstVisitor recurses through the nodes returning SQL fragments, keeps a stack of
 * the enclosing And/Or operator and collects referenced fields in _props. Its Accept(Sentence)
 * must run before GetText, which combines the stored condition and the collected fields into the
 * final query.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.Compiler
{
    /// <summary>
    /// Groups the node classes, the SQL visitor and the parse-tree translation; the constructor
    /// sets Root to the translated tree of one formula.
    /// </summary>
    internal sealed class MpcFilterFormulaAst : Ast
    {
        /// <summary>
        /// Relational operators
        /// </summary>
        public enum RelOp
        {
            /// <summary>
            /// Not Equals
            /// </summary>
            NotEquals,
            /// <summary>
            /// Less Than Equals
            /// </summary>
            LessThanEquals,
            /// <summary>
            /// Less Than
            /// </summary>
            LessThan,
            /// <summary>
            /// Greater than equals
            /// </summary>
            GreaterThanEquals,
            /// <summary>
            /// Greater Than
            /// </summary>
            GreatherThan,
            /// <summary>
            /// Equals
            /// </summary>
            Equals,
        };

        /// <summary>
        /// Common base for every node in this tree; each concrete subclass overrides Accept to call
        /// the visitor overload for its own type.
        /// </summary>
        internal abstract class MpcAstNode : AstNode
        {
            protected MpcAstNode()
            {
            }
        }

        /// <summary>
        /// Has one overload per concrete node type, each returning that node's rendered text;
        /// GetText returns the final result after the tree has been visited.
        /// </summary>
        internal interface AstStringVisitor
        {
            string GetText();
            string Accept(Sentence n);
            string Accept(RelOpBoolExpr n);
            string Accept(BoolRelOpBoolExpr n);
            string Accept(MpcBoolFormula n);
            string Accept(BoolExprList n);
            string Accept(ExprList n);
            string Accept(BinOpExpr n);
            string Accept(NumberLiteral n);
            string Accept(StringLiteral n);
            string Accept(BoolConst n);
            string Accept(DesignCenterField n);
            string Accept(ExprAsBool n);
            string Accept(MpcIfExpr n);
            string Accept(MpcFunc n);
        }

        /// <summary>
        /// Root node of a translated formula, wrapping the single condition of the whole filter.
        /// </summary>
        internal sealed class Sentence : MpcAstNode
        {
            public BoolExpr be
            {
                get; private set;
            }
            public Sentence(BoolExpr abe)
            {
                be = abe;
            }
            internal override string Accept(AstStringVisitor v)
            {
                return v.Accept(this);
            }
        }

        /// <summary>
        /// Base for nodes that render as conditions; Expr is the base for value nodes, and
        /// ExprAsBool lets a value stand where a condition is required.
        /// </summary>
        internal abstract class BoolExpr : MpcAstNode
        {
            protected BoolExpr()
            {
            }
        }

        internal abstract class Expr : MpcAstNode
        {
            protected Expr()
            {
            }
        }

        /// <summary>
        /// Comparison of two value expressions, for example a field against a number.
        /// </summary>
        internal sealed class RelOpBoolExpr : BoolExpr
        {
            public RelOp op
            {
                get; private set;
            }
            public Expr e1
            {
                get; private set;
            }
            public Expr e2
            {
                get; private set;
            }

            public RelOpBoolExpr(RelOp aop, Expr ae1, Expr ae2)
            {
                op = aop;
                e1 = ae1;
                e2 = ae2;
            }
            internal override string Accept(AstStringVisitor v)
            {
                return v.Accept(this);
            }
        }

        /// <summary>
        /// Comparison between two conditions. The SQL visitor renders Equals as logical equivalence
        /// and every other operator as exclusive-or, reading op for nothing else.
        /// </summary>
        internal sealed class BoolRelOpBoolExpr : BoolExpr
        {
            public RelOp op
            {
                get;
                private set;
            }
            public BoolExpr e1
            {
                get;
                private set;
            }
            public BoolExpr e2
            {
                get;
                private set;
            }

            public BoolRelOpBoolExpr(RelOp aop, BoolExpr ae1, BoolExpr ae2)
            {
                op = aop;
                e1 = ae1;
                e2 = ae2;
            }
            internal override string Accept(AstStringVisitor v)
            {
                return v.Accept(this);
            }
        }

        /// <summary>
        /// An And, Or or Not function applied to a list of conditions; for Not the visitor reads
        /// only the first element of bel.
        /// </summary>
        internal sealed class MpcBoolFormula : BoolExpr
        {
            public enum MpcBoolFormulaName
            {
                And,
                Or,
                Not
            };

            public MpcBoolFormulaName op
            {
                get; private set;
            }
            public BoolExprList bel
            {
                get; private set;
            }
            public MpcBoolFormula(MpcBoolFormulaName af, BoolExprList abel)
            {
                op = af;
                bel = abel;
            }
            internal override string Accept(AstStringVisitor v)
            {
                return v.Accept(this);
            }
        }

        internal sealed class BoolExprList : MpcAstNode
        {
            /// <summary>
            /// Arguments in source order. The two-argument constructor puts ae first and then
            /// copies the already-built tail, so for a, b, c the tail [b, c] is built first and the
            /// result is [a, b, c]. The tail's list is copied into a new list, not shared.
            /// </summary>
            public List<BoolExpr> list = new List<BoolExpr>();
            public BoolExprList(BoolExpr ae)
            {
                list.Add(ae);
            }
            public BoolExprList(BoolExpr ae, BoolExprList al)
            {
                list.Add(ae);
                list.AddRange(al.list);
            }
            internal override string Accept(AstStringVisitor v)
            {
                return v.Accept(this);
            }
        }
        /// <summary>
        /// Built the same way as BoolExprList, prepending ae and copying the tail, but holding the
        /// value arguments of function calls.
        /// </summary>
        internal sealed class ExprList : MpcAstNode
        {
            public List<Expr> list = new List<Expr>();
            public ExprList(Expr ae)
            {
                list.Add(ae);
            }
            public ExprList(Expr ae, ExprList al)
            {
                list.Add(ae);
                list.AddRange(al.list);
            }
            internal override string Accept(AstStringVisitor v)
            {
                return v.Accept(this);
            }
        }

        /// <summary>
        /// Arithmetic on two values; BinOp order must match _binOpStr in the visitor, from Plus (0,
        /// "+") through Divide (3, "/").
        /// </summary>
        internal sealed class BinOpExpr : Expr
        {
            public enum BinOp { Plus, Minus, Times, Divide };
            public BinOp op
            {
                get; private set;
            }
            public Expr e1
            {
                get; private set;
            }
            public Expr e2
            {
                get; private set;
            }

            public BinOpExpr(BinOp aop, Expr ae1, Expr ae2)
            {
                op = aop;
                e1 = ae1;
                e2 = ae2;
            }
            internal override string Accept(AstStringVisitor v)
            {
                return v.Accept(this);
            }
        }

        internal sealed class NumberLiteral : Expr
        {
            public double val
            {
                get; private set;
            }

            /// <summary>
            /// This parses with the invariant culture, and Accept(NumberLiteral) formats with it as
            /// well.
            /// </summary>
            public NumberLiteral(string aval)
            {
                // Text that double.Parse rejects throws FormatException here, so a bad number
                // fails while the tree is being built, not while it is rendered.
                val = double.Parse(aval, CultureInfo.InvariantCulture);
            }
            internal override string Accept(AstStringVisitor v)
            {
                return v.Accept(this);
            }
        }

        /// <summary>
        /// Holds the text without its surrounding delimiters: getAstNode strips them and the
        /// visitor adds SQL quotes back.
        /// </summary>
        internal sealed class StringLiteral : Expr
        {
            public string val
            {
                get; private set;
            }

            public StringLiteral(string aval)
            {
                val = aval;
            }
            internal override string Accept(AstStringVisitor v)
            {
                return v.Accept(this);
            }
        }

        internal sealed class BoolConst : BoolExpr
        {
            public bool val
            {
                get; private set;
            }

            public BoolConst(bool aval)
            {
                val = aval;
            }
            internal override string Accept(AstStringVisitor v)
            {
                return v.Accept(this);
            }
        }

        /// <summary>
        /// Reference to a field by property name p and optional category c; c is null when the
        /// formula gave no category.
        /// </summary>
        internal sealed class DesignCenterField : Expr
        {
            public string c
            {
                get; private set;
            }
            public string p
            {
                get; private set;
            }
            public DesignCenterField(string ac, string ap)
            {
                c = ac;
                p = ap;
            }
            public DesignCenterField(string ap)
            {
                c = null;
                p = ap;
            }
            internal override string Accept(AstStringVisitor v)
            {
                return v.Accept(this);
            }
            /// <summary>
            /// Rebuilds the bracketed reference, writing an empty category for null, so ("Cat",
            /// "Len") gives "[Cat.Len]" and a null category gives "[.Len]". The visitor emits this
            /// text for fields of other categories.
            /// </summary>
            public override string ToString()
            {
                return string.Format("[{0}.{1}]", c ?? "", p);
            }
        }

        /// <summary>
        /// Wraps a value expression, such as a bare field, so it can appear where a condition is
        /// expected; the visitor emits the value's text unchanged.
        /// </summary>
        internal sealed class ExprAsBool : BoolExpr
        {
            public Expr e;

            public ExprAsBool(Expr ae)
            {
                e = ae;
            }

            internal override string Accept(AstStringVisitor v)
            {
                return v.Accept(this);
            }
        }

        /// <summary>
        /// Conditional value: be1 chooses between e1 and e2, and the visitor renders it as a CASE
        /// expression.
        /// </summary>
        internal sealed class MpcIfExpr : Expr
        {
            public BoolExpr be1
            {
                get; private set;
            }
            public Expr e1
            {
                get; private set;
            }
            public Expr e2
            {
                get; private set;
            }

            public MpcIfExpr(BoolExpr abe1, Expr ae1, Expr ae2)
            {
                be1 = abe1;
                e1 = ae1;
                e2 = ae2;
            }
            internal override string Accept(AstStringVisitor v)
            {
                return v.Accept(this);
            }
        }

        /// <summary>
        /// Named function call. el is null for the node built from the PI symbol, which the visitor
        /// handles without reading arguments.
        /// </summary>
        internal sealed class MpcFunc : Expr
        {
            public string fn
            {
                get;
                private set;
            }
            public ExprList el
            {
                get; private set;
            }

            public MpcFunc(string afn, ExprList ael)
            {
                fn = afn;
                el = ael;
            }

            internal override string Accept(AstStringVisitor v)
            {
                return v.Accept(this);
            }
        }

        /// <summary>
        /// Renders one tree to SQL text in a single pass. Visiting is stateful: _boolOpStack tracks
        /// the nearest enclosing And/Or, _props gathers filter fields alongside display fields, and
        /// _sqlFilterFormula keeps the rendered condition. One instance therefore serves one tree,
        /// and Accept(Sentence) must come before GetText.
        /// </summary>
        internal sealed class SqlTextAstVisitor : AstStringVisitor, IDisposable
        {
            /// <summary>
            /// Indexed by (int)RelOp, so the element order must follow the enum declaration.
            /// </summary>
            private readonly string[] _relOpStr = { "<>", "<=", "<", ">=", ">", "=" };
            /// <summary>
            /// Indexed by the And (0) and Or (1) values pushed on _boolOpStack; Not is never
            /// pushed, so it needs no entry.
            /// </summary>
            private readonly string[] _boolOpStr = { "AND", "OR" };
            private readonly string[] _binOpStr = { "+", "-", "*", "/" };
            private readonly int _pubSetId;
            private readonly string _catId;
            /// <summary>
            /// The top entry is the operator of the innermost And/Or being rendered. It is pushed
            /// and popped around each list, so nested formulas restore the outer joiner.
            /// </summary>
            private readonly Stack<MpcBoolFormula.MpcBoolFormulaName> _boolOpStack = new Stack<MpcBoolFormula.MpcBoolFormulaName>();
            /// <summary>
            /// Starts with the display columns from the constructor; Accept(DesignCenterField) adds
            /// each same-category field with the Filter flag during visiting.
            /// </summary>
            private readonly FilterFormulaColumnWrapperList _props = new FilterFormulaColumnWrapperList();
            private readonly FilterFormula.PropTypeGetter _propTypeGetter;
            private readonly bool _isAccessDb;
            /// <summary>
            /// Null until Accept(Sentence) runs.
            /// </summary>
            private string _sqlFilterFormula;
            private MasterCategoryExtensionQuery _extensionQuery;

            public SqlTextAstVisitor(int pubSetId, string catId, IEnumerable<FilterFormulaColumnInfo> dispProps,
                FilterFormula.PropTypeGetter propTypeGetter, bool isAccessDb, MasterCategoryExtensionQuery extensionQuery)
            {
                _pubSetId = pubSetId;
                _catId = catId;
                // Display columns are registered before any visiting, so they are present even
                // when the formula references no fields.
                foreach (var p in dispProps)
                    _props.Add(p, FilterFormulaColumnWrapper.PropFlag.Display);
                _propTypeGetter = propTypeGetter;
                _isAccessDb = isAccessDb;
                _extensionQuery = extensionQuery;
            }

            /// <summary>
            /// Passes the collected columns and the stored condition to the popup query builder;
            /// calling it before Accept(Sentence) passes a null condition.
            /// </summary>
            public string GetText()
            {
                return FilterFormula.PopupQueryBuilder.GetPopupQueryString(_props, _pubSetId, _catId,
                    _sqlFilterFormula, _propTypeGetter, _isAccessDb, _extensionQuery);
            }

            public string Accept(Sentence n)
            {
                // Stored so GetText can embed it; the same text is also returned.
                _sqlFilterFormula = n.be.Accept(this);
                return _sqlFilterFormula;
            }

            public string Accept(RelOpBoolExpr n)
            {
                // Each comparison is parenthesised. With op LessThan, index 2 selects "<", so a
                // field compared with 10 gives "(<field text> < 10)" regardless of the surrounding
                // precedence.
                return string.Format("({0} {1} {2})", n.e1.Accept(this), _relOpStr[(int)n.op], n.e2.Accept(this));
            }

            public string Accept(BoolRelOpBoolExpr n)
            {
                // Equals becomes equivalence: true when both sides hold or both fail. The {0} and
                // {1} placeholders each appear twice, so each side's text is written twice.
                if (n.op == RelOp.Equals)
                {
                    return string.Format("( ({0} AND {1}) OR (NOT({0}) AND NOT({1})) )",
                                         n.e1.Accept(this), // Note: In Microsoft SQL Server, > boolean values must be "0" or "1" integers
                                         n.e2.Accept(this)); //       In SQLite, < boolean values must be true or false
                }
                else // !=
                {
                    // Exclusive-or form: true when one side holds but not both. Every RelOp other
                    // than Equals, including < and <=, reaches this branch.
                    return string.Format("( ({0} OR {1}) AND (NOT({0} AND {1})) )",
                                         n.e1.Accept(this), // Note: In Microsoft SQL Server, > boolean values must be "0" or "1" integers
                                         n.e2.Accept(this));//       In SQLite, < boolean values must be true or false
                }
            }

            public string Accept(MpcBoolFormula n)
            {
                // Only the first element of bel is rendered; any later elements produce no text.
                if (n.op == MpcBoolFormula.MpcBoolFormulaName.Not)
                    return string.Format("(NOT {0})", n.bel.list[0].Accept(this));
                // The operator must be on the stack while the list is rendered, because
                // Accept(BoolExprList) reads it with Peek. Popping afterwards restores the outer
                // operator, so And over (a, Or over (b, c)) renders as "(a AND (b OR c))", with a,
                // b and c replaced by their own texts.
                _boolOpStack.Push(n.op);
                var r = n.bel.Accept(this);
                _boolOpStack.Pop();
                return r;
            }

            public string Accept(BoolExprList n)
            {
                // Needs an enclosing And/Or on the stack; Stack.Peek throws
                // InvalidOperationException if a list is visited outside Accept(MpcBoolFormula).
                var bfn = _boolOpStr[(int)_boolOpStack.Peek()];
                var str = new StringBuilder();
                // Index 0 always exists because both constructors add ae. The loop joins the rest,
                // so three items under Or give "(x OR y OR z)".
                str.AppendFormat("({0}", n.list[0].Accept(this));
                for (int i = 1; i < n.list.Count; i++)
                    str.AppendFormat(" {0} {1}", bfn, n.list[i].Accept(this));
                str.Append(")");
                return str.ToString();
            }

            public string Accept(ExprList n)
            {
                var str = new StringBuilder();
                // Same joining as for conditions but with commas, so [a, b] gives "(a, b)"; the
                // list is never empty for the same reason.
                str.AppendFormat("({0}", n.list[0].Accept(this));
                for (int i = 1; i < n.list.Count; i++)
                    str.AppendFormat(", {0}", n.list[i].Accept(this));
                str.Append(")");
                return str.ToString();
            }

            public string Accept(BinOpExpr n)
            {
                // Fully parenthesised, so grouping survives. For a - (b - c) the inner node gives
                // "(b - c)" and the outer one gives "(a - (b - c))".
                return string.Format("({0} {1} {2})", n.e1.Accept(this), _binOpStr[(int)n.op], n.e2.Accept(this));
            }

            public string Accept(NumberLiteral n)
            {
                // The invariant culture keeps the decimal point a period, so 0.5 renders as "0.5"
                // under any current locale.
                return n.val.ToString(CultureInfo.InvariantCulture);
            }

            public string Accept(StringLiteral n)
            {
                // Doubling each single quote keeps it inside the SQL literal: it's becomes
                // 'it''s'.
                return string.Format("'{0}'", n.val.Replace("'", "''"));
            }

            public string Accept(BoolConst n)
            {
                // Emitted as an always-true or always-false comparison, so it can sit wherever a
                // predicate is expected.
                return n.val ? "(1=1)" : "(1=0)";
            }

            public string Accept(DesignCenterField n)
            {
                // A field naming a different category is written back in its bracketed form and is
                // not registered. A missing category, or one equal to _catId, counts as this
                // category's field.
                if (n.c != null && n.c != _catId)
                    return n.ToString();
                // Registering the name here is how GetText learns which columns the filter uses.
                _props.Add(n.p, FilterFormulaColumnWrapper.PropFlag.Filter);
                return FilterFormula.PopupQueryBuilder.MakePropToken(n.p);
            }

            public string Accept(ExprAsBool n)
            {
                return n.e.Accept(this);
            }

            public string Accept(MpcIfExpr n)
            {
                // For a condition (x > 0) with values 1 and 0 this gives "CASE WHEN (x > 0) THEN 1
                // ELSE 0 END", with x replaced by its rendered text.
                return string.Format("CASE WHEN {0} THEN {1} ELSE {2} END", n.be1.Accept(this), n.e1.Accept(this), n.e2.Accept(this));
            }
            public string Accept(MpcFunc n)
            {
                // Matching ignores case, but the branches that echo the name write n.fn as it was
                // written. Case labels without a return fall through to the next label that has
                // one.
                switch (n.fn.ToUpperInvariant())
                {
                    // Functions with matching names
                    case "ABS":
                    case "EXP":
                    case "LOG10":
                    case "SIGN":
                    case "SQRT":
                    case "SIN":
                    case "COS":
                    case "TAN":
                    case "ASIN":
                    case "ACOS":
                    case "ATAN":

                        // String functions
                    case "CHAR":
                    case "LEN":
                        // Every name from ABS through LEN reaches this line. Only the first
                        // argument is rendered; further arguments produce no text.
                        return string.Format("{0}({1})", n.fn, n.el.list[0].Accept(this));
                    case "RADIANS":
                    case "DEGREES":
                        // RADIANS and DEGREES use the same one-argument form.
                        return string.Format("{0}({1})", n.fn, n.el.list[0].Accept(this));

                    // Functions with approximate matching names or forms
                    case "INT":
                        // INT becomes FLOOR, which rounds toward negative infinity, so INT(-2.5)
                        // yields -3.
                        return string.Format("FLOOR({0})", n.el.list[0].Accept(this));
                    case "LN":
                        return string.Format("LOG({0})", n.el.list[0].Accept(this));
                    case "ROUND":
                        return string.Format("ROUND({0}, {1})", n.el.list[0].Accept(this), n.el.list[1].Accept(this));
                    case "TRUNC":
                        // A third ROUND argument of 1 selects truncation instead of rounding in
                        // SQL Server. TRUNC(x, 2) becomes ROUND(x, 2, 1), and TRUNC(x) becomes
                        // ROUND(x,0,1).
                        return (n.el.list.Count == 2) ?
                            string.Format("ROUND({0}, {1}, 1)", n.el.list[0].Accept(this), n.el.list[1].Accept(this)) :
                            string.Format("ROUND({0},0,1)", n.el.list[0].Accept(this));
                    case "ATAN2":
                        // The arguments are swapped: ATAN2(a, b) renders as ATN2(b, a), so the
                        // second formula argument becomes the first SQL argument.
                        return string.Format("ATN2({0}, {1})", n.el.list[1].Accept(this), n.el.list[0].Accept(this));
                    case "CODE":
                        return string.Format("ASCII({0})", n.el.list[0].Accept(this));
                    case "FIND":
                        // A third argument passes through: FIND(a, b, 3) gives CHARINDEX(a, b, 3),
                        // and any other count renders only the first two arguments.
                        return (n.el.list.Count == 3) ?
                            string.Format("CHARINDEX({0}, {1}, {2})", n.el.list[0].Accept(this), n.el.list[1].Accept(this), n.el.list[2].Accept(this)) :
                            string.Format("CHARINDEX({0}, {1})", n.el.list[0].Accept(this), n.el.list[1].Accept(this));
                    case "LEFT":
                        // With any count other than two, only the first argument is used and the
                        // length is fixed at 1, so LEFT(s) gives LEFT(s,1). RIGHT below follows
                        // the same rule.
                        return (n.el.list.Count == 2) ?
                            string.Format("LEFT({0}, {1})", n.el.list[0].Accept(this), n.el.list[1].Accept(this)) :
                            string.Format("LEFT({0},1)", n.el.list[0].Accept(this));
                    case "MID":
                        // Arguments keep their order, so MID(s, 2, 3) gives SUBSTRING(s, 2, 3);
                        // REPLACE below maps to STUFF in the same positional way.
                        return string.Format("SUBSTRING({0}, {1}, {2})", n.el.list[0].Accept(this), n.el.list[1].Accept(this), n.el.list[2].Accept(this));
                    case "REPLACE":
                        return string.Format("STUFF({0}, {1}, {2}, {3})", n.el.list[0].Accept(this), n.el.list[1].Accept(this), n.el.list[2].Accept(this), n.el.list[3].Accept(this));
                    case "REPT":
                        return string.Format("REPLICATE({0}, {1})", n.el.list[0].Accept(this), n.el.list[1].Accept(this));
                    case "RIGHT":
                        return (n.el.list.Count == 2) ?
                            string.Format("RIGHT({0}, {1})", n.el.list[0].Accept(this), n.el.list[1].Accept(this)) :
                            string.Format("RIGHT({0},1)", n.el.list[0].Accept(this));
                    case "SUBSTITUTE":
                        // The four-argument form throws. Any other count takes the REPLACE form
                        // below, which reads the first three arguments.
                        if (n.el.list.Count == 4)
                            throw new ApplicationException("SUBSTITUTE function with 4 parameters not supported in filter formula: " + n.fn);
                        return string.Format("REPLACE({0}, {1}, {2})", n.el.list[0].Accept(this), n.el.list[1].Accept(this),
                            n.el.list[2].Accept(this));
                    case "CONCATENATE":
                        // Each argument's text is appended to a DelimitedString built with " + "
                        // as its separator, and the whole is parenthesised.
                        var str = new Core.Utility.DelimitedString(" + ");
                        foreach (var arg in n.el.list)
                            str.Append(arg.Accept(this));
                        return string.Format("({0})", str);
                    case "PI":
                        // PI needs no arguments; this branch never touches el, which is null for
                        // nodes made from the PI symbol.
                        return "PI()";
                    default:
                        // Unlisted names stop the translation, with the name in the message.
                        throw new ApplicationException("Function not supported in filter formula: " + n.fn);
                }
            }

            /// <summary>
            /// Holds no resources; the body is empty, so disposing has no effect.
            /// </summary>
            public void Dispose()
            {
            }
        }

        /// <summary>
        /// Translates the whole parse tree eagerly, so an unknown symbol or a child of the wrong
        /// kind makes construction itself throw.
        /// </summary>
        public MpcFilterFormulaAst(IParseTreeNode baseNode)
        {
            Root = getAstNode(baseNode);
        }

        /// <summary>
        /// Recursive mapping from grammar symbol ids to nodes. Wrapper symbols return their child's
        /// node unchanged, list symbols build lists from head and tail, and leaf symbols read token
        /// text from Value. The casts throw InvalidCastException when a child translates to an
        /// unexpected node kind.
        /// </summary>
        static private AstNode getAstNode(IParseTreeNode parseTreeNode)
        {
            switch (parseTreeNode.Id)
            {
                case "S":
                    return new Sentence((BoolExpr)(getAstNode(parseTreeNode.GetChild(0))));
                // These symbols wrap a single child, so their node is the child's.
                case "BEXPR_FUNC":
                case "BEXPR_TRUE":
                case "BEXPR_FALSE":
                    return getAstNode(parseTreeNode.GetChild(0));
                case "BEXPR_FLD":
                    return new ExprAsBool((Expr)(getAstNode(parseTreeNode.GetChild(0))));
                case "BEXPR_BRELOP":
                    // Child 1 is the operator token; children 0 and 2 are the operands.
                    return new BoolRelOpBoolExpr(getRelOp(parseTreeNode.GetChild(1).Value),
                        (BoolExpr)(getAstNode(parseTreeNode.GetChild(0))),
                        (BoolExpr)(getAstNode(parseTreeNode.GetChild(2))));
                case "BEXPR_RELOP":
                    return new RelOpBoolExpr(getRelOp(parseTreeNode.GetChild(1).Value),
                        (Expr)(getAstNode(parseTreeNode.GetChild(0))),
                        (Expr)(getAstNode(parseTreeNode.GetChild(2))));
                case "BEXPR_()":
                    // The parentheses produce no node of their own: only child 1 is translated,
                    // and the visitor parenthesises its output anyway.
                    return getAstNode(parseTreeNode.GetChild(1));
                case "BOOLFUNC":
                    // Child 0 carries the function name and child 2 its argument list.
                    return new MpcBoolFormula(getBoolFn(parseTreeNode.GetChild(0).Value),
                        (BoolExprList)(getAstNode(parseTreeNode.GetChild(2))));
                case "BARGS_1":
                    return new BoolExprList((BoolExpr)(getAstNode(parseTreeNode.GetChild(0))));
                case "BARGS_N":
                    // The tail at child 1 must translate to a BoolExprList, which is copied after
                    // the head.
                    return new BoolExprList((BoolExpr)(getAstNode(parseTreeNode.GetChild(0))),
                        (BoolExprList)(getAstNode(parseTreeNode.GetChild(1))));
                case "BARGEXT_1":
                    return new BoolExprList((BoolExpr)(getAstNode(parseTreeNode.GetChild(0))));
                case "BARGEXT_N":
                    return new BoolExprList((BoolExpr)(getAstNode(parseTreeNode.GetChild(0))),
                        (BoolExprList)(getAstNode(parseTreeNode.GetChild(1))));
                case "BARG":
                    // Only child 1 of an argument symbol is translated.
                    return getAstNode(parseTreeNode.GetChild(1));
                case "ARGS_1":
                    return new ExprList((Expr)(getAstNode(parseTreeNode.GetChild(0))));
                case "ARGS_N":
                    return new ExprList((Expr)(getAstNode(parseTreeNode.GetChild(0))),
                        (ExprList)(getAstNode(parseTreeNode.GetChild(1))));
                case "ARGEXT_1":
                    return new ExprList((Expr)(getAstNode(parseTreeNode.GetChild(0))));
                case "ARGEXT_N":
                    return new ExprList((Expr)(getAstNode(parseTreeNode.GetChild(0))),
                        (ExprList)(getAstNode(parseTreeNode.GetChild(1))));
                case "ARG":
                    return getAstNode(parseTreeNode.GetChild(1));
                case "EXPR_ARITH":
                    // The arithmetic grammar has one level for + and -, one for * and /, and one
                    // for factors. Pass-through symbols add no node, so precedence shows only in
                    // how BinOpExpr nodes nest.
                    return getAstNode(parseTreeNode.GetChild(0));
                case "AEXPR_+":
                    return new BinOpExpr(BinOpExpr.BinOp.Plus,
                        (Expr)(getAstNode(parseTreeNode.GetChild(0))),
                        (Expr)(getAstNode(parseTreeNode.GetChild(2))));
                case "AEXPR_-":
                    return new BinOpExpr(BinOpExpr.BinOp.Minus,
                        (Expr)(getAstNode(parseTreeNode.GetChild(0))),
                        (Expr)(getAstNode(parseTreeNode.GetChild(2))));
                case "AEXPR_T":
                    return getAstNode(parseTreeNode.GetChild(0));
                case "T_*":
                    return new BinOpExpr(BinOpExpr.BinOp.Times,
                        (Expr)(getAstNode(parseTreeNode.GetChild(0))),
                        (Expr)(getAstNode(parseTreeNode.GetChild(2))));
                case "T_/":
                    return new BinOpExpr(BinOpExpr.BinOp.Divide,
                        (Expr)(getAstNode(parseTreeNode.GetChild(0))),
                        (Expr)(getAstNode(parseTreeNode.GetChild(2))));
                case "T_F":
                    return getAstNode(parseTreeNode.GetChild(0));
                case "F_FLD":
                case "F_NUM":
                case "F_STR":
                case "F_FUNC":
                case "F_IF":
                case "F_PI":
                    return getAstNode(parseTreeNode.GetChild(0));
                case "F_()":
                    return getAstNode(parseTreeNode.GetChild(1));
                case "DCFLD_CAT":
                case "DCFLDB_CAT":
                    // Category name from child 1 and property name from child 3; both symbol
                    // variants are translated the same way.
                    return new DesignCenterField(parseTreeNode.GetChild(1).Value,
                        parseTreeNode.GetChild(3).Value);
                case "DCFLD_NOCAT":
                case "DCFLDB_NOCAT":
                    // Without a category only the property name at child 2 is read, leaving c
                    // null.
                    return new DesignCenterField(parseTreeNode.GetChild(2).Value);
                case "MPCFUNC":
                    return new MpcFunc(
                        parseTreeNode.GetChild(0).Value,
                        (ExprList)(getAstNode(parseTreeNode.GetChild(2))));
                case "MPCIF":
                    // Children 2, 4 and 6 give the condition and the two result values.
                    return new MpcIfExpr(
                        (BoolExpr)(getAstNode(parseTreeNode.GetChild(2))),
                        (Expr)(getAstNode(parseTreeNode.GetChild(4))),
                        (Expr)(getAstNode(parseTreeNode.GetChild(6))));
                case "NUM":
                    // The token text is parsed to a double here, so a malformed number fails
                    // during translation.
                    return new NumberLiteral(parseTreeNode.Value);
                case "STRING":
                    // Drops the first and last characters of the token, so 'abc' keeps abc. A
                    // token shorter than two characters makes Substring throw
                    // ArgumentOutOfRangeException.
                    return new StringLiteral(parseTreeNode.Value.Substring(1, parseTreeNode.Value.Length - 2));
                case "TRUE":
                    return new BoolConst(true);
                case "FALSE":
                    return new BoolConst(false);
                case "PI":
                    // PI becomes a function node with no argument list.
                    return new MpcFunc("PI", null);
                default:
                    throw new ApplicationException(
                        "Unrecognized parse-tree symbol: " + parseTreeNode.Id);
            }
        }

        /// <summary>
        /// Matches the operator token exactly: "&lt;=" gives LessThanEquals, and any other text,
        /// including text with surrounding spaces, throws.
        /// </summary>
        private static RelOp getRelOp(string relOp)
        {
            if (relOp == null)
                throw new ArgumentNullException("relOp");

            switch (relOp)
            {
                case ("<>"):
                    return RelOp.NotEquals;
                case ("<="):
                    return RelOp.LessThanEquals;
                case ("<"):
                    return RelOp.LessThan;
                case (">="):
                    return RelOp.GreaterThanEquals;
                case (">"):
                    return RelOp.GreatherThan;
                case ("="):
                    return RelOp.Equals;
                default:
                    throw new ApplicationException(string.Format(
                        "Unrecognized relational operator \"{0}\".", relOp));
            }
        }

        private static MpcBoolFormula.MpcBoolFormulaName getBoolFn(string boolFn)
        {
            if (boolFn == null)
                throw new ArgumentNullException("boolFn");

            // Lower-casing first makes the match ignore case, so "And", "AND" and "and" all give
            // And.
            switch (boolFn.ToLowerInvariant())
            {
                case ("and"):
                    return MpcBoolFormula.MpcBoolFormulaName.And;
                case ("or"):
                    return MpcBoolFormula.MpcBoolFormulaName.Or;
                case ("not"):
                    return MpcBoolFormula.MpcBoolFormulaName.Not;
                default:
                    throw new ApplicationException(string.Format(
                        "Unrecognized boolean function name \"{0}\".", boolFn));
            }
        }
    }
}
