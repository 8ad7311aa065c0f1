using System;
using System.Collections.Generic;

namespace Renlerio.CalcEngine.Utilities
{
    /// <summary>
    /// Visits one node of a tree; the result is handed to the visits of the node's children as
    /// their recursiveData.
    /// </summary>
    public interface ITreeVisitor2<T>
    {
        object Visit(T node, T nodeParent, int depth, int childIndex, bool isLastChild, object recursiveData);
    }

    public static class TreeUtility2
    {
        /// <summary>
        /// Visits the tree depth first, each node before its children. A visitor may replace the
        /// node in its parent's child list or change its children: the children are read after
        /// the visit, so replaced and inserted nodes are visited too. The root has no parent and
        /// child index -1.
        /// </summary>
        public static void Visit<T>(T root, Func<T, IList<T>> getChildren, ITreeVisitor2<T> visitor, object recursiveData) where T : class
        {
            if (root == null) return;
            var data = visitor.Visit(root, null, 0, -1, true, recursiveData);
            visitChildren(root, getChildren, visitor, 1, data);
        }

        private static void visitChildren<T>(T parent, Func<T, IList<T>> getChildren, ITreeVisitor2<T> visitor, int depth, object recursiveData) where T : class
        {
            var children = getChildren(parent);
            if (children == null) return;
            for (int i = 0; i < children.Count; i++)
            {
                var data = visitor.Visit(children[i], parent, depth, i, i == children.Count - 1, recursiveData);
                // read again: the visit may have replaced the child
                if (children[i] != null)
                    visitChildren(children[i], getChildren, visitor, depth + 1, data);
            }
        }
    }
}
