using System.Xml.Serialization;

namespace Renlerio.MPC.Common.Integration.MSCrm
{
	/// <summary>
	/// Device information class used for exchanging device metadata with host session.
	/// </summary>
	[XmlRoot("deviceInfo")]
	public sealed class CrmDeviceInfo
	{
		/// <summary>
		/// Gets/Sets the CRM specified device identifier.
		/// </summary>
		[XmlElement("id")]
		public string Id { get; set; }
		
		/// <summary>
		/// Gets/Sets the Crm specified device password.
		/// </summary>
		[XmlElement("password")]
		public string Password { get; set; }
	}
}
