namespace Renlerio.Core.Utility
{
    /// <summary>
    /// One part of a string split by StringExt.SplitGroups: its text, whether it was enclosed by
    /// the group's prefix and suffix, and how deeply it was nested.
    /// </summary>
    public class SplitGroupMatch
    {
        public SplitGroupMatch(string text, bool isMatch, int depth)
        {
            Text = text;
            IsMatch = isMatch;
            Depth = depth;
        }

        public string Text { get; }
        public bool IsMatch { get; }
        public int Depth { get; }

        public override string ToString()
        {
            return string.Format("Match: {0}, Depth: {1}, Text: {2}", IsMatch, Depth, Text);
        }
    }
}
