using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using Renlerio.MPC.Common.Integration.Salesforce;
using Renlerio.Salesforce.Core.Contracts;
using Renlerio.Salesforce.Core.Framework;
using Renlerio.Salesforce.Core.Sdk;
using Renlerio.Salesforce.Core.Sdk.Contracts;

namespace Renlerio.Salesforce.Interop
{
	/// <summary>
	/// Products of the org (Product2) with their standard price-book price. A filter is a text the
	/// product name must contain; every filter must match.
	/// </summary>
	public class SalesforceProductService : ISalesforceProductService
	{
		private const String ProductFields = "SELECT Id, Name, ProductCode, Description, Family FROM Product2";
		private ISalesforceServiceProxy _proxy;

		public SalesforceProductService()
		{
		}

		/// <summary>Uses a proxy the host has already set up instead of <see cref="InitializeProxy"/>.</summary>
		public SalesforceProductService(ISalesforceServiceProxy proxy)
		{
			_proxy = proxy;
		}

		public void InitializeProxy(string versionString, string appId, string appSecret, string securityToken, string userName, string password, bool isSandbox)
		{
			var proxy = new SalesforceServiceProxy(new SalesforceIdentifier(versionString, new NetworkCredential(userName, password), appId, appSecret, securityToken, isSandbox));
			InjectContainer.SingletonContainer.Inject(proxy);
			_proxy = proxy;
		}

		public ISfProduct[] GetAllProducts(ref string[] filters)
		{
			return toProducts(query(ProductFields + where(ref filters) + " ORDER BY Name"));
		}

		/// <summary>pagingToken comes back as the index of the next page, or null after the last page.</summary>
		public ISfProduct[] GetProducts(int pageSize, int pageIndex, ref string pagingToken, ref string[] filters)
		{
			if (pageSize <= 0) throw new ArgumentOutOfRangeException(nameof(pageSize));
			if (!String.IsNullOrEmpty(pagingToken)) pageIndex = Int32.Parse(pagingToken, CultureInfo.InvariantCulture);
			// One record more than a page tells whether another page follows.
			var records = query(ProductFields + where(ref filters) + " ORDER BY Name LIMIT " + (pageSize + 1) + " OFFSET " + (pageIndex * pageSize));
			pagingToken = records.Length > pageSize ? (pageIndex + 1).ToString(CultureInfo.InvariantCulture) : null;
			return toProducts(records.Take(pageSize).ToArray());
		}

		/// <summary>Mappings of the ids that exist; productIds is left holding only those.</summary>
		public ISfProductMapping[] VerifyProductMappings(ref string[] productIds)
		{
			var mappings = mappingsWhere("Id", productIds);
			productIds = mappings.Select(m => m.Id).ToArray();
			return mappings;
		}

		/// <summary>Mappings of the products whose ProductCode is one of the numbers; productNumbers is left holding the numbers not found.</summary>
		public ISfProductMapping[] GetAutoMapProducts(ref string[] productNumbers)
		{
			var mappings = mappingsWhere("ProductCode", productNumbers);
			productNumbers = (productNumbers ?? new string[0]).Where(n => !mappings.Any(m => String.Equals(m.Number, n, StringComparison.OrdinalIgnoreCase))).ToArray();
			return mappings;
		}

		private ISfProductMapping[] mappingsWhere(String field, String[] values)
		{
			var wanted = (values ?? new string[0]).Where(v => !String.IsNullOrWhiteSpace(v)).ToArray();
			if (wanted.Length == 0) return new ISfProductMapping[0];
			var records = query(ProductFields + " WHERE " + field + " IN (" + String.Join(", ", wanted.Select(quote)) + ")");
			var prices = standardPrices(records);
			return records.Select(r => (ISfProductMapping)new SfProductMapping
			{
				Id = r.Id,
				Name = r.GetString("Name", ""),
				Number = r.GetString("ProductCode", ""),
				Description = r.GetString("Description", ""),
				Price = priceOf(prices, r.Id)
			}).ToArray();
		}

		private ISfProduct[] toProducts(SalesforceEntity[] records)
		{
			var prices = standardPrices(records);
			return records.Select(r => (ISfProduct)new SfProduct
			{
				ProductInternalId = r.Id,
				ProductName = r.GetString("Name", ""),
				ProductNumber = r.GetString("ProductCode", ""),
				ProductDescription = r.GetString("Description", ""),
				ProductType = r.GetString("Family", ""),
				ProductPrice = priceOf(prices, r.Id)
			}).ToArray();
		}

		/// <summary>UnitPrice by Product2Id in the standard price book.</summary>
		private Dictionary<String, Decimal> standardPrices(SalesforceEntity[] products)
		{
			var result = new Dictionary<String, Decimal>(StringComparer.OrdinalIgnoreCase);
			var standard = query("SELECT Id FROM Pricebook2 WHERE IsStandard = true").FirstOrDefault();
			if (standard == null || products.Length == 0) return result;
			var entries = query("SELECT Product2Id, UnitPrice FROM PricebookEntry WHERE Pricebook2Id = " + quote(standard.Id) +
			                    " AND Product2Id IN (" + String.Join(", ", products.Select(p => quote(p.Id))) + ")");
			foreach (var entry in entries)
			{
				result[entry.GetString("Product2Id", "")] = (Decimal)entry.GetDouble("UnitPrice", 0d);
			}
			return result;
		}

		private static Decimal priceOf(Dictionary<String, Decimal> prices, String productId)
		{
			Decimal price;
			return prices.TryGetValue(productId, out price) ? price : 0m;
		}

		/// <summary>Blank filters are dropped from the caller's array.</summary>
		private static String where(ref string[] filters)
		{
			filters = (filters ?? new string[0]).Where(f => !String.IsNullOrWhiteSpace(f)).Select(f => f.Trim()).ToArray();
			return filters.Length == 0 ? "" : " WHERE " + String.Join(" AND ", filters.Select(f => "Name LIKE '%" + escapeSoql(f).Replace("%", "\\%").Replace("_", "\\_") + "%'"));
		}

		private static String quote(String value)
		{
			return "'" + escapeSoql(value) + "'";
		}

		private static String escapeSoql(String value)
		{
			return value.Replace("\\", "\\\\").Replace("'", "\\'");
		}

		private SalesforceEntity[] query(String soql)
		{
			if (_proxy == null) throw new InvalidOperationException("InitializeProxy must be called first.");
			return _proxy.GetSoqlResults(soql)?.records ?? new SalesforceEntity[0];
		}

		private class SfProduct : ISfProduct
		{
			public String ProductName { get; set; }
			public String ProductNumber { get; set; }
			public String ProductDescription { get; set; }
			public String ProductInternalId { get; set; }
			public String ProductType { get; set; }
			public Decimal ProductPrice { get; set; }
		}

		private class SfProductMapping : ISfProductMapping
		{
			public String Name { get; set; }
			public String Number { get; set; }
			public String Description { get; set; }
			public String Id { get; set; }
			public Decimal Price { get; set; }
		}
	}
}
