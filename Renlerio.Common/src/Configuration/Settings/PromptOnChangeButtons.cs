/*
 * Prompt button sets; OK is zero and so the default.
 */
namespace Renlerio.Common.Configuration.Settings
{
	public enum PromptOnChangeButtons
	{
		OK = 0,
		OKCancel = 1,
		YesNo = 2
	}
}
