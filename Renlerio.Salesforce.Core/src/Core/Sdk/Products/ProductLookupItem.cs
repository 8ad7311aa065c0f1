namespace Renlerio.Salesforce.Core.Sdk.Products
{
	/// <summary>
	/// This class represents an item returned from the <c>GetProductLookupItem</c> function of the <see cref="ISalesforceServiceProxy"/>.
	/// It also represents an item stored within the <see cref="ProductLookup"/> given the provided <see cref="ISalesforceServiceProxy"/> and PricebookId when <c>CacheOptions</c> called.
	/// </summary>
	public class ProductLookupItem
	{
		/// <summary>
		/// Gets or sets the price book entry identifier.
		/// </summary>
		/// <value>
		/// The price book entry identifier.
		/// </value>
		public string PriceBookEntryId { get; set; }
		/// <summary>
		/// Gets or sets the product2 identifier.
		/// </summary>
		/// <value>
		/// The product2 identifier.
		/// </value>
		public string Product2Id { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ProductLookupItem"/> class.
		/// </summary>
		/// <param name="priceBookEntryId">The price book entry identifier.</param>
		/// <param name="product2Id">The product2 identifier.</param>
		public ProductLookupItem(string priceBookEntryId, string product2Id)
		{
			// Neither id is validated, so either may be null when the option has no matching
			// entry.
			PriceBookEntryId = priceBookEntryId;
			Product2Id = product2Id;
		}
	}
}
