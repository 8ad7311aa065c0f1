/*
 * Turns the node tree produced by a PEG parser into a FormulaParseTree. Each inner PEG node
 * becomes a named FormulaParseTreeNode, and each childless PEG node becomes a leaf whose Contents
 * is cut from the source text by its match range. Node names come from the delegate passed to the
 * constructor. Subclasses can override IsSkip to drop child nodes from the output.
 */
using Renlerio.MPC.Common.FormulaParsing.ParseTree;
using Peg.Base;

namespace Renlerio.MPC.Common.FormulaParsing.PEG
{
    public class DCFormulaParseTreeBuilder
    {
        public delegate string GetNodeName(PegNode node);
        private string src_;
        private GetNodeName GetNodeName_;

        public DCFormulaParseTreeBuilder(string src, GetNodeName GetNodeName)
        {
            GetNodeName_ = GetNodeName;
            src_ = src;
        }

        /// <summary>
        /// A nameless placeholder parent receives the converted root. The recursion adds exactly
        /// one child to it, either a leaf or an inner node, so Children[0] is always present. The
        /// root itself is never tested with IsSkip.
        /// </summary>
        public FormulaParseTree BuildTree(PegNode pegRoot)
        {
            FormulaParseTreeNode root = new FormulaParseTreeNode(null);
            buildSubTree(pegRoot, root);
            return new FormulaParseTree(root.Children[0]);
        }

        private void buildSubTree(PegNode node, FormulaParseTreeNode targetParent)
        {
            if (IsLeaf(node))
            {
                addLeaf(node, targetParent);
            }
            else
            {
                // From here on, children attach to the new node rather than to the caller's
                // parent.
                targetParent = addNode(node, targetParent);

                for (PegNode child = node.child_;
                            child != null;
                            child = child.next_)
                {
                    if (IsSkip(child))
                        continue;
                    if (IsLeaf(child))
                    {
                        addLeaf(child, targetParent);
                    }
                    else
                    {
                        buildSubTree(child, targetParent);
                    }

                    // Moves child onto the last skipped sibling so the loop's increment lands on
                    // the next sibling that is kept.
                    while (child.next_ != null && IsSkip(child.next_))
                        child = child.next_;
                }
            }
        }

        public FormulaParseTreeNode addNode(PegNode p, FormulaParseTreeNode targetParent)
        {
            string name = GetNodeName_(p);
            FormulaParseTreeNode subTree = new FormulaParseTreeNode(name);

            targetParent.Children.Add(subTree);
            return subTree;
        }

        public void addLeaf(PegNode p, FormulaParseTreeNode targetParent)
        {
            string name = GetNodeName_(p);

            // A match from posBeg_ 3 to posEnd_ 7 yields the four characters starting at index 3.
            // A zero-length match leaves Contents null rather than empty.
            var leafLength = (p.match_.posEnd_ - p.match_.posBeg_);
            string content = null;
            if (leafLength > 0)
            {
                content = src_.Substring(p.match_.posBeg_,
                        p.match_.posEnd_ - p.match_.posBeg_);
            }
            targetParent.Children.Add(new FormulaParseTreeNode(name, content));
        }

        public bool IsLeaf(PegNode p)
        {
            return (p.child_ == null);
        }

        /// <summary>
        /// The base builder keeps every node; an override returning true drops that child and its
        /// whole subtree.
        /// </summary>
        public virtual bool IsSkip(PegNode p)
        {
            return false;
        }
    }
}
