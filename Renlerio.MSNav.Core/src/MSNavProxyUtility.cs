using Renlerio.Common.Utility;
using Renlerio.MSNav.Core.Sdk;
using Renlerio.MSNav.Core.Sdk.EntityModel;
using Renlerio.MPC.Common.Integration.MSNav;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Renlerio.Core.Utility;

namespace Renlerio.MSNav.Core
{
    /// <summary>
    /// Utility methods used for manipulating NAV/BC proxies.
    /// </summary>
    public static class MSNavProxyUtility
    {
        /// <summary>
        /// Upper bound on one filter criteria string; ReadMultipleInList splits its values into
        /// pages to stay within it.
        /// </summary>
        public const int MaxStringLength = 1024;    // Limitation of OData REST API

        /// <summary>
        /// Get entities whose specified field is one of the inList values.
        /// </summary>
        public static List<MSNavEntity> ReadMultipleInList(NavContext navContext,
                                                           MSNavEntityType entityType,
                                                           string fieldName,
                                                           string[] inList,
                                                           NetworkCredential credentialOverride = null)
        {
            return ReadMultipleInList(navContext, entityType, fieldName, inList, null /*additionalFilters*/, credentialOverride);
        }
        /// <summary>
        /// Get entities whose specified field is one of the inList values.
        /// </summary>
        public static List<MSNavEntity> ReadMultipleInList(NavContext navContext,
                                                            MSNavEntityType entityType,
                                                            string fieldName,
                                                            string[] inList,
                                                            List<MSNavEntityFilter> additionalFilters,
                                                            NetworkCredential credentialOverride = null)
        {
            List<MSNavEntity> msNavEntities = new List<MSNavEntity>();

            int inListIndex = 0;    // Declared outside the loop so each page continues where the previous one stopped

            do  // Loop until we've processed all inList entries.
            {
                // For current page, build as many inList entries as we can.
                DelimitedString currentCriteria = new DelimitedString("|");

                // Packs values until the next one plus its separator would pass the limit; a value
                // too long on its own is still sent alone on its page.
                // Example: with 600 chars used, a 430-char value needs 1031 and starts the next
                // page.
                for (; inListIndex < inList.Length && (currentCriteria.TotalLength == 0 || currentCriteria.TotalLength + "|".Length + inList[inListIndex].Length <= MaxStringLength); inListIndex++)
                {
                    currentCriteria.Append(inList[inListIndex]);
                }

                // Go back to server if we have at least one entry to query.
                if (currentCriteria.TotalLength > 0)
                {
                    IEnumerable<MSNavEntity> entitiesOfType;
                    // Assemble entity filter list for the query.
                    List<MSNavEntityFilter> filters = null;
                    try
                    {
                        filters = new List<MSNavEntityFilter>()
                        {
                            new MSNavEntityFilter { FieldName = fieldName,
                                                    Criteria = currentCriteria.ToString() }
                            // additional filters appended below
                        };
                        if (additionalFilters != null)
                        {
                            // Extra filters go after the list filter, so every page is limited by
                            // them.
                            filters.AddRange(additionalFilters);
                        }
                        // A page size of 0 is passed for each page; the list length limit, not
                        // paging, bounds each request.
                        entitiesOfType = MSNavProxiesManager.ReadMultiple(navContext, entityType,
                                                         filters,
                                                         null /*bookmarkKey*/, 0 /*setSize*/,
                                                         credentialOverride);
                    }
                    catch (Exception ex)
                    {
                        // The full filter set is logged here because the rethrown message only
                        // names the entity type.
                        Log.WriteException(ex, string.Format("ReadMultiple failed for {0}:\r\nfilters:\r\n{1}",
                                                                entityType, (filters != null) ? String.Join("\r\n", filters.Select(f => f.ToDisplayString())) : "(null)"));
                        throw new Exception(string.Format("Error finding {0} entities.  Check the server's Renlerio log file for details.",
                                                                entityType), ex);
                    }

                    msNavEntities.AddRange(entitiesOfType);
                }

                // Loop until all the inList entries have been consumed.
            } while (inListIndex < inList.Length);

            return msNavEntities;
        }

        /// <summary>
        /// The token is added unchanged, so it must already include its scheme prefix.
        /// </summary>
        internal static WebRequest AddAuthHeader(this WebRequest request, string oauthHeaderToken)
        {
            request.Headers.Add("Authorization", oauthHeaderToken);
            return request;
        }

        public static string ToDisplayString(this IEnumerable<MSNavEntityFilter> filters)
        {
            return DelimitedString.Build(filters.Select(f => f.ToDisplayString()), " ");
        }
    }
}
