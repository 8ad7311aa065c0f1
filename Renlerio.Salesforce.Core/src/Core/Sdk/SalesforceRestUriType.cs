namespace Renlerio.Salesforce.Core.Sdk
{
	/// <summary>
	/// Defines constants for specifying Salesforce REST API URI types.
	/// </summary>
	public enum SalesforceRestUriType
	{
		/// <summary>
		/// An unknown URI type
		/// </summary>
		None,

		/// <summary>
		/// Salesforce SObjects
		/// </summary>
		SObjects,

		/// <summary>
		/// Salesforce query URI
		/// </summary>
		Query,

		/// <summary>
		/// Salesforce query all URI
		/// </summary>
		QueryAll,

		/// <summary>
		/// Salesforce SOSL (Search) URI
		/// </summary>
		Search,

		/// <summary>
		/// Salesforce Composite URI
		/// </summary>
		Composite,

		/// <summary>
		/// Salesforce Describe URI
		/// </summary>
		Describe,

		/// <summary>
		/// Salesforce Parameterized Search URI
		/// </summary>
		ParameterizedSearch,

		/// <summary>
		/// Salesforce Tooling APIs URI
		/// </summary>
		Tooling,

		/// <summary>
		/// Salesforce Limits URI
		/// </summary>
		Limits,

		/// <summary>
		/// The versioned REST root (/services/data/{version}/), with no type segment
		/// </summary>
		Root
	}
}
