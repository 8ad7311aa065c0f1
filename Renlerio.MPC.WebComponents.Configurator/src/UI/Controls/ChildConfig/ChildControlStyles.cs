using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Common.Configuration;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Utility;
using Renlerio.MPC.Common.Web;
using System.Xml.Linq;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls.ChildConfig
{
	/// <summary>
	/// Provides style information for the management links shown under child option configuration controls.
	/// </summary>
	/// <remarks>
	/// Static text labels for actions are sometimes prefixed with ':' (without quotes). In mpc, this denotes that the
	/// specified text is a language key, and thus, should be resolved via the mpc language system.
	/// </remarks>
	internal class ChildControlStyles
	{
		//--------------------------------------------------------------------------------------------------------------
		/// <summary>
		/// The ids for the various actions that can be performed on a child configuration.
		/// </summary>
		/// <remarks>
		/// These are html 'id' safe, because they are used within an html defintion.
		/// </remarks>
		private const string ActionId_Configure = "$configure";
		/// <summary>
		/// The new, edit, view and error ids only select label text for the configure link; they
		/// never become action styles of their own.
		/// </summary>
		private const string ActionId_New = "$new";				// Only used internally for the new/edit/view 'configure' action link.
		private const string ActionId_Edit = "$edit";			// Only used internally for the new/edit/view 'configure' action link.
		private const string ActionId_View = "$view";			// Only used internally for the new/edit/view 'configure' action link.
		private const string ActionId_QuickView = "$qv";
		private const string ActionId_Import = "$import";
		private const string ActionId_BomView = "$bv";
		private const string ActionId_Fix = "$fix";
		private const string ActionId_Delete = "$delete";
		private const string ActionId_More = "$more";
		private const string ActionId_Error = "$error";			// Only used internally for the error label on the configure link.

		private const string Default_NewText = ":CTL_OPT_CFG_NEW";
		private const string Default_EditText = ":CTL_OPT_CFG_EDIT";
		private const string Default_ViewText = ":CTL_OTP_CFG_VIEW";
		private const string Default_MoreText = ":CTL_OPT_CFG_MORE";
		private const string Default_DeleteText = ":CTL_OPT_CFG_DELETE";
		private const string Default_QuickViewText = ":CTL_OPT_CFG_QUICKVIEW";
		private const string Default_ImportText = ":CTL_OPT_CFG_IMPORT";
		private const string Default_BomViewText = ":CTL_OPT_CFG_BOMVIEW";
		private const string Default_FixText = ":CTL_OPT_CFG_FIX";
		private const string Default_ErrorText = ":CTL_OPT_CFG_ERROR";

		/// <summary>
		/// Lists the actions that always get a style; Configure's null text is replaced by the new,
		/// edit or view text for the state.
		/// </summary>
		private readonly Dictionary<string, string> _dictDefaultActionText =
		new Dictionary<string, string>
		{
			{ ActionId_Configure, null},						// Default text is managed separately
			{ ActionId_Import, Default_ImportText },
			{ ActionId_QuickView, Default_QuickViewText },
			{ ActionId_BomView, Default_BomViewText },
			{ ActionId_Fix, Default_FixText },
			{ ActionId_Delete, Default_DeleteText },
			{ ActionId_More, Default_MoreText }
		};

		private readonly CaseInsensitiveDictionary<ChildControlActionStyle> _actionStyles = new CaseInsensitiveDictionary<ChildControlActionStyle>();

		//--------------------------------------------------------------------------------------------------------------
		private ChildControlStyles(string base64SettingsXml)
		{
			initStyles(base64SettingsXml);
		}

		/// <summary>
		/// Each action property is set from the parsed styles; initRequiredSettings guarantees all
		/// seven exist, so later member access cannot hit null.
		/// </summary>
		public static ChildControlStyles Build(string base64SettingsXml)
		{
			ChildControlStyles styles = new ChildControlStyles(base64SettingsXml);
			styles.ConfigureActionStyle = styles.getStyle(ChildControlStyles.ActionId_Configure);
			styles.QuickViewActionStyle = styles.getStyle(ChildControlStyles.ActionId_QuickView);
			styles.ImportActionStyle = styles.getStyle(ChildControlStyles.ActionId_Import);
			styles.BomViewActionStyle = styles.getStyle(ChildControlStyles.ActionId_BomView);
			styles.FixActionStyle = styles.getStyle(ChildControlStyles.ActionId_Fix);
			styles.DeleteActionStyle = styles.getStyle(ChildControlStyles.ActionId_Delete);
			styles.MoreActionStyle = styles.getStyle(ChildControlStyles.ActionId_More);

			// If the enterprise config does not enable the import of lpq files, then we do not show the import action.
			if (!ExpSettings.Site.CPQ.EnableConfigImport) styles.ImportActionStyle.IsVisible = false;

			// Runs after the import override; fills only null texts, so an empty label from XML
			// stays empty.
			setTextDefaults(styles);
			return styles;
		}

		private static void setTextDefaults(ChildControlStyles styles)
		{
			if (styles.QuickViewActionStyle.Text == null) styles.QuickViewActionStyle.Text = Default_QuickViewText;
			if (styles.ImportActionStyle.Text == null) styles.ImportActionStyle.Text = Default_ImportText;
			if (styles.BomViewActionStyle.Text == null) styles.BomViewActionStyle.Text = Default_BomViewText;
			if (styles.FixActionStyle.Text == null) styles.FixActionStyle.Text = Default_FixText;
			if (styles.DeleteActionStyle.Text == null) styles.DeleteActionStyle.Text = Default_DeleteText;
			if (styles.MoreActionStyle.Text == null) styles.MoreActionStyle.Text = Default_MoreText;
		}

		#region Properties

		/// <summary>
		/// Get 'New' link text
		/// </summary>
		public string NewText { get; private set; }

		/// <summary>
		/// Get 'Edit' link text
		/// </summary>
		public string EditText { get; private set; }

		/// <summary>
		/// Get 'View' link text
		/// </summary>
		public string ViewText { get; private set; }

		/// <summary>
		/// Get 'Error' link text
		/// </summary>
		public string ErrorText { get; private set; }

		/// <summary>
		/// Configure action control styles.
		/// </summary>
		public ChildControlActionStyle ConfigureActionStyle { get; private set; }

		/// <summary>
		/// QuickView action control styles.
		/// </summary>
		public ChildControlActionStyle QuickViewActionStyle { get; private set; }

		/// <summary>
		/// Import action control styles.
		/// </summary>
		public ChildControlActionStyle ImportActionStyle { get; private set; }

		/// <summary>
		/// BomView action control styles.
		/// </summary>
		public ChildControlActionStyle BomViewActionStyle { get; private set; }

		/// <summary>
		/// Fix action control styles.
		/// </summary>
		public ChildControlActionStyle FixActionStyle { get; private set; }

		/// <summary>
		/// Delete action control styles.
		/// </summary>
		public ChildControlActionStyle DeleteActionStyle { get; private set; }

		/// <summary>
		/// More action control styles.
		/// </summary>
		public ChildControlActionStyle MoreActionStyle { get; private set; }

		/// <summary>
		/// Gets the style for an action.
		/// </summary>
		/// <param name="actionId">The action id to get the syles for.</param>
		/// <returns>A <see cref="ChildControlActionStyle"/> value.</returns>
		public ChildControlActionStyle this[string actionId] => getStyle(actionId);

		/// <summary>
		/// Gets the final set of links using the style information.
		/// </summary>
		/// <param name="optionClientId">The option clientId for the child.</param>
		/// <param name="displayStates">The display state of the item / array[i] - or the whole array.</param>
		public ChildControlLinkSet GetChildConfigLinks(string optionClientId, ButtonAppearance appearance, ChildConfigurationState state, ChildControlDisplayStates displayStates)
		{
			// Figure which menu flag to set for optimal rendering
			var childControlLinkSet = new ChildControlLinkSet(
				MoreActionStyle.IsVisible == false || _actionStyles.Values.Count(a => a.IsMenuItem) <= 0);

			// No links are show when the 'option setup'-state is valid.
			if (state == ChildConfigurationState.None)
			{
				// With state None, the set comes back with no links and the menu hidden.
				childControlLinkSet.IsMenuHidden = true;
				return childControlLinkSet;
			}

			foreach (ChildControlActionStyle style in _actionStyles.Values)
			{
				// Iteration follows the dictionary's order, which is XML order followed by any
				// defaults added afterwards.
				if (style.IsVisible == false) continue;

				string linkText = style.GetClientText();

				// Override the text for Configure links.
				if (style == ConfigureActionStyle)
				{
					// Configure always shows the new, edit or view text for the state, never its
					// own label.
					linkText = GetConfigureLinkText(state);
				}

				if (style == DeleteActionStyle || style == FixActionStyle)
				{
					// Read-only children never get delete or fix links.
					if (state == ChildConfigurationState.ReadOnly) continue;
				}

				ChildControlLink link = new ChildControlLink(optionClientId, linkText, getCommandType(style.ActionId), style.HasSeparator, displayStates, appearance);

				// More is never added to the menu; it goes to the page links only when the menu is
				// shown.
				if (style.IsMenuItem && style != MoreActionStyle)
				{
					childControlLinkSet.MenuLinks.Add(link);
				}
				else if (style != MoreActionStyle)
				{
					childControlLinkSet.PageLinks.Add(link);
				}
				else if (!childControlLinkSet.IsMenuHidden)
				{
					// When the menu should be shown, do not put the More in the page links.
					childControlLinkSet.PageLinks.Add(link);
				}
			}

			// If there is a menu, we have to decide how to show the 'More' control.
			// If the only menu item is disabled, then we just show the More option on its own.
			if (childControlLinkSet.PageLinks.Any(pl => pl.CommandType == ChildControlLink.ChildCommand.More) == true)
			{
				// If every menu item has display state X, More takes X too, since it would open an
				// empty menu; All is true for an empty menu as well.
				if (childControlLinkSet.MenuLinks.All(ml => ml.DisplayState == DisplayStateFormulaResult.X))
				{
					childControlLinkSet.PageLinks.First(pl => pl.CommandType == ChildControlLink.ChildCommand.More).DisplayState = DisplayStateFormulaResult.X;
				}
			}

			return childControlLinkSet;
		}

		public class ChildControlLinkSet
		{
			public ChildControlLinkSet(bool isMenuHidden)
			{
				IsMenuHidden = isMenuHidden;
				PageLinks = new List<ChildControlLink>();
				MenuLinks = new List<ChildControlLink>();
			}

			public bool IsMenuHidden { get; set; }
			public List<ChildControlLink> PageLinks { get; }
			public List<ChildControlLink> MenuLinks { get; }
		}

		private ChildControlLink.ChildCommand getCommandType(string actionId)
		{
			switch (actionId)
			{
				case ChildControlStyles.ActionId_Configure: return ChildControlLink.ChildCommand.Configure;
				case ChildControlStyles.ActionId_QuickView: return ChildControlLink.ChildCommand.QuickView;
				case ChildControlStyles.ActionId_Import: return ChildControlLink.ChildCommand.Import;
				case ChildControlStyles.ActionId_BomView: return ChildControlLink.ChildCommand.BomView;
				case ChildControlStyles.ActionId_Fix: return ChildControlLink.ChildCommand.Fix;
				case ChildControlStyles.ActionId_Delete: return ChildControlLink.ChildCommand.Delete;
				case ChildControlStyles.ActionId_More: return ChildControlLink.ChildCommand.More;
				default: return ChildControlLink.ChildCommand.Custom;
			}
		}

		/// <summary>
		/// Gets the Configure link text from the state.
		/// </summary>
		public string GetConfigureLinkText(ChildConfigurationState state)
		{
			// ReadOnly is checked before Existing, so an existing read-only child shows view text.
			if (state == ChildConfigurationState.None) return string.Empty;
			if (state.HasFlag(ChildConfigurationState.ReadOnly)) return this.getClientText(this.ViewText);
			if (state.HasFlag(ChildConfigurationState.Existing)) return this.getClientText(this.EditText);
			return this.getClientText(this.NewText);
		}

		#endregion

		/// <summary>
		/// Gets the style for the action, if it exists.
		/// </summary>
		/// <returns>A style with the defined settings (if any), or null.</returns>
		private ChildControlActionStyle getStyle(string actionId)
		{
			// Returns null for an unknown id instead of throwing.
			if (!_actionStyles.TryGetValue(actionId, out ChildControlActionStyle style)) return null;
			return style;
		}

		private void initDefaultSettings()
		{
			initRequiredSettings(defaultVisible: true);
			initConfigureLinkText(null);
		}

		private void initRequiredSettings(bool defaultVisible)
		{
			foreach (var pair in this._dictDefaultActionText)
			{
				// The *only* ones that come in predefined and 'missing', are the ones with default actions, we must show them
				if (this._actionStyles.ContainsKey(pair.Key) == false)
				{
					// From XML, missing actions are added hidden; with no settings they are added
					// visible.
					var store = new ChildControlActionStyle(actionId: pair.Key, isVisible: defaultVisible, hasSeparator: false, isMenuItem: false, text: pair.Value);
					this._actionStyles.Add(pair.Key, store);
				}
			}
		}

		private void initStyles(string base64SettingsXml)
		{
			// If the settings are blank or don't exist, then we en up with the default values.
			if (string.IsNullOrWhiteSpace(base64SettingsXml))
			{
				// No settings gives every default action visible with default texts.
				this.initDefaultSettings();
				return;
			}

			// Otherwise, we load up the settings xml and create each of our action styles from the XML.
			XElement root = null;
			try
			{
				var xml = base64SettingsXml.Base64Decode();
				root = XElement.Parse(xml);
			}
			catch
			{
				// Parse failures are swallowed; root stays null, so the check below applies the
				// defaults again and returns.
				this.initDefaultSettings();
			}

			// If we could not load the XML for any reason, we revert to defaults
			if (root == null)
			{
				this.initDefaultSettings();
				return;
			}

			// A missing "display" element gives no actions, and a missing "labels" element gives
			// no labels.
			var display = root.Element("display")?.Elements("action") ?? Enumerable.Empty<XElement>();
			var labels = root.Element("labels")?.Elements("label").ToArray();

			foreach (var action in display)
			{
				ChildControlActionStyle store = this.getActionStyle(action, labels);
				// A duplicate action id in the XML makes Add throw.
				this._actionStyles.Add(store.ActionId, store);
			}

			this.initConfigureLinkText(labels);
			this.initRequiredSettings(defaultVisible: false);
		}

		/// <summary>
		/// Loads the configure text defaults and then overrides them with any settings from XML.
		/// </summary>
		private void initConfigureLinkText(XElement[] labelElems)
		{
			var label = ChildControlStyles.getLabelElementById(ChildControlStyles.ActionId_New, labelElems);
			this.NewText = label == null ? Default_NewText : this.getAttributeValue(label.Attribute("text"), defaultValue: Default_NewText);

			label = ChildControlStyles.getLabelElementById(ChildControlStyles.ActionId_Edit, labelElems);
			this.EditText = label == null ? Default_EditText : this.getAttributeValue(label.Attribute("text"), defaultValue: Default_EditText);

			label = ChildControlStyles.getLabelElementById(ChildControlStyles.ActionId_View, labelElems);
			this.ViewText = label == null ? Default_ViewText : this.getAttributeValue(label.Attribute("text"), defaultValue: Default_ViewText);

			label = ChildControlStyles.getLabelElementById(ChildControlStyles.ActionId_Error, labelElems);
			this.ErrorText = label == null ? Default_ErrorText : this.getAttributeValue(label.Attribute("text"), defaultValue: Default_ErrorText);
		}

		private ChildControlActionStyle getActionStyle(XElement action, XElement[] labelElems)
		{
			// A missing id becomes an empty string, which maps to the Custom command.
			string actionId = this.getAttributeValue(action.Attribute("id"), string.Empty);
			bool isVisible = this.getAttributeValue(action.Attribute("visible"), true);
			bool hasSep = this.getAttributeValue(action.Attribute("sep"), false);
			bool isMenu = this.getAttributeValue(action.Attribute("isMenu"), false);

			string text = null;
			XElement labelElem = ChildControlStyles.getLabelElementById(actionId, labelElems);
			// A label with an empty or missing text gives an empty string rather than null, so the
			// default text is not applied.
			if (labelElem != null) text = this.getAttributeValue(labelElem.Attribute("text"), string.Empty);

			return new ChildControlActionStyle(actionId, isVisible, hasSep, isMenu, text);
		}

		private static XElement getLabelElementById(string actionId, XElement[] labelElems)
		{
			if (labelElems == null || labelElems.Length == 0) return null;
			// Ids match through IsEqualTo; each label needs an id attribute or .Value throws.
			return labelElems.FirstOrDefault(l => actionId.IsEqualTo(l.Attribute("id").Value));
		}

		private T getAttributeValue<T>(XAttribute attribute, T defaultValue = default(T))
		{
			if (attribute == null) return defaultValue;

			string attrVal = attribute.Value;
			if (string.IsNullOrEmpty(attrVal)) return defaultValue;

			// Converts with the current culture; text that does not convert to T throws rather
			// than returning the default.
			T val = (T)Convert.ChangeType(attrVal, typeof(T));
			return val;
		}

		private string getClientText(string text)
		{
			if (text == null || !text.StartsWith(":")) return text;

			StringCacheEntry lang = StringCache.GetStrings();
			return lang[text.Substring(1)];
		}
	}
}
