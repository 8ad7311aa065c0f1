using System;

namespace Renlerio.MPC.Common.Compiler
{
    /// <summary>
    /// A node of a parse tree built from IGrammar; leaves hold token text in Value.
    /// </summary>
    internal interface IParseTreeNode
    {
        /// <summary>
        /// Returns the string value represented by the node.
        /// </summary>
        string Value { get; }

        /// <summary>
        /// Returns the type of the node. This value is typically the identifier String for the node type (that is NonTerm and TermType string Ids such as BoolFormulaPropToPropCompare).
        /// </summary>
        string NodeType { get; }

        /// <summary>
        /// Returns the node ID from the table.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// The index is zero-based over this node's children.
        /// </summary>
        IParseTreeNode GetChild(int index);
    }
}
