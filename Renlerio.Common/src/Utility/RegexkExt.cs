/*
 * Finds a lowercase, hyphenated GUID inside a string and returns it as a Guid, or null when there
 * is none, using a regex that is built lazily and captures the GUID in a named group.
 * SplitGroupMatch is a separate immutable holder for a text fragment, a match flag and a depth.
 */
using System;
using System.Text.RegularExpressions;

namespace Renlerio.Common.Utility
{
    public class SplitGroupMatch
    {
        public SplitGroupMatch(string text, bool isMatch = true, int depth = 0)
        {
            this.Text = text;
            this.IsMatch = isMatch;
            this.Depth = depth;
        }

        public string Text
        {
            get;
        }

        public bool IsMatch
        {
            get;
        }

        public int Depth
        {
            get;
        }

        public override string ToString()
        {
            return $"Depth: {Depth}, Match: {IsMatch}, Text: {Text}";
        }
    }

    public static class RegExExt
    {
        const string GuidGroupName = "guid"; 
        static Regex _stringWithGuid;

        static Regex StringWithGuid
        {
            get
            {
                // Only lowercase hex matches. Because the leading .* is greedy, the last GUID in
                // the string is the one captured. Without Singleline, . stops at a line break, so
                // text with a line break anywhere but at its end does not match.
                return _stringWithGuid ?? (_stringWithGuid = new Regex($@"^.*[\({{]*(?'{GuidGroupName}'[0-9a-f]{{8}}-([0-9a-f]{{4}}-){{3}}[0-9a-f]{{12}})[\)}}]*.*$"));
            }
        }

        public static Guid? ExtractGuid(this string value)
        {
            // A null string makes Regex.Match throw ArgumentNullException.
            var match = StringWithGuid.Match(value);
            if (match.Success && match.Groups.Count > 0)
                return new Guid(match.Groups[GuidGroupName].Value);
            return null;
        }
    }
}
