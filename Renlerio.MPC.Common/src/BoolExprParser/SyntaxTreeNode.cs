using Renlerio.MPC.Common.BoolExprParser.Visitors;
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.MPC.Common.BoolExprParser.Decorations;

namespace Renlerio.MPC.Common.BoolExprParser
{
    /// <summary>
    /// Represents a single node in an abstract syntax tree for parsing
    /// symbolic boolean conditions. This node may represent a leaf node
    /// (a direct boolean take, such as "a" or "b" or "c").
    /// </summary>
    public abstract class SyntaxTreeNode : IVisitable<ISyntaxTreeVisitor>, IValueDecoration, IParenCountDecoration, IIsInvalidDecoration
    {
        /// <summary>
        /// Lists the children of this node in the syntax tree.
        /// </summary>
        public abstract IEnumerable<SyntaxTreeNode> Children { get; }

        /// <summary>
        /// Span information for the tokens comprising the boolean
        /// expression the node represents.
        /// </summary>
        public ParseTokenSpan Source { get; set; }

        /// <summary>
        /// Creates a new syntax tree node with the specified source of tokens.
        /// </summary>
        /// <param name="sourceTokenSpan">The span of CRB boolean expression tokens
        /// the node describes.</param>
        protected SyntaxTreeNode(ParseTokenSpan sourceTokenSpan)
        {
            // Subclasses supply the children; only the token span is fixed at construction.
            Source = sourceTokenSpan;
        }
        
        /// <summary>
        /// Indicates whether this node is a leaf or internal node in the syntax tree.
        /// </summary>
        public bool IsLeaf { get => !Children.Any(); }

        /// <summary>
        /// Passes this node to the <see cref="ISyntaxTreeVisitor"/> specified.
        /// </summary>
        /// <param name="visitor">The visitor to visit with.</param>
        public object Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);

        /// <summary>
        /// Gets the evaluated value of this node, which is intended to be used by specific visitors
        /// that compute expression values. 
        /// </summary>
        public bool? Value
        {
            // Null until an evaluating visitor has visited this node; only code in this assembly
            // sets it.
            get;
            internal set;
        }

        /// <summary>
        /// Gets the cummulative count of opening parentheses from the reading of this node backward.
        /// It is intended to track the parentheses before a specific node when read from left to right.
        /// This is often used when certain visitors walk the tree and need context outside the specific
        /// visited node.
        /// </summary>
        public int ParenCountBefore
        {
            // Set by tree copies from the source tokens, so it stays zero on nodes that have not
            // been through such a pass.
            get;
            internal set;
        }

        /// <summary>
        /// Gets the cummulative count of closing parentheses from the reading of this node forward.
        /// It is intended to track the parentheses after a specific node when read from left to right.
        /// This is often used when certain visitors walk the tree and need context outside the specific
        /// visited node.
        /// </summary>
        public int ParenCountAfter
        {
            // Counts only the unbroken run of closing tokens right after this node's span, so ")
            // AND )" gives 1.
            get;
            internal set;
        }

        /// <summary>
        /// Gets a value indicating whether the node is considered invalid in the analysis of the parsed
        /// expression.
        /// </summary>
        public bool IsInvalid
        {
            // Visitors that evaluate read this flag, so running the invalid-node pass first
            // changes their results.
            get;
            internal set;
        }
    }
}
