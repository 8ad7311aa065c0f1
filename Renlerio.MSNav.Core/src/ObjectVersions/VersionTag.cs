/*
 * Models one version-list entry as a text code followed by a text number, e.g. "NAVW1" and "7.10".
 * FromVersionTagString splits raw text, using fixed code lengths for "NAV" and "EXP" prefixes and
 * the first numeric character otherwise. Equality, ordering and the comparison helpers all go
 * through one ordinal comparison of the joined text, after a code of "Exp" is folded to "EXP".
 * Matching by code applies a similar fold.
 */
using System;

namespace Renlerio.MSNav.Core.ObjectVersions
{
    public class VersionTag : IComparable, IEquatable<VersionTag>, IOpComparable<VersionTag>, IComparable<VersionTag>
    {
        internal const StringComparison ComparisonType = StringComparison.Ordinal;

        /// <summary>
        /// Code and Number are set only in the constructor, so a tag does not change after
        /// creation.
        /// </summary>
        public string Code { get; private set; }

        public string Number { get; private set; }

        public VersionTag(string code, string number)
        {
            Code = code;
            Number = number;
        }

        public static VersionTag CurrentRenlerioVersion
        {
            // Each read returns a new instance.
            get { return new VersionTag("EXP", "8.31"); }
        }
        
        public static VersionTag FromExpVersionNumber(string expVersionNumber)
        {
            return new VersionTag("EXP", expVersionNumber);
        }

        public static VersionTag FromVersionTagString(string versionTagString)
        {
            // Trying known code lengths first is most efficient for these values
            int codeLength = getKnownCodeLength(versionTagString);

            if (codeLength == -1)
            {
                // Splits at the first numeric character: "PS12.3" gives index 2, so the code is
                // "PS" and the number is "12.3".
                codeLength = findNumericChar(versionTagString);
            }
            if (codeLength == -1)
            {
                // With no numeric character, the whole text becomes the number with an empty code,
                // e.g. "ABC" gives "" and "ABC".
                return new VersionTag("", versionTagString);
            }

            return new VersionTag(versionTagString.Substring(0, codeLength), versionTagString.Substring(codeLength));
        }
        
        private static int getKnownCodeLength(string versionTagString)
        {
            // A "NAV" tag takes a five-character code, so "NAVW17.10" splits into "NAVW1" and
            // "7.10". Strings shorter than five characters starting with "NAV" are split at their
            // first digit instead.
            if (versionTagString.StartsWith("NAV") && versionTagString.Length >= 5) return 5;
            // The code is always three characters, even if letters follow: "EXPX1" gives code
            // "EXP" and number "X1".
            if (versionTagString.StartsWith("EXP")) return 3;
            return -1;
        }

        private static int findNumericChar(string versionTagString)
        {
            int i = 0;
            bool match = false;
            while (!match && i < versionTagString.Length)
            {
                // char.IsNumber accepts any Unicode numeric character, not only ASCII digits.
                match = char.IsNumber(versionTagString, i);
                if (!match) i++;
            }
            
            if (!match) return -1;
            return i;
        }

        public override string ToString()
        {
            return Code + Number;
        }

        public bool MatchesCode(string expectedVersionCode)
        {
            return MatchesCode(this, expectedVersionCode);
        }

        public static bool MatchesCode(string versionTagStr, string expectedVersionCode)
        {
            return MatchesCode(FromVersionTagString(versionTagStr), expectedVersionCode);
        }

        public static bool MatchesCode(VersionTag versionTag, string expectedVersionCode)
        {
            // "Exp8.31" parses with code "Exp" because the StartsWith test above is
            // case-sensitive. Such a tag matches an expected "EXP", but an expected "Exp" matches
            // only a code that is exactly "Exp".
            if (string.Equals(expectedVersionCode, "EXP", ComparisonType)
                && string.Equals(versionTag.Code, "Exp", ComparisonType))
            {
                return true;
            }

            return string.Equals(versionTag.Code, expectedVersionCode, ComparisonType);
        }

        public bool NumberLessThan(VersionTag other)
        {
            if (other == null) return false;
            // Ordinal, character by character: "8.31" against "8.4" differs at '3' and '4', so
            // this returns true.
            return string.Compare(Number, other.Number, ComparisonType) < 0;
        }

        public bool IsValidFormat()
        {
            // Needs a code of exactly "EXP", so an "Exp" code fails, and a number that
            // decimal.TryParse accepts under the current culture.
            return Code == "EXP" && isValidNumber(Number);
        }

        public virtual int CompareTo(object obj)
        {
            // A non-VersionTag argument becomes null, which sorts after this tag, so the result is
            // -1.
            return compare(this, obj as VersionTag);
        }

        public virtual int CompareTo(VersionTag other)
        {
            return compare(this, other);
        }

        public bool Equals(VersionTag other)
        {
            return compare(this, other) == 0;
        }

        public bool LessThan(VersionTag other)
        {
            return compare(this, other) < 0;
        }

        public bool LessThanOrEquals(VersionTag other)
        {
            return compare(this, other) <= 0;
        }

        public bool GreaterThan(VersionTag other)
        {
            return compare(this, other) > 0;
        }

        public bool GreaterThanOrEquals(VersionTag other)
        {
            return compare(this, other) >= 0;
        }

        private static int compare(VersionTag x, VersionTag y)
        {
            // Nulls sort last: a null x against a tag gives 1, and two nulls are equal.
            if (x == null && y == null) return 0;
            if (x == null) return 1;
            if (y == null) return -1;
            // Folding builds new instances, so the caller's tags keep their "Exp" code.
            if (string.Equals(x.Code, "Exp", ComparisonType))
                x = new VersionTag("EXP", x.Number);
            
            if (string.Equals(y.Code, "Exp", ComparisonType))
                y = new VersionTag("EXP", y.Number);

            // The whole text is compared, so the code decides first: "EXP9" against "NAVW17.10" is
            // negative because 'E' < 'N'.
            return string.Compare(x.ToString(), y.ToString(), ComparisonType);
        }

        private static bool isValidNumber(string s)
        {
            decimal num;
            return decimal.TryParse(s, out num);
        }
    }
}
