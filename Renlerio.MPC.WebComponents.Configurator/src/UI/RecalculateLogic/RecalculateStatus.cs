/*
 * Lists four outcomes with implicit values 0 to 3, from Exception as 0 to Prompt as 3.
 */
namespace Renlerio.MPC.WebComponents.Configurator.UI.RecalculateLogic
{
	public enum RecalculateStatus
	{
		Exception,
		Failure,
		Success,
		Prompt
	}
}
