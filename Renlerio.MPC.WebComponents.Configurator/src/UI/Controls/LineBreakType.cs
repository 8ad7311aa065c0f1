namespace Renlerio.MPC.Common.Web.Controls
{
	/// <summary>
	/// Breaks a flow layout may put before a property, stored by name in the layout XML.
	/// </summary>
	public enum LineBreakType
	{
		None,
		Column,
		Row,
		Tab,
		Separator
	}

	/// <summary>
	/// Thickness of a separator break, stored by name in the layout XML (One is 1px, Two 2px, Three 3px).
	/// </summary>
	public enum LineBreakThickness
	{
		One,
		Two,
		Three
	}
}
