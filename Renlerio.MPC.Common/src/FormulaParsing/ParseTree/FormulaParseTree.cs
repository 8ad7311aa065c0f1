/*
 * Holds the generic parse tree that formulas are parsed into: named nodes, where leaves may carry
 * matched source text and inner nodes hold ordered children. Both the tree and its nodes accept an
 * IFormulaParseTreeVisitor. Accept only hands the single node to the visitor, so walking the
 * children is left to the visitor.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Renlerio.MPC.Common.FormulaParsing.Visitors;

namespace Renlerio.MPC.Common.FormulaParsing.ParseTree
{
    [DebuggerDisplay("Root: {Root}")]
    public class FormulaParseTree : IVisitable<IFormulaParseTreeVisitor>
    {
        public FormulaParseTreeNode Root { get; set; }

        public FormulaParseTree(FormulaParseTreeNode root)
        {
            Root = root;
        }

        public VisitorResultBase Accept(IFormulaParseTreeVisitor visitor)
        {
            return Root.Accept(visitor);
        }
    }

    [DebuggerDisplay("{Contents != null ? (Name+\": \"+Contents) : Name}")]
    public class FormulaParseTreeNode : IVisitable<IFormulaParseTreeVisitor>
    {
        public string Name { get; set; }
        /// <summary>
        /// Set only for leaves built from a non-empty match; null for inner nodes and empty
        /// matches.
        /// </summary>
        public string Contents { get; set; }
        public List<FormulaParseTreeNode> Children { get; set; }
        public FormulaParseTreeNode(string name)
        {
            Name = name;
            // Starts empty, so Children is never null for a node built through these constructors.
            Children = new List<FormulaParseTreeNode>();
        }
        public FormulaParseTreeNode(string name, string contents)
            : this(name)
        {
            Contents = contents;
        }

        public VisitorResultBase Accept(IFormulaParseTreeVisitor visitor)
        {
            return visitor.Visit(this);
        }
    }
}
