namespace Renlerio.Common.Configuration.Settings
{
	public enum ReadOnlyLoadBehavior
	{
		/// <summary>
		/// Default is 0, and EvaluateAll is the only alternative.
		/// </summary>
		Default = 0,
		EvaluateAll = 1
	}
}
