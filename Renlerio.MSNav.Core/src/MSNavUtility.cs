using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration.MSNav;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.MSNav.Core
{
    /// <summary>
    /// Utility functions for use by NAV-related maintenance and utility programs.
    /// </summary>
    public static class MSNavUtility
    {
        #region Entity Types

        /// <summary>
        /// Gets the names of the given entity type.
        /// </summary>
        /// <param name="entityType">Entity Type</param>
        /// <param name="entityName">Entity's singular name.</param>
        /// <param name="entityNamePlural">Entity's plural name.</param>
        public static void GetEntityNames(MSNavEntityType entityType, out string entityName, out string entityNamePlural)
        {
            // Unknown is turned down before the lookup. Values that ToDisplayName cannot map throw
            // IndexOutOfRangeException, which is rethrown below as the same ArgumentException with
            // the cause kept.
            if (entityType == MSNavEntityType.Unknown)
            {
                throw new ArgumentException("Unsupported entity type: " + entityType, nameof(entityType));
            }

            try
            {
                entityName = entityType.ToDisplayName();
                entityNamePlural = entityType.ToDisplayNamePlural();
            }
            catch (IndexOutOfRangeException x)
            {
                throw new ArgumentException("Unsupported entity type: " + entityType, nameof(entityType), x);
            }
        }

        /// <summary>
        /// Gets the names of the given entity by the type and hierarchy given.
        /// </summary>
        /// <param name="entityType">Entity Type</param>
        /// <param name="entityTypeHeirarchy">header or detail.</param>
        /// <param name="entityName">Entity's singular name.</param>
        /// <param name="entityNamePlural">Entity's plural name.</param>
        public static void GetEntityNames(MSNavEntityType entityType, EntityTypeHierarchy entityTypeHeirarchy, out string entityName, out string entityNamePlural)
        {
            GetEntityNames(entityType, out entityName, out entityNamePlural);
            // Only MasterDetail gets the suffix; the base names are used for any other hierarchy.
            if (entityTypeHeirarchy == EntityTypeHierarchy.MasterDetail)
            {
                entityName += " (detail)";
                entityNamePlural += " (detail)";
            }
        }
        #endregion

        #region API Name Mapping

        /// <summary>
        /// A lazy sequence in a fixed order, so callers that process these types one after another
        /// see them in this order.
        /// </summary>
        public static IEnumerable<MSNavEntityType> GetProdOrderEntityTypes()
        {
            yield return MSNavEntityType.ProdOrders;
            yield return MSNavEntityType.ProdOrderRoutings;
            yield return MSNavEntityType.ProdOrderAllocations;
            yield return MSNavEntityType.ProdOrderComponents;
            yield return MSNavEntityType.ProdOrderLines;
        }
        #endregion

        #region Config Payload
        /// <summary>
        /// Decompress the config xml string if it was compressed.  For backward compatible, we still detect
        /// whether the xml was compressed or not.
        /// </summary>
        /// <param name="rawConfigXml">Config xml string raw loaded from the config xml blob field.  The string is in either Base64Unicode format or straight plain xml format.</param>
        /// <returns></returns>
        public static string DecompressConfigXml(string rawConfigXml)
        {
            // Text that already looks like XML is returned unchanged, without trying to decompress
            // it.
            if (isUncompressedConfigXml(rawConfigXml))
            {
                return rawConfigXml;
            }

            string result;
            // When Base64 decompression fails, the raw input is returned as it is, so this method
            // never reports failure. Null or blank input reaches this call.
            if (!CompressionUtil.DecompressFromBase64(rawConfigXml, out result))
            {
                // As no decompression happened, we can assume that the xml was NOT compressed.
                return rawConfigXml;
            }
            return result;
        }

        static bool isUncompressedConfigXml(string rawConfigXml)
        {
            // The check is case-sensitive and ordinal only by default culture rules, and it allows
            // no leading whitespace or byte-order mark. XML that starts any other way goes through
            // the decompression attempt.
            return !string.IsNullOrWhiteSpace(rawConfigXml) && (rawConfigXml.StartsWith("<mpcconfiguration") || rawConfigXml.StartsWith("<?xml"));
        }
        #endregion
    }
}
