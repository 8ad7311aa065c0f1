/*
 * Holds an ordered list of version tags parsed from a comma-separated string and keeps the list's
 * joined length within a limit chosen by platform version. The constructor splits the input and
 * parses each piece into a VersionTag. Append, replace and remove methods then edit the list in
 * place, finding tags either by full equality or by code through two linear-scan helpers. The list
 * is rejoined and measured after construction and after each append or replace, and a
 * VersionListLengthExceededException is raised if it is too long. SourceString keeps the input
 * text as given and does not follow later edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration.MSNav;
using Renlerio.Core.Utility;

namespace Renlerio.MSNav.Core.ObjectVersions
{
    public sealed class VersionList
    {
        private const string TagDelimiter = ",";

        /// <summary>
        /// Looked up once from _maxVersionListLengths and compared against the joined length in
        /// checkNewLength.
        /// </summary>
        private readonly int _maxVersionListLength;
        private readonly string _sourceString;
        private readonly List<VersionTag> _versionTagList;

        public VersionList(MSNavVersion navVersion, string versionListStr = "")
        {
            // The dictionary indexer throws KeyNotFoundException for any MSNavVersion without an
            // entry, so only the listed versions can build a list.
            _maxVersionListLength = _maxVersionListLengths[navVersion];

            _sourceString = versionListStr;
            if (string.IsNullOrEmpty(versionListStr))
            {
                _versionTagList = new List<VersionTag>();
            }
            else
            {
                // RemoveEmptyEntries drops empty pieces, so "EXP8.31,,NAVW17.10" yields two tags;
                // pieces are not trimmed, so a space after a comma stays at the front of the next
                // tag.
                var tagStrArray = versionListStr.Split(new[] { TagDelimiter }, StringSplitOptions.RemoveEmptyEntries);
                _versionTagList = tagStrArray.Select(s => VersionTag.FromVersionTagString(s)).ToList();
            }

            // Input text that is already over the limit makes the constructor itself throw.
            checkNewLength();
        }

        /// <summary>
        /// Static initializers run before any instance is built, so this table is filled before the
        /// constructor reads it, even though it is declared after the constructor.
        /// </summary>
        private static readonly Dictionary<MSNavVersion, int> _maxVersionListLengths = new Dictionary<MSNavVersion, int>
        {
            // NAV 2009 through 2013 all use 80 character limit for this field
            { MSNavVersion.Nav2009, 80 },
            { MSNavVersion.Nav2009R2, 80 },
            { MSNavVersion.Nav2013, 80 },

            // Dynamics NAV 2015 and later use 248 character limit for this field
            { MSNavVersion.Nav2015, 248 },
            { MSNavVersion.Nav2016, 248 },
            { MSNavVersion.Nav2017, 248 },
            { MSNavVersion.Nav2018, 248 },
            { MSNavVersion.Nav2018_CU9, 248 },
            { MSNavVersion.BC1, 248 }
        };

        public string SourceString => _sourceString;

        public VersionTag FindTagByCode(string versionCode)
        {
            // Uses the first tag whose code matches, ignoring its number; null when none does.
            int tagIndex = findTagIndexByCode(versionCode);
            if (tagIndex < 0) return null;
            return _versionTagList[tagIndex];
        }

        public void AppendTag(string tagStrToAppend)
        {
            if (tagStrToAppend == null)
            {
                throw new ArgumentNullException("tagStrToAppend");
            }

            if (tagStrToAppend == string.Empty)
            {
                throw new ArgumentException("tagToAppend must not be empty.", "tagStrToAppend");
            }

            // The string is parsed by the same rules as the constructor input and then handled by
            // the VersionTag overload.
            AppendTag(VersionTag.FromVersionTagString(tagStrToAppend));
        }

        public void AppendTag(VersionTag tagToAppend)
        {
            if (tagToAppend == null)
            {
                throw new ArgumentNullException("tagToAppend");
            }

            // A tag already present is not added again, and Equals treats "Exp" and "EXP" codes
            // alike, so "Exp8.31" counts as present when "EXP8.31" is in the list.
            int index = findTagIndex(tagToAppend);
            if (index == -1)
            {
                _versionTagList.Add(tagToAppend);
            }
            // Measured on the list after the add, so a tag that pushes the total past the limit
            // ends in an exception.
            checkNewLength();
        }

        public bool RemoveTag(string tagStrToRemove)
        {
            if (tagStrToRemove == null)
            {
                throw new ArgumentNullException("tagStrToRemove");
            }
            if (tagStrToRemove == string.Empty)
            {
                throw new ArgumentException("tagToRemove must not be empty.", "tagStrToRemove");
            }

            return RemoveTag(VersionTag.FromVersionTagString(tagStrToRemove));
        }

        public bool RemoveTag(VersionTag tagToRemove)
        {
            if (tagToRemove == null)
            {
                throw new ArgumentNullException("tagToRemove");
            }

            // Only the first equal tag is removed; the constructor keeps duplicates from its
            // input, so a second copy would remain.
            int tagIndex = findTagIndex(tagToRemove);
            bool found = tagIndex >= 0;
            if (found)
            {
                _versionTagList.RemoveAt(tagIndex);
            }
            return found;
        }

        public bool RemoveTagByCode(string versionCode)
        {
            if (versionCode == null)
            {
                throw new ArgumentNullException("versionCode");
            }
            if (versionCode == string.Empty)
            {
                throw new ArgumentException("versionCode must not be empty", "versionCode");
            }

            // Matching by code ignores the number, so "EXP" removes "EXP8.31"; with "EXP" as the
            // code, a tag coded "Exp" also matches.
            int tagIndex = findTagIndexByCode(versionCode);
            bool found = tagIndex >= 0;
            if (found)
            {
                _versionTagList.RemoveAt(tagIndex);
            }
            return found;
        }

        public bool ReplaceTag(string tagStrToReplace, string replacementTagStr)
        {
            if (tagStrToReplace == null)
            {
                throw new ArgumentNullException("tagStrToReplace");
            }
            if (replacementTagStr == null)
            {
                throw new ArgumentNullException("replacementTagStr");
            }

            if (tagStrToReplace == string.Empty)
            {
                throw new ArgumentException("tagToReplace must not be empty", "tagStrToReplace");
            }
            if (replacementTagStr == string.Empty)
            {
                throw new ArgumentException("replacementTag must not be empty", "replacementTagStr");
            }

            return ReplaceTag(VersionTag.FromVersionTagString(tagStrToReplace),
                              VersionTag.FromVersionTagString(replacementTagStr));
        }

        public bool ReplaceTag(VersionTag tagToReplace, VersionTag replacementTag)
        {
            if (tagToReplace == null)
            {
                throw new ArgumentNullException("tagToReplace");
            }
            if (replacementTag == null)
            {
                throw new ArgumentNullException("replacementTag");
            }

            // The replacement takes the old tag's position and is not checked against tags already
            // in the list.
            int tagIndex = findTagIndex(tagToReplace);
            bool found = tagIndex >= 0;
            if (found)
            {
                _versionTagList[tagIndex] = replacementTag;
            }
            // Runs whether or not a tag was found; on a hit, a longer replacement can exceed the
            // limit and throw after it has been stored.
            checkNewLength();

            return found;
        }

        public bool ReplaceTagByCode(string versionCode, VersionTag replacementTag)
        {
            if (versionCode == null)
            {
                throw new ArgumentNullException("versionCode");
            }
            if (replacementTag == null)
            {
                throw new ArgumentNullException("replacementTag");
            }

            if (versionCode == string.Empty)
            {
                throw new ArgumentException("versionCode must not be empty", "versionCode");
            }

            // Replaces only the first tag whose code matches.
            int tagIndex = findTagIndexByCode(versionCode);
            bool found = tagIndex >= 0;
            if (found)
            {
                _versionTagList[tagIndex] = replacementTag;
            }
            checkNewLength();

            return found;
        }

        public override string ToString()
        {
            // Uses the same DelimitedString that checkNewLength measures, so the text and the
            // checked length come from one source.
            return getDelimitedList().ToString();
        }

        public int Count => _versionTagList.Count;

        public bool Contains(VersionTag tagToFind)
        {
            // A null argument gives false, because compare puts null after any tag and never
            // reports it equal to one.
            return findTagIndex(tagToFind) >= 0;
        }

        /// <summary>
        /// Indexes the underlying List directly; an index outside 0 to Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public VersionTag this[int i] => _versionTagList[i];

        private void checkNewLength()
        {
            // Rebuilds the joined list on every call, so cost grows with the number of tags.
            DelimitedString newList = getDelimitedList();
            if (newList.TotalLength > _maxVersionListLength)
            {
                // The exception carries the limit and the joined text that broke it.
                throw new VersionListLengthExceededException(_maxVersionListLength, newList.ToString());
            }
        }

        private DelimitedString getDelimitedList()
        {
            var delimitedList = new DelimitedString(TagDelimiter);
            // Each tag renders as Code followed by Number, joined with TagDelimiter.
            delimitedList.AppendRange(_versionTagList.Select(v => v.ToString()));
            return delimitedList;
        }

        /// <summary>
        /// Linear scan that stops at the first tag equal to the argument and returns its index, or
        /// -1 if none is equal.
        /// </summary>
        private int findTagIndex(VersionTag tag)
        {
            bool tagFound = false;
            
            int i = 0;
            while (!tagFound && i < _versionTagList.Count)
            {
                tagFound = _versionTagList[i].Equals(tag);
                if (!tagFound) i++;
            }

            if (!tagFound) return -1;
            return i;
        }

        /// <summary>
        /// Same scan as findTagIndex, but it tests MatchesCode instead of full equality.
        /// </summary>
        private int findTagIndexByCode(string versionCode)
        {
            bool tagFound = false;

            int i = 0;
            while (!tagFound && i < _versionTagList.Count)
            {
                tagFound = _versionTagList[i].MatchesCode(versionCode);
                if (!tagFound) i++;
            }

            if (!tagFound) return -1;
            return i;
        }
    }
}
