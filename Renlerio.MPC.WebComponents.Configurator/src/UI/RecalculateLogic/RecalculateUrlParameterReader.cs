/*
 * Reads record details from a query string given at construction, one getter per value, each doing
 * a fresh lookup with no caching. Several keys are shared between getters: "id" serves both
 * GetCrmEntityId and GetSalesforceEntityId, "type" both GetCrmEntityLogicalName and
 * GetSalesforceObjectApiName, and "oauth_token" both token getters. The caller must therefore know
 * which system the request came from before choosing a getter.
 */
using System;
using System.Collections.Specialized;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;

namespace Renlerio.MPC.WebComponents.Configurator.UI.RecalculateLogic
{
    /// <summary>
    /// Reads the record details from a request's query string, under the names the business
    /// systems pass to the configurator's pages (as Quick View reads them). A missing value gives
    /// null, or an empty Guid for the CRM entity id.
    /// </summary>
    public class RecalculateUrlParameterReader : IRecalculateUrlParameterReader
    {
        /// <summary>
        /// Held for the reader's lifetime; every getter reads it again, so later changes to the
        /// collection show in later calls.
        /// </summary>
        private readonly NameValueCollection _queryString;

        public RecalculateUrlParameterReader(NameValueCollection queryString)
        {
            _queryString = queryString;
        }

        public string GetCrmOrganizationName()
        {
            // The "orgName" lookup is passed as the default and is always evaluated, even when
            // "crmOrg" is present.
            return _queryString.GetQueryStringValue("crmOrg", _queryString.GetQueryStringValue("orgName"));
        }

        public string GetCrmEntityLogicalName()
        {
            return _queryString.GetQueryStringValue("type", _queryString.GetQueryStringValue("oTypeName"));
        }

        public Guid GetCrmEntityId()
        {
            // Guid.Empty is the fallback handed to GetGuid, so callers test for Guid.Empty rather
            // than null.
            return _queryString.GetQueryStringValue("id").GetGuid(Guid.Empty);
        }

        public string GetNetSuiteRecordType()
        {
            return _queryString.GetQueryStringValue("t");
        }

        public string GetNetSuiteRecordId()
        {
            return _queryString.GetQueryStringValue("d");
        }

        public string GetNetSuiteOAuthToken()
        {
            // Same key as GetSalesforceOAuthToken, so both return the same value for one request.
            return _queryString.GetQueryStringValue("oauth_token");
        }

        public string GetNavEntityType()
        {
            return _queryString.GetQueryStringValue("typeId");
        }

        public string GetNavEntityId()
        {
            return _queryString.GetQueryStringValue("objectId");
        }

        public string GetNavCompanyName()
        {
            return _queryString.GetQueryStringValue("company");
        }

        public string GetSalesforceOAuthToken()
        {
            return _queryString.GetQueryStringValue("oauth_token");
        }

        public string GetSalesforceEntityId()
        {
            // Shares "id" with GetCrmEntityId but returns the raw string instead of a Guid.
            return _queryString.GetQueryStringValue("id");
        }

        public string GetSalesforceObjectApiName()
        {
            // Shares "type" with GetCrmEntityLogicalName, without its "oTypeName" fallback.
            return _queryString.GetQueryStringValue("type");
        }
    }
}
