namespace Renlerio.MPC.Common.Rules
{
	/// <summary>
	/// How a rule premise token is shown in the rule analyzer: the raw token ("S:optionId"), the
	/// id to show, its description and, for an option, its category.
	/// </summary>
	public sealed class RuleTokenDisplayInfo
	{
		public string RawText { get; set; }
		public string DisplayId { get; set; }
		public string Description { get; set; }
		public string CatId { get; set; }
	}
}
