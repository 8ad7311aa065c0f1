namespace Renlerio.TableDesigner.Support.PropertyDefaults.Model
{
	/// <summary>
	/// The stored Overridable number of a category property as the defaults editor reads it: Yes is
	/// the plain "user may override" value (OverrideFlags.Overridable); anything else is not Yes.
	/// </summary>
	public enum PropertyOverridable
	{
		No = 0,
		Yes = 1
	}
}
