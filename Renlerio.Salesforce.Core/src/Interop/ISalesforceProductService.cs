/*
 * Declares an interop contract for reading Salesforce products: the proxy is first set up from
 * explicit credentials, then products are fetched all at once or page by page, and product ids or
 * numbers are checked against mapping records. Several arguments are passed by ref, so
 * implementations can hand back changed arrays and paging tokens.
 */
using System;

namespace Renlerio.Salesforce.Interop
{
	public interface ISalesforceProductService
	{
		void InitializeProxy(string versionString, string appId, string appSecret, string securityToken, string userName, string password, bool isSandbox);

		ISfProduct[] GetAllProducts(ref string[] filters);

		ISfProduct[] GetProducts(int pageSize, int pageIndex, ref string pagingToken, ref string[] filters);

		ISfProductMapping[] VerifyProductMappings(ref string[] productIds);

		ISfProductMapping[] GetAutoMapProducts(ref string[] productNumbers);
	}

	public interface ISfProduct
	{
		String ProductName { get; set; }

		String ProductNumber { get; set; }

		String ProductDescription { get; set; }

		String ProductInternalId { get; set; }

		String ProductType { get; set; }

		Decimal ProductPrice { get; set; }
	}

	/// <summary>
	/// An interface for mapping a line catagory (option) to the Product Id SF will need.
	/// </summary>
	public interface ISfProductMapping
	{
		String Name { get; set; }

		String Number { get; set; }

		String Description { get; set; }

		String Id { get; set; }

		Decimal Price { get; set; }
	}
}
