using Renlerio.MPC.Common.Web;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls.ChildConfig
{
	/// <summary>
	/// Control options for an action.
	/// </summary>
	internal class ChildControlActionStyle
	{
		public ChildControlActionStyle(string actionId, bool isVisible, bool hasSeparator, bool isMenuItem, string text)
		{
			ActionId = actionId;
			IsVisible = isVisible;
			HasSeparator = hasSeparator;
			IsMenuItem = isMenuItem;
			Text = text;
		}

		#region Properties

		/// <summary>
		/// ID for the action.
		/// </summary>
		public string ActionId { get; private set; }

		/// <summary>
		/// If true, the menu/link is visible.
		/// </summary>
		public bool IsVisible { get; set; }

		/// <summary>
		/// If true, a separator will be shown adjacent to the link or menu.
		/// </summary>
		public bool HasSeparator { get; private set; }

		/// <summary>
		/// If true, it is shown on a menu rather than a link to the page.
		/// </summary>
		public bool IsMenuItem { get; private set; }

		/// <summary>
		/// The text to display for the menu or link.
		/// </summary>
		/// <remarks>
		/// If the text value has a prefix of ':', then it is a language key and
		/// will be resolved to its language specific value.
		/// </remarks>
		public string Text { get; set; }

		#endregion

		/// <summary>
		/// Gets the <see cref="Text"/> value to use when writing it to the client.
		/// </summary>
		public string GetClientText()
		{
			// A null text or one without the ':' prefix is returned unchanged.
			if (this.Text == null || !this.Text.StartsWith(":")) return this.Text;

			StringCacheEntry lang = StringCache.GetStrings();
			// Drops the ':' so the rest is looked up as a language key, e.g. ":CTL_OPT_CFG_FIX"
			// looks up "CTL_OPT_CFG_FIX".
			return lang[this.Text.Substring(1)];
		}
	}
}
