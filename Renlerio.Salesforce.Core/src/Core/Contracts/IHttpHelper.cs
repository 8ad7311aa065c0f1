using System;
using Renlerio.MPC.Common.Integration.Salesforce;

namespace Renlerio.Salesforce.Core.Contracts
{
	/// <summary>
	/// The transport of the Salesforce REST API: OAuth sign-in, then JSON over HTTP with the bearer
	/// token. Every url is absolute; failures throw SalesforceException.
	/// </summary>
	public interface IHttpHelper
	{
		TokenResponse Authenticate(ISalesforceIdentifier identifier);

		Boolean IsAuthenticated();

		SalesforceQueryResult GetSoqlResultSet(String queryUrl, String soql);

		SalesforceQueryResult GetSoslResultSet(String searchUrl, String sosl);

		SalesforceEntity GetEntity(String url);

		SalesforceEntity[] GetEntities(String url);

		/// <summary>Creates the record, stores its new id on the entity and returns it.</summary>
		String Create(String url, SalesforceEntity entity);

		void Update(String url, SalesforceEntity entity);

		void Delete(String url);

		SalesforceEntityMetadata GetEntityMetadata(String url);

		SalesforceEntityMetadataSet GetEntityMetadataSet(String url);

		SalesforceUserInfo GetUserInfo(String url);
	}
}
