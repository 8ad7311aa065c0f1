namespace Renlerio.Common.Identity
{
	/// <summary> Specifies the provider of the SSO authentication method. </summary>
	/// <remarks>
	/// ActiveDirectory implies that the user name was validated against an ActiveDirectory service, and Windowslive.ID
	/// implies that the user name was validated against Windows Live.ID.
	/// </remarks>
	public enum RenlerioUserIdentifierType
	{
		/// <summary>
		/// Active Directory service
		/// </summary>
		ActiveDirectory, 
		
		/// <summary>
		/// Windows Live ID service
		/// </summary>
		WindowsLiveID, 

		/// <summary>
		/// MS Online Service ID
		/// </summary>
		MicrosoftOnlineID,

        /// <summary>
        /// User unique identifer gnerated by SSO services
        /// </summary>
        Generic
	}
}
