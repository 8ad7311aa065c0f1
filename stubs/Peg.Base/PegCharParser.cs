// Replacement of the PEG parser runtime (Peg.Base): the parsing-expression combinators, the match tree
// and its printer that a generated grammar such as DCFormula calls, written from those callers.
using System;
using System.IO;
using System.Text;

namespace Peg.Base
{
    /// <summary>Begin (inclusive) and end (exclusive) offsets of a match in the source.</summary>
    public struct PegBegEnd
    {
        public int posBeg_;
        public int posEnd_;

        public int Length => posEnd_ - posBeg_;
    }

    /// <summary>A node of the match tree: the rule id, the matched span and the tree links.</summary>
    public class PegNode
    {
        public PegNode parent_;
        public PegNode child_;
        public PegNode next_;
        public int id_;
        public PegBegEnd match_;
        internal PegNode last_;

        public PegNode(PegNode parent, int id)
        {
            parent_ = parent;
            id_ = id;
        }

        public string GetAsString(string src) => src.Substring(match_.posBeg_, match_.Length);
    }

    /// <summary>
    /// Base of a parser over a string. Each rule of the grammar is a method returning whether it
    /// matched; the combinators restore the position and the tree when a part fails, and a Fatal
    /// error makes every enclosing rule fail so that the whole parse fails.
    /// </summary>
    public abstract class PegCharParser
    {
        public delegate bool Matcher();

        protected string src_;
        protected int pos_;
        protected TextWriter errOut_;
        protected bool fatal_;
        PegTree tree_;

        protected PegCharParser()
        {
            Construct("", null);
        }

        protected PegCharParser(string src, TextWriter errOut)
        {
            Construct(src, errOut);
        }

        /// <summary>Starts a new parse of src; errors go to errOut (may be null).</summary>
        public void Construct(string src, TextWriter errOut)
        {
            src_ = src ?? "";
            errOut_ = errOut;
            pos_ = 0;
            fatal_ = false;
            tree_.root_ = new PegNode(null, (int)ESpecialNodes.eAnonymousNode);
            tree_.cur_ = tree_.root_;
            tree_.addPolicy = PegTree.AddPolicy.eAddAsChild;
        }

        /// <summary>The outermost node created by the parse, or null when nothing matched.</summary>
        public PegNode GetRoot()
        {
            var root = tree_.root_.child_;
            if (root != null) root.parent_ = null;
            return root;
        }

        public virtual string GetRuleNameFromId(int id)
        {
            switch (id)
            {
                case (int)ESpecialNodes.eAnonymousNode: return "Anonymous";
                case (int)ESpecialNodes.eFatal: return "FATAL";
                case (int)ESpecialNodes.eAnonymNTNode: return "Nonterminal";
                case (int)ESpecialNodes.eAnonymASTNode: return "ASTNode";
                default: return id.ToString();
            }
        }

        public virtual void GetProperties(out EncodingClass encoding, out UnicodeDetection detection)
        {
            encoding = EncodingClass.ascii;
            detection = UnicodeDetection.notApplicable;
        }

        #region Tree building
        struct Mark
        {
            public int Pos;
            public PegNode Cur;
            public PegNode Last;
        }

        Mark mark() => new Mark { Pos = pos_, Cur = tree_.cur_, Last = tree_.cur_.last_ };

        void restore(Mark m)
        {
            pos_ = m.Pos;
            tree_.cur_ = m.Cur;
            if (m.Last == null) m.Cur.child_ = null;
            else m.Last.next_ = null;
            m.Cur.last_ = m.Last;
        }

        void append(PegNode parent, PegNode node)
        {
            node.parent_ = parent;
            node.next_ = null;
            if (parent.last_ == null) parent.child_ = node;
            else parent.last_.next_ = node;
            parent.last_ = node;
        }

        bool tree(int id, Matcher toMatch, bool collapseSingleChild)
        {
            if (fatal_) return false;
            var m = mark();
            var node = new PegNode(tree_.cur_, id);
            node.match_.posBeg_ = pos_;
            append(tree_.cur_, node);
            tree_.cur_ = node;
            if (!toMatch() || fatal_)
            {
                restore(m);
                return false;
            }
            node.match_.posEnd_ = pos_;
            tree_.cur_ = m.Cur;
            // A node that only wraps one child gives way to it, so pass-through rules leave no
            // trace in the tree.
            if (collapseSingleChild && node.child_ != null && node.child_.next_ == null)
            {
                var child = node.child_;
                if (m.Last == null) m.Cur.child_ = child;
                else m.Last.next_ = child;
                child.parent_ = m.Cur;
                child.next_ = null;
                m.Cur.last_ = child;
            }
            return true;
        }

        /// <summary>Always creates a node for the rule (a nonterminal of the tree).</summary>
        public bool TreeNT(int id, Matcher toMatch) => tree(id, toMatch, false);

        /// <summary>Creates a node for the rule unless it has exactly one child, which then takes its place.</summary>
        public bool TreeAST(int id, Matcher toMatch) => tree(id, toMatch, true);
        #endregion

        #region Combinators
        public bool And(Matcher toMatch)
        {
            if (fatal_) return false;
            var m = mark();
            if (toMatch() && !fatal_) return true;
            restore(m);
            return false;
        }

        public bool Not(Matcher toMatch)
        {
            if (fatal_) return false;
            var m = mark();
            var matched = toMatch();
            restore(m);
            return !matched && !fatal_;
        }

        public bool Option(Matcher toMatch)
        {
            if (fatal_) return false;
            var m = mark();
            if (!toMatch()) restore(m);
            return !fatal_;
        }

        public bool OptRepeat(Matcher toMatch)
        {
            if (fatal_) return false;
            for (;;)
            {
                var m = mark();
                if (!toMatch() || fatal_)
                {
                    restore(m);
                    break;
                }
                if (pos_ == m.Pos) break;
            }
            return !fatal_;
        }

        public bool PlusRepeat(Matcher toMatch)
        {
            if (fatal_) return false;
            var m = mark();
            if (!toMatch() || fatal_)
            {
                restore(m);
                return false;
            }
            return OptRepeat(toMatch);
        }

        /// <summary>Reports the error at the current position and makes the whole parse fail.</summary>
        public bool Fatal(string message)
        {
            if (!fatal_ && errOut_ != null)
            {
                int line = 1, col = 1;
                for (int i = 0; i < pos_ && i < src_.Length; i++)
                {
                    if (src_[i] == '\n') { line++; col = 1; }
                    else col++;
                }
                errOut_.WriteLine("<{0},{1}>FATAL - {2}", line, col, message);
            }
            fatal_ = true;
            return false;
        }
        #endregion

        #region Characters
        /// <summary>Matches the given characters in sequence.</summary>
        public bool Char(params char[] chars)
        {
            if (fatal_ || pos_ + chars.Length > src_.Length) return false;
            for (int i = 0; i < chars.Length; i++)
                if (src_[pos_ + i] != chars[i]) return false;
            pos_ += chars.Length;
            return true;
        }

        /// <summary>Matches the given characters in sequence, ignoring case.</summary>
        public bool IChar(params char[] chars)
        {
            if (fatal_ || pos_ + chars.Length > src_.Length) return false;
            for (int i = 0; i < chars.Length; i++)
                if (char.ToUpperInvariant(src_[pos_ + i]) != char.ToUpperInvariant(chars[i])) return false;
            pos_ += chars.Length;
            return true;
        }

        /// <summary>Matches one character inside any of the ranges given as (low, high) pairs.</summary>
        public bool In(params char[] ranges)
        {
            if (fatal_ || pos_ >= src_.Length) return false;
            char c = src_[pos_];
            for (int i = 0; i + 1 < ranges.Length; i += 2)
            {
                if (c >= ranges[i] && c <= ranges[i + 1])
                {
                    pos_++;
                    return true;
                }
            }
            return false;
        }

        public bool OneOf(string chars)
        {
            if (fatal_ || pos_ >= src_.Length || chars.IndexOf(src_[pos_]) < 0) return false;
            pos_++;
            return true;
        }

        public bool NotOneOf(string chars)
        {
            if (fatal_ || pos_ >= src_.Length || chars.IndexOf(src_[pos_]) >= 0) return false;
            pos_++;
            return true;
        }

        public bool Any()
        {
            if (fatal_ || pos_ >= src_.Length) return false;
            pos_++;
            return true;
        }
        #endregion
    }

    /// <summary>Writes a match tree as indented lines: one a node, with the matched text of leaves.</summary>
    public class TreePrint
    {
        public delegate string GetNodeName(PegNode node);

        readonly TextWriter out_;
        readonly string src_;
        readonly int maxLineLen_;
        readonly GetNodeName getNodeName_;
        readonly bool verbose_;

        public TreePrint(TextWriter output, string src, int maxLineLen, GetNodeName getNodeName, bool verbose)
        {
            out_ = output;
            src_ = src;
            maxLineLen_ = maxLineLen;
            getNodeName_ = getNodeName;
            verbose_ = verbose;
        }

        public void PrintTree(PegNode node, int nOffsetLineBeg, int nLevel)
        {
            for (; node != null; node = node.next_)
            {
                var line = new StringBuilder();
                line.Append(' ', nOffsetLineBeg + 2 * nLevel);
                line.Append(getNodeName_(node));
                if (node.child_ == null || verbose_)
                {
                    line.Append("<").Append(node.GetAsString(src_).Replace("\r", "\\r").Replace("\n", "\\n")).Append(">");
                }
                out_.WriteLine(line.Length > maxLineLen_ ? line.ToString(0, maxLineLen_) : line.ToString());
                if (node.child_ != null)
                    PrintTree(node.child_, nOffsetLineBeg, nLevel + 1);
                if (nLevel == 0) break;
            }
        }
    }
}
