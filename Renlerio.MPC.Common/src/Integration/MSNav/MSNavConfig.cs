using System.Security;
using System.Xml;
using System.Xml.Serialization;

namespace Renlerio.MPC.Common.Integration.MSNav
{	
	public enum NavOnlineAuthType
	{
		/// <summary>
		/// XmlEnum names set the serialized text; "Azure AD" contains a space, so renaming members
		/// must keep these strings.
		/// </summary>
		[System.Xml.Serialization.XmlEnum("None")]
		None,

		[System.Xml.Serialization.XmlEnum("Basic")]
		Basic,

		[System.Xml.Serialization.XmlEnum("Azure AD")]
		AzureAD,

		// Older names of the members above; XmlIgnore keeps them out of XML serialization.
		[System.Xml.Serialization.XmlIgnore, System.Xml.Serialization.XmlEnum("Azure AD")]
		OAuth = AzureAD,
		[System.Xml.Serialization.XmlIgnore, System.Xml.Serialization.XmlEnum("None")]
		Unknown = None
	}

	/// <summary>
	/// Position of an entity in a parent/child hierarchy.
	/// </summary>
	public enum EntityTypeHierarchy
	{
		Parent,
		Child,
		/// <summary> The detail lines of a master/detail entity (names get a "(detail)" suffix). </summary>
		MasterDetail,
		Detail = Child
	}

	/// <summary>
	/// How production orders are sourced: not at all, per configuration line, or per order line.
	/// </summary>
	public enum ProdOrderSourceSelection
	{
		None,
		PerConfigurationLine,
		PerOrderLine
	}

	/// <summary>
	/// A production order status in the MS NAV environment.
	/// </summary>
	public enum WebService_ProdOrderStatus
	{
		/// <summary>
		/// The status is unknown.
		/// </summary>
		Unknown = -1,

		/// <summary>
		/// The order is for what if planning.
		/// </summary>
		Simulated = 0,

		/// <summary>
		/// The order is being planned.
		/// </summary>
		Planned = 1,

		/// <summary>
		/// The order is firmed.
		/// </summary>
		Firm_Planned = 2,

		/// <summary>
		/// The order is released to the shop floor.
		/// </summary>
		Released = 3,

		/// <summary>
		/// Complete.
		/// </summary>
		Finished = 4
	}
}
