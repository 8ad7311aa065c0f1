/*
 * Picks a dynamic query source type from how formula text starts, ignoring case: a CreateListCRM
 * or QueryCRM prefix gives CRMWebService, CreateListLib or QueryLib gives DotNetAssembly, and
 * anything else gives SQLStatement, including text that IsNullOrWhitespace rejects.
 */
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;

namespace Renlerio.TableDesigner.Support.Util
{
    public static class Enums
    {
        public static DynamicQuerySourceType GetSourceTypeFromFormulaText(string formulaText)
        {
            var _prefixesCrm = new[] { "CreateListCRM", "QueryCRM" };
            var _prefixesLibrary = new[] { "CreateListLib", "QueryLib" };
            
            var sourceType = DynamicQuerySourceType.SQLStatement;

            if (!formulaText.IsNullOrWhitespace())
            {
                foreach (var pfx in _prefixesCrm)
                    if (formulaText.StartsWith(pfx, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        sourceType = DynamicQuerySourceType.CRMWebService;
                        break;
                    }

                // For example, queryLib(...) matches QueryLib despite its case; no text can start
                // with both a CRM and a Lib prefix, so the order of the two loops never matters.
                foreach (var pfx in _prefixesLibrary)
                    if (formulaText.StartsWith(pfx, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        sourceType = DynamicQuerySourceType.DotNetAssembly;
                        break;
                    }
            }

            return sourceType;
        }
    }
}
