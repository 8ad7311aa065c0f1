using System;

namespace Renlerio.Salesforce.Core.Contracts
{
	/// <summary>The result of a SOQL query or SOSL search (field names as Salesforce sends them).</summary>
	public class SalesforceQueryResult
	{
		public Int32 totalSize { get; set; }

		public Boolean done { get; set; }

		/// <summary>Set while more pages remain to be fetched.</summary>
		public String nextRecordsUrl { get; set; }

		public SalesforceEntity[] records { get; set; }
	}
}
