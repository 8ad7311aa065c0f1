namespace Renlerio.Common.Security
{
	/// <summary>
	/// Represents the different levels of defined access to some resource or object.
	/// </summary>
	public enum AccessLevel
	{
		/// <summary>
		/// No access is granted at all.
		/// </summary>
		None = 0,
		/// <summary>
		/// Full control over permissions and object contents is granted.
		/// </summary>
		FullControl = 3,
		/// <summary>
		/// Read only access is granted.
		/// </summary>
		ReadOnly = 1,
		/// <summary>
		/// Trial access is granted.
		/// </summary>
		Trial = 2,
		Administrator = FullControl,
		Configurator = 4,
		Full = FullControl,
		FullAccess = FullControl,
		Edit = Trial,
		Update = Trial
	}
}
