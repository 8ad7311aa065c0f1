/*
 * Builds and renders the status bar above a page section: publish warnings, permission and lock
 * notices, snapshot and draft markers, and configuration forwarding state. A
 * PageSectionInfoBarSettings is built by one factory per screen type. PageSectionInfoBar.Render
 * passes it to GetInfoBarMessages, which yields (group, state, writer action) tuples in a fixed
 * order. Render then groups these into one div per group key, with a span per message, inside an
 * outer container div. The text is written only when the elements are rendered, because each
 * message carries a deferred writer callback.
 */
using Renlerio.Common;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Security;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Features;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common.UI.Components;
using Renlerio.MPC.Common.Web;

using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{

	#region Info bar settings object

	/// <summary>
	/// Immutable flags for one info bar. The constructor is private, so instances come only from
	/// the factories below, and every flag a factory does not set stays false or null.
	/// </summary>
	public class PageSectionInfoBarSettings
	{

		#region Private c'tor

		private PageSectionInfoBarSettings()
		{

		}

		#endregion

		#region Factory

		/// <summary>
		/// A missing model identifier counts as publish required, and a price list can only be
		/// unresolved when an identifier is given. Draft and locked are read as integer attributes
		/// that default to 0, so only an exact value of 1 sets them. A user lock counts only when
		/// it is held by someone other than the current user.
		/// </summary>
		public static PageSectionInfoBarSettings ForLineItemScreen(LineItemOption opt, PriceListModelIdentifier modelIdentifier, System.Xml.XPath.XPathNavigator nav)
		{

			PageSectionInfoBarSettings settings = new PageSectionInfoBarSettings
			{
				IsLineItemScreen = true,
				IsPublishRequired = modelIdentifier == PriceListModelIdentifier.Unspecified || MasterCacheUtil.GetPublishSetInfo(modelIdentifier).PublishRequired,
				HasUnresolvedPriceList = modelIdentifier != PriceListModelIdentifier.Unspecified && modelIdentifier.PriceList.IsUnresolved,
				SnapshotExists = opt.SnapshotDate != null,
				IsConfigDraft = Renlerio.Core.Utility.Xml.XmlCommon.GetAttributeValue(nav, "isdraft", 0) == 1,
				IsConfigLocked = Renlerio.Core.Utility.Xml.XmlCommon.GetAttributeValue(nav, "islocked", 0) == 1,
				IsHostUserLocked = opt.HostConfigState.IsLocked && !opt.HostConfigState.IsCurrentUser,
				IsConfigUserLocked = opt.ConfigState.IsLocked && !opt.ConfigState.IsCurrentUser,
				ConfigUserLockedByUserId = opt.ConfigState.UserId,
				ConfigUserLockedByUserName = opt.ConfigState.UserName,
				ConfigurationForwardState = Renlerio.Core.Utility.Xml.XmlCommon.GetAttributeValue(nav, "forwardstate")
			};

			return settings;
		}

		/// <summary>
		/// Series screens leave IsLineItemScreen false, so none of the line-item messages can
		/// appear.
		/// </summary>
		public static PageSectionInfoBarSettings ForSeriesScreen(bool publishRequired, bool hasConsolidatedPublishSets)
		{

			PageSectionInfoBarSettings settings = new PageSectionInfoBarSettings
			{
				IsPublishRequired = publishRequired,
				HasConsolidatedPublishSets = hasConsolidatedPublishSets,
			};

			return settings;
		}

		/// <summary>
		/// Model screens carry only the publish flag.
		/// </summary>
		public static PageSectionInfoBarSettings ForModelScreen(bool publishRequired)
		{

			PageSectionInfoBarSettings settings = new PageSectionInfoBarSettings
			{
				IsPublishRequired = publishRequired
			};

			return settings;
		}

		#endregion

		#region Properties

		public bool IsLineItemScreen { get; private set; }

		public bool IsPublishRequired { get; private set; }
		public bool HasUnresolvedPriceList { get; private set; }
		public bool HasConsolidatedPublishSets { get; private set; }

		public bool IsConfigDraft { get; private set; }
		public bool IsConfigLocked { get; private set; }
		public bool IsHostUserLocked { get; private set; }
		public bool IsConfigUserLocked { get; private set; }

		public string ConfigUserLockedByUserId { get; private set; }
		public string ConfigUserLockedByUserName { get; private set; }

		public bool SnapshotExists { get; private set; }

		public string ConfigurationForwardState { get; private set; }

		#endregion

	}

	#endregion

	/// <summary>
	/// Helper tooling for rendering page section's info bars.
	/// </summary>
	public static class PageSectionInfoBar
	{

		public static void Render(HtmlTextWriter writer, PageSectionInfoBarSettings settings, UserAccess globalAccess, UserAccess itemAccess = null, LineItemOption option = null)
		{

			// Without item-level access, the global access is used for both checks, so the
			// cannot-save warning never fires.
			itemAccess ??= globalAccess;

			// LINQ GroupBy emits groups in the order their keys first appear, so the yield order
			// in GetInfoBarMessages also decides group order.
			var messageGroups = GetInfoBarMessages(settings, globalAccess, itemAccess, option)
				.GroupBy(
					(message) => message.group,
					(message) => message)
				.Select((messageGroup) =>
				{

					// Track the most recent severity across this group of messages
					string lastMessageState = null;

					// The state attribute is given as a lambda over lastMessageState, so it reads
					// the variable when evaluated rather than now, and the loop below assigns it.
					// After the loop it holds the last message's state: for a draft notice after a
					// lock notice, "draft".
					var group = "div".AsHtmlElement()
						.Having("class".AsAttribute("xIB"))
						.Having("data-message-group".AsAttribute(messageGroup.Key))
						.Having("data-message-state".AsAttribute()
							.WithValue(() => lastMessageState).UnlessNoValues())
						.UnlessMissing(ElementCollectionSelection.Content);

					// The group element of the tuple is discarded because it is already the
					// grouping key.
					foreach ((_, var state, var emitContent) in messageGroup)
					{

						group.WithContent("span".AsHtmlElement()
							.Having("data-message-state".AsAttribute(state))
							.WithPureContent(emitContent));

						lastMessageState = state;

					}

					return group;

				});

			writer.RenderElement("div".AsHtmlElement()
				.Having("class".AsAttribute("xIB-group"))
				.WithAllContent(messageGroups)
				.UnlessMissing(ElementCollectionSelection.Content)
			);

		}

		/// <summary>
		/// A lazy iterator whose yield order fixes message order. The lambdas capture strings,
		/// settings, itemAccess and option, so they are used only when content is written.
		/// </summary>
		private static IEnumerable<(string group, string state, System.Action<System.IO.TextWriter> emitContent)> GetInfoBarMessages(
			PageSectionInfoBarSettings settings,
			UserAccess globalAccess,
			UserAccess itemAccess,
			LineItemOption option)
		{

			var strings = StringCache.GetStrings();

			// publishing

			if (settings.IsPublishRequired)
			{
				if (settings.HasConsolidatedPublishSets)
				{
					yield return ("warn", null, (writer) => { writer.Write(strings["GEN_MSG_GENPUBREQUIRED"]); });
				}
				else
				{
					yield return ("warn", null, (writer) => { writer.Write(strings["GEN_MSG_PUBREQUIRED"]); });
				}
			}

			// warn if they don't have permission to save

			if (settings.IsLineItemScreen && globalAccess.CanSave() && !itemAccess.CanSave())
			{
				// The item access Reason is shown when present, otherwise a generic
				// cannot-configure string.
				yield return ("warn", null, (writer) => { writer.Write(itemAccess.Reason ?? strings["GEN_WRN_CANNOTCONFIGURE"]); });
			}

			// Link option's price list

			if (settings.HasUnresolvedPriceList)
			{
				yield return ("warn", null, (writer) => { writer.Write(strings["GEN_MSG_LINOPRICELIST"]); });
			}

			// line item settings
			if (settings.IsLineItemScreen)
			{

				// snapshot

				if (settings.SnapshotExists)
				{
					// This reads option.ClientId, so the line-item screen must pass a non-null
					// option when a snapshot exists.
					yield return ("snap", null, (writer) =>
					{

						writer.Write(strings["GEN_MSG_SNAPSHOT"]);
						writer.RenderElement("a".AsHtmlElement()
							.Having("id".AsAttribute("C" + option.ClientId + ":LNK"))
							.Having("class".AsAttribute("xIBLink"))
							.Having("onclick".AsAttribute("return expDiscardSnapshot(event)"))
							.WithContent(strings["BT_SS_DS"]));

					});
				}

				// has the configuration of this line item been rendered but not accessible because no permissions?

				if (UserState.Get(true).CompatEngineGraph.IsAddOnlyMode)
				{
					yield return ("warn", null, (writer) => { writer.Write(strings["GEN_MSG_CANNOTVIEWCONFIG"]); });
				}

				// lock states

				if (settings.IsConfigLocked)
				{
					yield return ("warn", "locked", (writer) => { writer.Write(strings["GEN_WRN_LOCKED"]); });
				}

				// The per-user lock notice is suppressed whenever the host configuration is locked
				// by another user.
				if (!settings.IsHostUserLocked && settings.IsConfigUserLocked)
				{
					if (string.IsNullOrEmpty(settings.ConfigUserLockedByUserName))
					{
						string userIdNoDomain = settings.ConfigUserLockedByUserId?.Split('\\').Last();
						yield return ("warn", "locked", (writer) => { writer.Write(string.Format(strings["GEN_WRN_LOCKEDBYOTHER"], userIdNoDomain)); });
					}
					else
					{
						yield return ("warn", "locked", (writer) => { writer.Write(string.Format(strings["GEN_WRN_LOCKEDBY"], settings.ConfigUserLockedByUserName)); });
					}
				}

				// draft

				if (settings.IsConfigDraft)
				{
					yield return ("warn", "draft", (writer) => { writer.Write(strings["GEN_WRN_DRAFT"]); });
				}

				// configuration forwarding

				if (!string.IsNullOrEmpty(settings.ConfigurationForwardState) || ExpSettings.Site.CPQ.ConfigurationForwarding.Policy != ForwardingPolicy.NoPolicy)
				{
					// This appears either when a forward state exists or when any forwarding
					// policy is configured. The state becomes the message state, and int.Parse
					// throws if option.Id is not numeric.
					yield return ("forwarding", settings.ConfigurationForwardState,
						ConfigurationForwardingFeature.GenerateLineItemScreenIndicator(settings.ConfigurationForwardState, int.Parse(option.Id)));
				}

			}

		}

	}

}
