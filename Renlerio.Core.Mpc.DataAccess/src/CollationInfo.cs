/*
 * Splits a SQL Server collation name into four sensitivity codes (case, accent, kana type, width)
 * and turns each code into a flag. The constructor stores the name and then runs the four parsers,
 * which search the name for marker substrings. Each parser tests "BIN" first, so a binary
 * collation gets "BIN" in every code and every flag reports sensitive. For example,
 * "Latin1_General_CI_AS" yields CI, AS, KI and WI, so only IsAccentSensitive is true.
 */
using System;
using System.Linq;

namespace Renlerio.Core.Mpc.DataAccess
{
    public sealed class CollationInfo
    {
        public CollationInfo(string name, string desc)
            : this(name, name, desc)
        { }

        public CollationInfo(string name, string displayName, string desc)
        {
            this.Collation = name;
            this.DisplayName = displayName;
            this.Description = desc;

            // The parsers read Collation, so they must run after the assignments above.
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
        /// Each flag only compares against the insensitive code, so "BIN", a sensitive code and a
        /// null code all read as sensitive.
        /// </summary>
        public bool IsCaseSensitive { get { return this.CollationCode != "CI"; } }
        public bool IsAccentSensitive { get { return this.AccentCode != "AI"; } }
        public bool IsKanaTypeSensitive { get { return this.KanaTypeCode != "KI"; } }
        public bool IsWidthSensitive { get { return this.WidthCode != "WI"; } }

        public override string ToString()
        {
            return DisplayName;
        }

        /// <summary>
        /// CS is tested before CI, and a name with neither marker leaves the code null.
        /// </summary>
        private void getCollationCode()
        {
            if (Collation.Contains("BIN"))
            {
                CollationCode = "BIN";
            }
            else if (Collation.Contains("CS"))
            {
                CollationCode = "CS";
            }
            else if (Collation.Contains("CI"))
            {
                CollationCode = "CI";
            }
            else
                CollationCode = null;
        }

        private void getAccentCode()
        {
            if (Collation.Contains("BIN"))
            {
                AccentCode = "BIN";
            }
            else if (Collation.Contains("AS"))
            {
                AccentCode = "AS";
            }
            else if (Collation.Contains("AI"))
            {
                AccentCode = "AI";
            }
            else
                AccentCode = null;
        }

        /// <summary>
        /// Unlike case and accent, the kana and width codes fall back to the insensitive value when
        /// no marker is found, never to null.
        /// </summary>
        private void getKanaTypeCode()
        {
            if (Collation.Contains("BIN"))
            {
                KanaTypeCode = "BIN";
            }
            else if (Collation.Contains("KS"))
            {
                KanaTypeCode = "KS";
            }
            else
                KanaTypeCode = "KI";
        }

        private void getWidthCode()
        {
            if (Collation.Contains("BIN"))
            {
                WidthCode = "BIN";
            }
            else if (Collation.Contains("WS"))
            {
                WidthCode = "WS";
            }
            else
                WidthCode = "WI";
        }

        internal const string ServerDefault = "<server default>";
    }
}
