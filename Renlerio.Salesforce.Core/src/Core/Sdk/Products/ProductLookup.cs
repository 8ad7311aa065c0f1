using System;
using System.Collections.Generic;
using Renlerio.MPC.Common.Integration.ConfigObjects;
using Renlerio.Salesforce.Core.Sdk.Contracts;

namespace Renlerio.Salesforce.Core.Sdk.Products
{
	/// <summary>
	/// This class provides supporting logic for the <c>GetProductLookupItem</c> function in the <see cref="ISalesforceServiceProxy"/>.
	/// </summary>
	public class ProductLookup
	{
		private readonly ISalesforceServiceProxy _proxy;
		private readonly string _priceBook2Id;

		/// <summary>
		/// Initializes a new instance of the <see cref="ProductLookup"/> class.
		/// </summary>
		/// <param name="proxy">The proxy.</param>
		/// <param name="priceBook2Id">The price book2 identifier.</param>
		public ProductLookup(ISalesforceServiceProxy proxy, string priceBook2Id)
		{
			// Both arguments are required; a null proxy or price book id throws at construction
			// rather than at first lookup.
			_proxy = proxy ?? throw new ArgumentNullException(nameof(proxy));
			_priceBook2Id = priceBook2Id ?? throw new ArgumentNullException(nameof(priceBook2Id));
		}

		/// <summary>
		/// Gets the product lookup item from the pricebook by option id.
		/// </summary>
		/// <param name="optionId">The name of the option.</param>
		/// <returns>
		///	<see cref="ProductLookupItem" />
		/// </returns>
		public ProductLookupItem GetByOptionId(string optionId)
		{
			// Each lookup goes to the proxy scoped to the price book fixed at construction.
			return _proxy.GetProductLookupItem(_priceBook2Id, optionId);
		}

		/// <summary>
		/// Caches the lookup options.
		/// </summary>
		/// <param name="lineCats">The line cats.</param>
		public void CacheOptions(IList<ConfigCategory> lineCats)
		{
			// Warms the proxy's cache for this price book so GetByOptionId calls for these options
			// can use cached items.
			_proxy.CacheProductLookupItems(_priceBook2Id, lineCats);
		}
	}
}
