/*
 * Carries a decimal line number with optional config and nested keys; SetLineNum is virtual so
 * subclasses can react to each assignment.
 */
namespace Renlerio.MSAx.Core
{
    public class LineNumberInfo
    {
        public decimal LineNum { get; set; }

        public int? ConfigLineNum { get; set; }

        public string NestedLineNum { get; set; }

        public virtual void SetLineNum(decimal lineNum)
        {
            LineNum = lineNum;
        }
    }
}
