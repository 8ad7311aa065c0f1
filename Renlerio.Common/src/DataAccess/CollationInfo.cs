/*
 * Splits a collation name into case, accent, kana-type and width codes by searching the name for
 * marker substrings, and exposes sensitivity flags derived from those codes. The constructor
 * stores the name, display name and description, then runs the four private parsers, each of which
 * writes one code property. After construction the object does not change. ToString yields the
 * display name so instances can be shown directly in a list.
 */
namespace Renlerio.Common.DataAccess
{
    /// <summary>
    /// Structure that aids in breaking a collation into its composite parts
    /// and friendly naming conventions on the UI.
    /// </summary>
    public sealed class CollationInfo
    {
        /// <summary>
        /// Uses the collation name as its display name too.
        /// </summary>
        internal CollationInfo(string name, string desc)
            : this(name, name, desc)
        {
        }


        internal CollationInfo(string name, string displayName, string desc)
        {
            Collation = name;
            DisplayName = displayName;
            Description = desc;
            // Collation must be assigned before these calls, since each parser reads it.
            getCollationCode();
            getAccentCode();
            getKanaTypeCode();
            getWidthCode();
        }

        public string Collation { get; private set; }
        public string DisplayName { get; private set; }
        public string Description { get; private set; }
        public string CollationCode { get; private set; }
        public string AccentCode { get; private set; }
        public string KanaTypeCode { get; private set; }
        public string WidthCode { get; private set; }
        /// <summary>
        /// A null code (no marker found) counts as sensitive, as does "BIN"; for
        /// "Latin1_General_CI_AS" this is false while IsAccentSensitive is true.
        /// </summary>
        public bool IsCaseSensitive { get { return "CI" != CollationCode; } }
        public bool IsAccentSensitive { get { return "AI" != AccentCode; } }
        public bool IsKanaTypeSensitive { get { return "KI" != KanaTypeCode; } }
        public bool IsWidthSensitive { get { return "WI" != WidthCode; } }

        public override string ToString()
        {
            return DisplayName;
        }


        #region Private utility methods

        private void getCollationCode()
        {
            // A name containing "BIN" sets the code to "BIN" before the other markers are tested;
            // the same check leads each parser.
            if (Collation.Contains("BIN"))
            {
                CollationCode = "BIN";
                return;
            }

            // "CS" is tested before "CI", so a name containing both yields "CS".
            if (Collation.Contains("CS"))
            {
                CollationCode = "CS";
                return;
            }

            if (Collation.Contains("CI"))
            {
                CollationCode = "CI";
                return;
            }

            CollationCode = null;
        }


        private void getAccentCode()
        {
            if (Collation.Contains("BIN"))
            {
                AccentCode = "BIN";
                return;
            }

            if (Collation.Contains("AS"))
            {
                AccentCode = "AS";
                return;
            }

            if (Collation.Contains("AI"))
            {
                AccentCode = "AI";
                return;
            }

            AccentCode = null;
        }


        private void getKanaTypeCode()
        {
            if (Collation.Contains("BIN"))
            {
                KanaTypeCode = "BIN";
                return;
            }

            if (Collation.Contains("KS"))
            {
                KanaTypeCode = "KS";
                return;
            }

            // Unlike case and accent, a missing marker here defaults to the insensitive code
            // rather than null.
            KanaTypeCode = "KI";
        }


        private void getWidthCode()
        {
            if (Collation.Contains("BIN"))
            {
                WidthCode = "BIN";
                return;
            }

            if (Collation.Contains("WS"))
            {
                WidthCode = "WS";
                return;
            }

            WidthCode = "WI";
        }
        #endregion

        internal const string ServerDefault = "<server default>";
    }
}
