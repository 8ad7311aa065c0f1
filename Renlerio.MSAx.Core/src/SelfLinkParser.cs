/*
 * Extracts the natural key from a self link. The key=value list between the link's first '(' and
 * last ')' is read into a case-insensitive dictionary, and the InventoryLotId entry is returned
 * for order, quotation and project quotation lines.
 */
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.Integration.MSAx;

namespace Renlerio.MSAx.Core
{
    public static class SelfLinkParser
    {
        /// <param name="axType">EntityType</param>
        /// <param name="selfLink">Id is returned from this</param>
        /// <returns>Id from the selfLink with the parentheses and single quotes removed</returns>
        public static string GetNaturalKey(MSAxConfigurableType axType, string selfLink)
        {
            if (string.IsNullOrEmpty(selfLink)) return null;
            var dict = getSelfLinkAsKVPs(selfLink);
            if (dict == null) return null;
            // Every other entity type yields null, even when the link parses.
            switch (axType)
            {
                case MSAxConfigurableType.OrderLine:
                    return dict["InventoryLotId"];
                case MSAxConfigurableType.QuotationLine:
                case MSAxConfigurableType.ProjectQuotationLine:
                    return dict["InventoryLotId"];
            }
            return null;
        }

        private static CaseInsensitiveDictionary<string> getSelfLinkAsKVPs(string selfLink)
        {
            CaseInsensitiveDictionary<string> kvpDict = new CaseInsensitiveDictionary<string>();
            char[] commaSplit = { ',' };
            char[] equalSplit = { '=' };
            string singleQuote = "'";
            int start = selfLink.IndexOf('(');
            int stop = selfLink.LastIndexOf(')');
            if (start == -1 || stop == -1)
                return null;

            string parentheses = selfLink.Substring(start + 1, stop - start - 1);
            string[] pkvps = parentheses.Split(commaSplit);
            foreach (string splitPkvp in pkvps)
            {
                string[] kvpParts = splitPkvp.Split(equalSplit);
                // Pairs are split on ',' and '=', and all single quotes are stripped from values,
                // so (InventoryLotId='L1',Qty=2) gives InventoryLotId→L1 and Qty→2; keys and
                // values are not trimmed.
                kvpDict.Add(kvpParts[0], kvpParts[1].Replace(singleQuote, string.Empty));
            }
            return kvpDict;
        }
    }
}
