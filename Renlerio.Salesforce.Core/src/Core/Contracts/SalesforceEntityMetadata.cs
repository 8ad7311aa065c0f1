using System;

namespace Renlerio.Salesforce.Core.Contracts
{
	/// <summary>An SObject describe (sobjects/{name}/describe); each field is a record of its properties (name, type, createable, updateable…).</summary>
	public class SalesforceEntityMetadata
	{
		public String name { get; set; }

		public Boolean custom { get; set; }

		public SalesforceEntity[] fields { get; set; }
	}

	/// <summary>The global describe (sobjects): every SObject of the org.</summary>
	public class SalesforceEntityMetadataSet
	{
		public SalesforceEntityMetadata[] sobjects { get; set; }
	}
}
