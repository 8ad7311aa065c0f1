using System.Xml.Serialization;

namespace Renlerio.Common.Configuration
{
	public enum DeploymentModel
	{
		Unspecified, 
		
		/// <summary>
		/// These XmlEnum strings contain spaces and a slash, and serialized text must match them
		/// exactly.
		/// </summary>
		[XmlEnum("Embedded / Co-Existing")]
		Embedded, 

		[XmlEnum("Virtual Directory")]
		VirtualDirectory,

		Cloud,

		/// <summary> The service runs on the customer's own servers. </summary>
		OnPremise,

		Distributed
	}
}
