namespace Renlerio.Common.Configurator
{
	/// <summary>
	/// Each value matches the tens digit of the SecurableTypeId members for that system. For
	/// example, Windows 2 pairs with WindowsUser 20.
	/// </summary>
	public enum SecurableSystemTypeId
	{
		/// <summary> 
		/// Securable system Renlerio-owned and internally constructed
		/// </summary> 
		Internal	= 0,

		/// <summary> 
		/// Securable system owned and constructed by custom development
		/// </summary> 
		Custom		= 1,

		/// <summary> 
		/// Windows host system, including local, machine workgroup, or domain system
		/// </summary> 
		Windows		= 2,

		/// <summary> 
		/// MS CRM host system
		/// </summary> 
		MSCrm		= 3,
	}
}
