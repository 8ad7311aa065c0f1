namespace Renlerio.Common.Configuration.Settings
{
	public enum ReadOnlyLoadBehavior
	{
		/// <summary>
		/// Default is 0; EvaluateAll and DoNotLoadRules are the alternatives.
		/// </summary>
		Default = 0,
		EvaluateAll = 1,
		DoNotLoadRules = 2
	}
}
