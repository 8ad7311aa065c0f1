/*
 * An attribute holding the message, buttons and icon of a prompt for a changed property value.
 */
namespace Renlerio.Common.Configuration.Settings
{
	public class PromptOnChangeAttribute : MetadataAttributeBase
	{
		public PromptOnChangeAttribute(string message, PromptOnChangeButtons buttons, PromptOnChangeIcon icon = PromptOnChangeIcon.Auto)
		{
			Message = message;
			Buttons = buttons;
			Icon = icon;
		}

		public string Message { get; }

		public PromptOnChangeButtons Buttons { get; }

		public PromptOnChangeIcon Icon { get; }

		/// <summary>
		/// The base rule prompts on every change. Derived attributes override this to prompt only
		/// for some value pairs.
		/// </summary>
		public virtual bool CheckShowPrompt(string oldValue, string newValue)
		{
			return true;
		}
	}
}
