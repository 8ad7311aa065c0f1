namespace Renlerio.MSAx.Core
{
    using Renlerio.Core.Utility;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>This utility class uses the LineNumberInfo list to predict a clean set of LineNum values based on NestedLineNum values and Configurator Counter Steps.</summary>
    /// <example>This example restructures LineNumberInfoList in place.  Make a copy of the list as needed.
    /// <code>
    /// // Optional: Including NestedLineNum will preserve NestedLineNum grouping among fractional LineNum assignments.  Typically the new LineNum values will have fewer decimal places.
    /// // Option B assumes no NestedLineNum grouping and will produce LineNum values with lots of decimal places.
    ///
    /// // Option A) Group by NestedLineNum;
    /// LineNumberBehaviorUtility.PreserveNestedLineNumbers(LineNumberInfoList);
    ///
    /// // Option B) No NestedLineNum grouping.  Ignores NestedLineNum completely.
    /// LineNumberBehaviorUtility.PreserveLineNumbers(LineNumberInfoList);
    ///
    /// // Optional: Restore to 1-relative incrementing order.
    /// // LineNumberBehaviorUtility.RewriteLineNumbers(LineNumberInfoList);
    ///
    /// // Use the new LineNum values to Set LineNumbers on destination objects.
    /// </code>
    /// </example>
    public static class LineNumberBehaviorUtility
    {
        /// <summary>
        /// Fills zero LineNum values one NestedLineNum group at a time, so lines that share a
        /// nested group get numbers next to each other. A null or empty list is left unchanged.
        /// </summary>
        public static void PreserveNestedLineNumbers<T>(List<T> lineInfos) where T : LineNumberInfo
        {
            if (lineInfos == null || !lineInfos.Any()) return;

            // Lines with an empty NestedLineNum never match a target group, so this method leaves
            // their zero LineNum as it is.
            IEnumerable<string> NestedLineNums = lineInfos.Where(l => !String.IsNullOrEmpty(l.NestedLineNum))
                .Select(l => l.NestedLineNum).Distinct(StringComparer.InvariantCultureIgnoreCase);
            foreach (string nestedLineNum in NestedLineNums)
            {
                PreserveLineNumbers(lineInfos, nestedLineNum);
            }
        }

        private static string GetConfigKey(LineNumberInfo line, bool includeNestedLineNum)
        {
            // The key joins ConfigLineNum with NestedLineNum only when grouping by nested number,
            // e.g. "3-A". A null ConfigLineNum gives an empty prefix.
            return line.ConfigLineNum + (includeNestedLineNum ? "-" + line.NestedLineNum : string.Empty);
        }

        /// <summary>
        /// Gives every line whose LineNum is zero a number taken from its neighbours and works in
        /// place. Lines that already have a nonzero LineNum are never changed.
        /// </summary>
        public static void PreserveLineNumbers<T>(List<T> lineInfos, string targetNestedConfigNum = null) where T : LineNumberInfo
        {
            if (lineInfos == null || !lineInfos.Any()) return;
            bool IncludeConfigLineNum = !String.IsNullOrEmpty(targetNestedConfigNum);

            // MaxLineNum goes up each time a new whole number is added after the last set line, so
            // later appends do not collide.
            decimal MaxLineNum = lineInfos.Max(d => d.LineNum);

            for (int i = 0; i < lineInfos.Count; i++)
            {
                LineNumberInfo CurrentLine = lineInfos[i];
                decimal CurrentLineNum = CurrentLine.LineNum;
                string CurrentConfigNum = GetConfigKey(CurrentLine, IncludeConfigLineNum);

                // Zero marks "not yet numbered". A negative LineNum also counts as already set and
                // is skipped.
                if (CurrentLineNum != decimal.Zero) continue;  // skip it.  Already has a LineNum
                if (!String.IsNullOrEmpty(targetNestedConfigNum) && !CurrentLine.NestedLineNum.IsEqualTo(targetNestedConfigNum))
                {
                    continue;  // skip it. not target
                }
                int IndexOfPrevLine = i - 1;
                int IndexOfNextLine = i + 1;

                decimal PrevOriginalLineNum = decimal.MinusOne;
                decimal NextOriginalLineNum = decimal.MinusOne;
                string PrevConfigLineNum = null;
                string NextConfigLineNum = null;
                if (IndexOfPrevLine > -1)
                {
                    var PrevLine = lineInfos[IndexOfPrevLine];
                    PrevOriginalLineNum = PrevLine.LineNum;
                    PrevConfigLineNum = GetConfigKey(PrevLine, IncludeConfigLineNum);
                }
                if (IndexOfNextLine > 0)
                {
                    // Steps over later unnumbered lines until it finds the first one with a
                    // positive LineNum. If none exists, NextOriginalLineNum keeps the last value
                    // it read.
                    while (NextOriginalLineNum <= decimal.Zero && IndexOfNextLine < lineInfos.Count)
                    {
                        var NextLine = lineInfos[IndexOfNextLine];
                        NextOriginalLineNum = NextLine.LineNum;
                        NextConfigLineNum = GetConfigKey(NextLine, IncludeConfigLineNum);
                        IndexOfNextLine++;
                    }
                }

                if (PrevOriginalLineNum > decimal.MinusOne && NextOriginalLineNum > decimal.Zero)
                {
                    // Both neighbours belong to the same config. A gap larger than 0.01 gives
                    // prev+0.01, e.g. 2 and 3 give 2.01. Otherwise the midpoint is used, e.g. 2.01
                    // and 2.015 give 2.0125.
                    if (PrevConfigLineNum == NextConfigLineNum)
                    {
                        if ((PrevOriginalLineNum + 0.01M) < NextOriginalLineNum)
                        {
                            CurrentLineNum = PrevOriginalLineNum + 0.01M;
                        }
                        else
                        {
                            CurrentLineNum = PrevOriginalLineNum + (Math.Abs(PrevOriginalLineNum - NextOriginalLineNum) / 2.0M);
                        }
                    }
                    else if (PrevConfigLineNum.IsEqualTo(CurrentConfigNum))
                    {
                        CurrentLineNum = PrevOriginalLineNum + 0.01M;
                    }
                    else if (CurrentConfigNum.IsEqualTo(NextConfigLineNum))
                    {
                        // The line belongs to the next line's config, so it takes that line's
                        // whole part, e.g. next 4.02 gives 4.
                        CurrentLineNum = Math.Floor(NextOriginalLineNum);
                    }
                    else
                    {
                        // The neighbours are unrelated, so the line takes the lowest unused whole
                        // number, e.g. with used 1, 2 and 4 it takes 3.
                        CurrentLineNum = NextAvailableLineNum(lineInfos);
                    }
                }
                else if (PrevOriginalLineNum > decimal.MinusOne)
                {
                    // hasn't been set yet
                    if (PrevConfigLineNum.IsEqualTo(CurrentConfigNum))
                    {
                        CurrentLineNum = PrevOriginalLineNum + 0.01M;
                    }
                    else
                    {
                        // No numbered line follows, so the line is appended after the current
                        // maximum, e.g. max 5.03 gives 6.
                        CurrentLineNum = Math.Floor(Math.Max(MaxLineNum, lineInfos.Max(d => d.LineNum)) + 1.0M);
                        MaxLineNum = CurrentLineNum;
                    }
                }
                else if (NextOriginalLineNum > decimal.Zero)
                {
                    // hasn't been set yet
                    if (CurrentConfigNum.IsEqualTo(NextConfigLineNum))
                    {
                        CurrentLineNum = Math.Floor(NextOriginalLineNum);
                    }
                    else
                    {
                        CurrentLineNum = NextAvailableLineNum(lineInfos);
                    }
                }
                else
                {
                    // No line already had a valid line number
                    CurrentLineNum = (decimal)i + 1;
                }

                // Written back right away so that later lines in the same pass see this value as
                // their previous neighbour.
                CurrentLine.SetLineNum(CurrentLineNum);
            } // for CurrentLine
        } // PreserveLineNumbers

        /// <summary>
        /// Returns the smallest whole number from 1 upward that no nonzero LineNum has as its whole
        /// part. Fractions such as 2.01 use up 2.
        /// </summary>
        private static decimal NextAvailableLineNum<T>(List<T> lineInfos) where T : LineNumberInfo
        {
            decimal NextLineNum = 1.0M;
            var OrderedLineNumbers = lineInfos.Where(l => l.LineNum != 0.0M).Select(l => Math.Floor(l.LineNum)).Distinct().OrderBy(l => l);
            foreach (var l in OrderedLineNumbers)
            {
                if (NextLineNum == l)
                {
                    NextLineNum += 1.0M;
                }
                else if (NextLineNum < l)
                {
                    break;
                }
            }
            return NextLineNum;
        }

        /// <summary>This method will reset the line numbers in the list back to 1-relative incrementing numbers / list index number.</summary>
        /// <example>This example restructures LineNumberInfoList in place.  Make a copy of the list as needed.
        /// <code>
        /// LineNumberBehaviorUtility.RewriteLineNumbers(LineNumberInfoList);
        /// // Use the new LineNum values to Set LineNumbers on destination objects.
        /// </code>
        /// </example>
        public static void RewriteLineNumbers<T>(List<T> lineNumberInfos) where T : LineNumberInfo
        {
            if (lineNumberInfos == null || !lineNumberInfos.Any()) return;
            for (int i = 0; i < lineNumberInfos.Count; i++)
            {
                LineNumberInfo lineInfo = lineNumberInfos[i];
                // Every line is overwritten with no regard to its existing value or config, e.g.
                // 1.5, 1.51, 3 becomes 1, 2, 3.
                lineInfo.SetLineNum(i + 1);
            }
        }
    }
}
