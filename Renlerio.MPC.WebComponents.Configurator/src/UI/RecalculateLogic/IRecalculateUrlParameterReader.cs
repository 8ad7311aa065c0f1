/*
 * Declares getters that return names, record types, ids and OAuth tokens for CRM, NetSuite,
 * Salesforce and NAV records; each returns a string except GetCrmEntityId, which returns a Guid.
 */
using System;

namespace Renlerio.MPC.WebComponents.Configurator.UI.RecalculateLogic
{
	public interface IRecalculateUrlParameterReader
	{
		string GetCrmOrganizationName();
		string GetNetSuiteRecordType();
		string GetNetSuiteRecordId();
		string GetNetSuiteOAuthToken();
		string GetCrmEntityLogicalName();
		string GetNavEntityType();
		string GetSalesforceOAuthToken();
		string GetSalesforceEntityId();
		string GetSalesforceObjectApiName();
		Guid GetCrmEntityId();
		string GetNavEntityId();
		string GetNavCompanyName();
	}
}
