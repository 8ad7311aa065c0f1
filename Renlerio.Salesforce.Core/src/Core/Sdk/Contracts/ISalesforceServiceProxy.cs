/*
 * Declares the disposable proxy contract for talking to a Salesforce org. It covers SOQL and SOSL
 * queries, reading, saving and deleting entity records, reading and saving configuration XML tied
 * to a record, object metadata, user and license details, and product lookups by price book. The
 * settable identifier carries the version, credentials or access token the proxy connects with.
 * Helpers registers an implementation built from SalesforceSettings, and ProductLookup forwards
 * its calls here.
 */
using System;
using System.Collections.Generic;

using Renlerio.Common;
using Renlerio.MPC.Common.Integration.ConfigObjects;
using Renlerio.MPC.Common.Integration.Salesforce;
using Renlerio.Salesforce.Core.Contracts;
using Renlerio.Salesforce.Core.Models;
using Renlerio.Salesforce.Core.Sdk.Products;

namespace Renlerio.Salesforce.Core.Sdk.Contracts
{
	/// <summary>
	/// Interface contract for communicating with Salesforce API through the Salesforce web service provider.
	/// </summary>
	public interface ISalesforceServiceProxy : IDisposable
	{
		ISalesforceIdentifier SalesforceIdentifier { get; set; }

		Uri OrgUri { get; }

		int GetRenlerioUserCount();

		/// <summary>
		/// ProductLookup calls this method and CacheProductLookupItems with the same price book id
		/// it was constructed with.
		/// </summary>
		ProductLookupItem GetProductLookupItem(string priceBook2Id, string optionId);

		void CacheProductLookupItems(string priceBook2Id, IList<ConfigCategory> lineCats);

		SalesforceQueryResult GetSoslResults(string queryText);

		SalesforceQueryResult GetSoqlResults(string queryText);

		SalesforceEntity GetEntity(string entityName, string id);

		SalesforceEntity GetEntity(string entityName, string entityId, string relationshipName);

		SalesforceEntity[] GetEntities(string entityName);

		SalesforceEntity[] GetEntities(string entityName, string entityId, string relationshipName);

		void SaveEntities(IEnumerable<SalesforceEntity> entities);

		void DeleteEntities(IEnumerable<SalesforceEntity> entities);

		string GetConfig(SalesforceEntity entity);

		/// <summary>
		/// Works like the single-argument overload but also hands back an internal id through
		/// configInternalId.
		/// </summary>
		string GetConfig(SalesforceEntity entity, out string configInternalId);

		string SaveConfig(string configXml, SalesforceEntity parentRecordRef);

		void RemoveConfigReference(SalesforceEntity entity);

		SalesforceEntityMetadata GetPropertyMetadata(string entityName);

		SalesforceEntityMetadataSet GetEntityMetadataSet();

		/// <summary>
		/// allowCache defaults to true here and in IsEntityConfigurable, so callers that omit it
		/// let the implementation use cached metadata.
		/// </summary>
		SalesforceEntityMetadata GetCachedObjectMetadata(string entityName, bool allowCache = true);

		bool IsEntityConfigurable(string headerApiName, string detailApiName, bool allowCache = true);

		SalesforceUserInfo GetUserInfo();

		bool Authenticate();

		LicenseInfo GetLicense();
	}
}
