/*
 * Defines the fixed five-column layout and the filter-term parsing for a picker of configuration
 * objects. The constructor stores the source and substitutes "CSPRFO" when none is given; those
 * letters are the same set the targeted-filter pattern accepts as a prefix. InitFromConfig passes
 * the columns from getPickerColumns to SetColumnData and wraps them in a PickerColumnSet.
 * GetFilterForTarget sends each term through GetRawFilterTermForTarget and joins the terms that
 * survive with spaces.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.CustomFunctions;
using Renlerio.MPC.Common.UI;

namespace Renlerio.MPC.Common.Picker {
    public sealed class ConfigObjectPickerParameters : PickerParametersBase {

        #region [ Column Settings ]

        /// <summary>
        /// These indexes must follow the order in which getPickerColumns yields its columns.
        /// ConfigObjectPickerCache reads the client ID from index 3, so reordering either side
        /// moves data into the wrong fields.
        /// </summary>
        internal const int ColumnIndex_ID = 0;
        internal const int ColumnIndex_Display = 1;
        internal const int ColumnIndex_Desc = 2;
        internal const int ColumnIndex_ClientID = 3;
        internal const int ColumnIndex_RowType = 4;

        #endregion

        public ConfigObjectPickerParameters(string source, IDictionary<string, string> args)
            : base(args) {

            // An exception here is logged and swallowed, so construction itself does not throw.
            try {
                if (string.IsNullOrEmpty(source))
                    source = "CSPRFO";
                
                this.Source = source;

            } catch (Exception ex) {
                Renlerio.Common.Utility.Log.WriteException(ex, "Error initializing the ConfigObjectPickerParameters.");
            }
        }

        #region PickerParametersBase Overrides

        public override PickerColumnSet InitFromConfig(PickerConfigSettings settings) {

            var columnsInfo = getPickerColumns();
            this.SetColumnData(columnsInfo);
            var cols = new PickerColumnSet(this);
            return cols;
        }

        public override bool AllowMultipleSelection {
            get { return false; }
        }

        public override bool AllowTargetedFilter {
            get { return true; }
        }

        public override int CategoryCount {
            get { return 0; }
        }

        public override IEnumerable<UserCategory> EnumCategories() {
            yield break;
        }

        public override UserCategory CategoryByIndex(int index) {
            return null;
        }

        /// <summary>
        /// Returns the filter term for the given target, or an empty string when the term is targeted at other sources.
        /// </summary>
        /// <param name="filterTerm">The term, optionally prefixed with a target such as "C:" or "-C:".</param>
        /// <param name="filterTarget">The target to match against.</param>
        /// <returns>The raw term without its target prefix.</returns>
        public override string GetRawFilterTermForTarget(string filterTerm, string filterTarget = null) {
            if (string.IsNullOrEmpty(filterTerm)) {
                return string.Empty;
            }

            // TERM is ".+" anchored at the start, so almost any non-empty string matches. "C:"
            // alone gives no TARGET: the prefix group backtracks to leave TERM its one required
            // character, so the whole "C:" comes back as the term.
            var mMatch = _regTargetedFilter.Match(filterTerm);
            if (mMatch.Success == false) {
                return filterTerm;
            }
            // With no target requested, any prefix is just stripped, so "-C:red" and "C:red" both
            // yield "red".
            if (string.IsNullOrEmpty(filterTarget)) {
                return mMatch.Groups["TERM"].Value;
            }

            
            var gTargetValue = mMatch.Groups["TARGET"];
            if (gTargetValue.Success)
            {

                // A plain target keeps the term when it names filterTarget, and a '-' target keeps
                // it when it does not. With filterTarget "C", "CS:red" gives "red", "-C:red" gives
                // empty and "-S:red" gives "red".
                if ((gTargetValue.Value.Contains(filterTarget, true) && gTargetValue.Value[0] != '-')
                   || (!gTargetValue.Value.Contains(filterTarget, true) && gTargetValue.Value[0] == '-'))
                {
                    return mMatch.Groups["TERM"].Value;
                }

                return string.Empty;
            } else
            {
                return mMatch.Groups["TERM"].Value;
            }

            
        }

        /// <summary>
        /// An empty array and a result with no surviving terms both give null, not an empty string.
        /// For target "C", {"C:red", "S:blue", "green"} gives "red green".
        /// </summary>
        public string GetFilterForTarget(string[] filterTerms, string filterTarget) {
            if (filterTerms.Length == 0) {
                return null;
            }
            var filterBldr = new DelimitedString(" ");
            foreach (var term in filterTerms) {
                
                 var ftTerm = GetRawFilterTermForTarget(term, filterTarget);
                 if (!string.IsNullOrEmpty(ftTerm))
                     filterBldr.Append(ftTerm);
            }
            return (filterBldr.Length > 0) ? filterBldr.ToString() : null;
        }

        #endregion

        private IEnumerable<PickerColumnInfo> getPickerColumns() {
            yield return new PickerColumnInfo("ID", "ID", PickerColumnDataType.Text, string.Empty, null, null, null, false, false, null, null, true, 0, false, false, SourceAttribute.None);
            yield return new PickerColumnInfo("Display", "Display", PickerColumnDataType.Text, string.Empty, null, null, null, false, false, null, null, true, 0, false, false, SourceAttribute.None);
            yield return new PickerColumnInfo("Description", "Description", PickerColumnDataType.Text, string.Empty, null, null, null, false, false, null, null, true, 0, false, false, SourceAttribute.None);
            yield return new PickerColumnInfo("$ClientID", "ClientID", PickerColumnDataType.Text, string.Empty, null, null, null, false, false, null, null, true, 0, false, false, SourceAttribute.None);
            yield return new PickerColumnInfo("$RowType", "RowType", PickerColumnDataType.Text, string.Empty, null, null, null, false, false, null, null, true, 0, false, false, SourceAttribute.None);

        }

        /// <summary>
        /// TARGET is an optional '-' and then one or more of C, S, P, R, F and O, followed by a
        /// colon. Because of IgnoreCase, lowercase prefixes such as "c:" match as well.
        /// </summary>
        private static readonly Regex _regTargetedFilter = new Regex("^((?'TARGET'-?[CSPRFO]+):)?(?'TERM'.+)", RegexOptions.IgnoreCase);

    }
}
