using System;

namespace Renlerio.Salesforce.Core
{
	/// <summary>Field names of the Renlerio managed package.</summary>
	public static class Constants
	{
		/// <summary>
		/// Set once a describe shows the org's fields carry the "Renlerio__" package prefix.
		/// </summary>
		public static Boolean IsRenlerioNamespace { get; set; }

		public const String RecordId__c = "RecordId__c";
		public const String LineNumber__c = "LineNumber__c";
		public const String NestedLineNumber__c = "NestedLineNumber__c";
	}
}
