namespace Renlerio.Common.Configurator
{
	/// <summary> 
	/// Defines types of series model constraints.
	/// </summary>
	public enum SeriesModelConstraintType
	{
		/// <summary> 
		/// Only members of the series provided are allowed to be in the model.  
		/// This is an exclusive list.
		/// </summary> 
		Allow,

		/// <summary> 
		/// Only members not of the series provided are allowed to be in the model.  
		/// This is an exclusive list.
		/// </summary> 
		Deny,

		/// <summary> 
		/// Result of multiple constraints where some are allow constraints and some are deny constraints.
		/// </summary> 
		Mixed
	}
}
