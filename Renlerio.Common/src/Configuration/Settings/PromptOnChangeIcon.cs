/*
 * Prompt icons; Auto is zero and so the default.
 */
namespace Renlerio.Common.Configuration.Settings
{
	public enum PromptOnChangeIcon
	{
		Auto = 0,
		Info = 1,
		Warning = 2,
		Question = 3
	}
}
