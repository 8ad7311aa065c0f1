namespace Renlerio.Common.Configuration.Settings
{
	public enum ModelChangeBehavior
	{
		/// <summary>
		/// Default (0) is distinct from the four explicit behaviors.
		/// </summary>
		Default = 0,
		Restart = 1,
		Preserve = 2,
		Prompt = 3,
		Disallow = 4,
		IgnoreIfPossible = 5,
		SeriesModelList = 6,
		SeriesModelListDefaultOnly = 7,
		RepresentativeNoChoice = 8,
		NotSet = Default,
		/// <summary>
		/// No behavior chosen (an integrator that does not override it): the same as Default.
		/// </summary>
		None = Default
	}
}
