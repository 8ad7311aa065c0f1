/*
 * Turns the rule engine's pending messages into HTML inside a web Panel. Callers pull messages
 * through EnumMessages or its category and option wrappers, which first have the CompatEngine
 * build its message set and then flag each yielded message as displayed. RenderMessages ranks
 * message types from the site's MessageDialog settings, drops hidden types, groups the rest by
 * type and binds each group to a styled repeater. A nested template writes one list row per
 * message. It reads the same settings to decide whether option and rule ids prefix the text, and
 * takes header and default texts from the string cache by key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Web;
using Renlerio.MPC.Common.Rules;
using Renlerio.MPC.WebComponents.Configurator.UI.Controls;
using Renlerio.Common.Web;
using Renlerio.Common.Web.Controls;
using Renlerio.Core.Utility;
using Renlerio.Common.Configuration.Settings;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
    public static class MessageHelper
    {
        /// <summary>
        /// Used to indicate that we wish to get all messages from the server (category 0).
        /// </summary>
        public const string AllCategories = "0";

        /// <summary>
        /// Maps one configured setting to the message types it covers. Suggest covers both
        /// suggestion types, always SuggestAdd before SuggestRemove. A setting not listed here yields
        /// nothing, so it adds no priority or order entry.
        /// </summary>
        private static IEnumerable<UIMessageType> convertMessageType(MessageSettingType messageSettingType)
        {
            switch (messageSettingType)
            {
                case MessageSettingType.Error:
                    yield return UIMessageType.Error;
                    break;
                case MessageSettingType.Add:
                    yield return UIMessageType.Add;
                    break;
                case MessageSettingType.Delete:
                    yield return UIMessageType.Delete;
                    break;
                case MessageSettingType.Exclude:
                    yield return UIMessageType.Exclude;
                    break;
                case MessageSettingType.Require:
                    yield return UIMessageType.Require;
                    break;
                case MessageSettingType.General:
                    yield return UIMessageType.General;
                    break;
                case MessageSettingType.Suggest:
                    yield return UIMessageType.SuggestAdd;
                    yield return UIMessageType.SuggestRemove;
                    break;
                case MessageSettingType.PropValueAssign:
                    yield return UIMessageType.SetPropValue;
                    break;
                case MessageSettingType.DeadLock:
                    yield return UIMessageType.Deadlock;
                    break;
            }
        }

        /// <summary>
        /// Returns list of UIMessageType in the default priority order.
        /// </summary>
        internal static IEnumerable<UIMessageType> EnumMessageTypes()
        {
            // Fixed sequence with ParseError first, then the rule outcomes, and DeferredRule and
            // SetPropValue after the two suggestion types.
            yield return UIMessageType.ParseError;
            yield return UIMessageType.Add;
            yield return UIMessageType.Delete;
            yield return UIMessageType.Exclude;
            yield return UIMessageType.Require;
            yield return UIMessageType.Error;
            yield return UIMessageType.Deadlock;
            yield return UIMessageType.General;
            yield return UIMessageType.SuggestAdd;
            yield return UIMessageType.SuggestRemove;
            yield return UIMessageType.DeferredRule;
            yield return UIMessageType.SetPropValue;
        }

        /// <summary>
        /// Flattens the configured Priority list into message types in configured order, where
        /// Suggest expands to two entries and duplicates stay. For example, Priority = [Suggest,
        /// Error] gives [SuggestAdd, SuggestRemove, Error]. Returns an empty list when the settings
        /// or their Priority list are null.
        /// </summary>
        internal static List<UIMessageType> GetUIMessagePriority()
        {
            var ret = new List<UIMessageType>();
            var order = ExpSettings.Site.UserInterface.Dialogs.MessageDialog.MessageSettings;
            if (order?.Priority != null)
            {
                foreach (MessageSettingType print in order.Priority)
                {
                    foreach (UIMessageType ut in convertMessageType(print))
                    {
                        ret.Add(ut);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds the rank used to sort message groups. ParseError is always 1 and configured types
        /// follow from 2. For example, Order = [Error, Add] gives ParseError 1, Error 2, Add 3,
        /// and everything else from 4. A type listed twice keeps its later number, which leaves a
        /// gap. A rank of -1 marks a type to hide.
        /// </summary>
        private static Dictionary<UIMessageType, int> getUIMessageDisplayOrder(HashSet<UIMessageType> messageTypes)
        {
            var ret = new Dictionary<UIMessageType, int>();

            // default
            ret.Add(UIMessageType.ParseError, 1);
            // Ranks come from one increasing counter shared by every step below, so no two types
            // share a rank and types ranked in an earlier step sort before later ones.
            int nextRank = 2;

            // setting defined orders
            var order = ExpSettings.Site.UserInterface.Dialogs.MessageDialog.MessageSettings;
            if (order?.Order != null)
            {
                foreach (MessageSettingType op in order.Order)
                {
                    foreach (UIMessageType ut in convertMessageType(op))
                    {
                        // Overwrites rather than adds, so a repeated or ParseError-mapped setting moves
                        // that type to its last configured position.
                        ret[ut] = nextRank++;
                    }
                }
            }

            // add the rest in the original order that existed in code
            foreach (MessageSettingType ms in Enum.GetValues(typeof(MessageSettingType)))
            {
                // Fills in types reachable from any MessageSettingType, in that enum's declaration
                // order, that the configured Order left unranked. Suggest maps to both suggestion
                // types, so they get ranks here unless Order already placed them.
                foreach (UIMessageType ut in convertMessageType(ms))
                {
                    if (!ret.ContainsKey(ut))
                    {
                        ret[ut] = nextRank++;
                    }
                }
            }

            // add original UIMessageTypes
            foreach (UIMessageType ut in Enum.GetValues(typeof(UIMessageType)))
            {
                // Catches UIMessageTypes with no settings mapping, such as DeferredRule, in
                // UIMessageType declaration order. Suggestions are skipped so that only the blocks
                // below can rank them if they are still missing.
                if (!ret.ContainsKey(ut) && ut != UIMessageType.SuggestAdd && ut != UIMessageType.SuggestRemove)
                {
                    ret[ut] = nextRank++;
                }
            }

            // ensure suggestions are last
            if (!ret.ContainsKey(UIMessageType.SuggestAdd))
            {
                // Reached only when no earlier step ranked SuggestAdd; it is ranked before
                // SuggestRemove.
                ret[UIMessageType.SuggestAdd] = nextRank++;
            }

            if (!ret.ContainsKey(UIMessageType.SuggestRemove))
            {
                ret[UIMessageType.SuggestRemove] = nextRank++;
            }

            // only messages of given types are to be returned
            if (messageTypes != null)
            {
                // Hidden types keep their key with -1 instead of being removed, and RenderMessages
                // treats that the same as a missing key.
                foreach (UIMessageType ut in ret.Keys.ToArray())
                {
                    if (!messageTypes.Contains(ut))
                    {
                        ret[ut] = -1;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Lazy, so nothing runs until the caller enumerates. It prunes incompatible suggestions,
        /// then yields only messages not yet flagged Displayed and flags each one as it is yielded.
        /// A second pass over the same set skips what was already seen, while a caller that stops
        /// early leaves the rest unflagged for a later call.
        /// </summary>
        internal static IEnumerable<UIMessage> EnumMessages(CompatEngine eng)
        {
            UIMessageSet messageSet = eng.MessageSet;
            messageSet.RemoveIncompatibleSuggestions();
            foreach (UIMessage m in messageSet.Messages.Where(m => !m.Displayed))
            {
                m.Displayed = true;
                yield return m;
            }
        }

        internal static IEnumerable<UIMessage> EnumCategoryMessages(
            CompatEngine eng, 
            string catClientId, 
            bool errorsOnly, 
            bool excludeNoMessagesResponse = false)
        {
            // Because this method is an iterator, the category set is built only when enumeration
            // starts. It must be built before EnumMessages reads eng.MessageSet.
            eng.BuildCategoryMessageSet(catClientId, errorsOnly, excludeNoMessagesResponse);
            foreach (UIMessage m in MessageHelper.EnumMessages(eng))
            {
                yield return m;
            }
        }

        internal static IEnumerable<UIMessage> EnumOptionMessages(
            CompatEngine eng,
            string optClientId)
        {
            // Also runs on first enumeration. The option's set has to be built before EnumMessages
            // reads eng.MessageSet, so these two steps keep this order.
            eng.BuildOptionMessageSet(optClientId, false);
            foreach (UIMessage m in EnumMessages(eng))
            {
                yield return m;
            }
        }

        /// <summary>
        /// Determines whether there are any messages in the specified list
        /// whose types match one of the given priority types.
        /// </summary>
        internal static bool HasPriorityMessagesToShow(
            UIMessage[] messages,
            HashSet<UIMessageType> priorityTypes)
        {           
            // Reduces the messages to one per type, then checks each type against the set. An
            // empty array gives false.
            return messages
                .Distinct((m) => m.Type)
                .Select((m) => m.Type)
                .Any(priorityTypes.Contains);
        }

        /// <summary>
        /// Adds a table containing all the given messages to the panel.
        /// </summary>
        /// <returns>The number of messages displayed (the number of rows added to the panel).</returns>
        internal static int RenderMessages(
            Panel panel,
            UIMessage[] messages,
            HashSet<UIMessageType> messageTypes = null)
        {
            // Every defined UIMessageType gets a rank, so only types hidden by messageTypes come
            // back negative; a null messageTypes hides none.
            Dictionary<UIMessageType, int> dict = getUIMessageDisplayOrder(messageTypes);

            int messageCount = 0;

            // Hidden types are filtered out and the rest sort by rank. Within a rank, messages
            // with text come before empty ones because false sorts before true. GroupBy keeps the
            // order in which keys first appear and the element order inside each group, so groups
            // come out in rank order. For example, with Error ranked 2 and Add 3, messages [Add,
            // Error, Add] yield an Error group, then an Add group of two.
            foreach (IGrouping<UIMessageType, UIMessage> grp in messages
                .Where((m) => MessageHelper.GetDisplayOrder(dict, m.Type) >= 0)
                .OrderBy((UIMessage m) => MessageHelper.GetDisplayOrder(dict, m.Type))
                .ThenBy((m) => m.Text.Length == 0)
                .GroupBy((m) => m.Type))
            {
                // SuggestAdd and SuggestRemove are separate groups, so each gets its own repeater
                // even though both share one header.
                string title = getMessageTitle(grp.Key);

                var list = RepeaterHelper.GetStyledRepeater(
                    title,
                    RepeaterChildType.UnorderedList,
                    new UIMessageTemplate());

                UIMessage[] msgs = grp.AsEnumerable().ToArray();
                list.DataSource = msgs;
                list.DataBind();

                panel.Controls.Add(list);
                // Counts every bound message, including any that the template renders as empty
                // because it has no text and no items.
                messageCount += msgs.Length;
            }

            // Scans the full input rather than the filtered groups, so the script is emitted even
            // when messageTypes hides DeferredRule.
            bool isSaveInterruption = messages.Any((m) => 
                m.Type == UIMessageType.DeferredRule
            );
            if (isSaveInterruption)
            {
                // Emits a page script that sets isSaveInterruption to true whenever a
                // DeferredRule message is present.
                panel.Controls.Add(new LiteralControl(@"<script type=""text/javascript"">isSaveInterruption = true;</script>"));
            }
            return messageCount;
        }

        /// <summary>
        /// Looks up one localized string by key in the cache entry that
        /// StringCache.GetStrings(null) returns.
        /// </summary>
        private static string getString(string key)
        {
            var cached = StringCache.GetStrings(null);
            return cached[key];
        }

        /// <summary>
        /// Header text for a type's group. Both suggestion types share a header.
        /// </summary>
        private static string getMessageTitle(UIMessageType type)
        {
            switch (type)
            {
                case UIMessageType.ParseError:
                    return getString("RUL_HDR_PAR"); // Configuration Message
                case UIMessageType.Add:
                    return getString("RUL_HDR_ADD"); // Included Options
                case UIMessageType.Delete:
                    return getString("RUL_HDR_DEL"); // Deleted Options
                case UIMessageType.Exclude:
                    return getString("RUL_HDR_EXC"); // Unavailable Options
                case UIMessageType.Require:
                    return getString("RUL_HDR_REQ"); // Missing Selections
                case UIMessageType.Error:
                    return getString("RUL_HDR_ERR"); // Invalid Selections
                case UIMessageType.General:
                    return getString("RUL_HDR_INF"); // Important Information
                case UIMessageType.Deadlock:
                    return getString("RUL_HDR_DLK"); // Depended Selections
                case UIMessageType.SuggestAdd:
                case UIMessageType.SuggestRemove:
                    return getString("RUL_HDR_SUG"); // Suggestions
                case UIMessageType.DeferredRule:
                    return getString("RUL_HDR_DEF"); // Default
                case UIMessageType.SetPropValue:
                    return getString("RUL_HDR_SET");
                default:
                    return getString("RUL_HDR_UNK"); // Unknown Message Type
            }
        }

        /// <summary>
        /// Fallback text for a message without its own text. ParseError and SetPropValue have no
        /// case here and fall to the unknown-type key.
        /// </summary>
        private static string getMessageDefaultText(UIMessageType type)
        {
            switch (type)
            {
                case UIMessageType.Add:
                    return getString("RUL_TXT_ADD");
                case UIMessageType.Delete:
                    return getString("RUL_TXT_DEL");
                case UIMessageType.Exclude:
                    return getString("RUL_TXT_EXC");
                case UIMessageType.Require:
                    return getString("RUL_TXT_REQ");
                case UIMessageType.Error:
                    return getString("RUL_TXT_ERR");
                case UIMessageType.General:
                    return getString("RUL_TXT_INF");
                case UIMessageType.Deadlock:
                    return getString("RUL_TXT_DLK");
                case UIMessageType.SuggestAdd:
                case UIMessageType.SuggestRemove:
                    return getString("RUL_TXT_SUG");
                case UIMessageType.DeferredRule:
                    return getString("RUL_TXT_DEF");
                default:
                    return getString("RUL_TXT_UNK");
            }
        }

        /// <summary>
        /// Returns -1 for a type missing from the map, the same value that marks a hidden type, so
        /// RenderMessages drops both.
        /// </summary>
        internal static int GetDisplayOrder(Dictionary<UIMessageType, int> types, UIMessageType type)
        {
            int order;
            if (!types.TryGetValue(type, out order))
            {
                return -1;
            }
            return order;
        }

        /// <summary>
        /// Builds the HTML for one repeater row. RenderMessages binds a UIMessage array, so each
        /// row's DataItem is one UIMessage, and the row is written as raw markup into the
        /// template's literal.
        /// </summary>
        private sealed class UIMessageTemplate : SimpleItemTemplateBase
        {
            protected override void DataBind()
            {
                var cached = StringCache.GetStrings(null);

                Literal msgLit = LiteralControl;

                // The literal's naming container is the RepeaterItem that holds it, which supplies
                // both the bound message and its index within the group.
                RepeaterItem item = (RepeaterItem)msgLit.NamingContainer;

                UIMessage message = (UIMessage)item.DataItem;
                if (message == null)
                {
                    return;
                }

                // An empty Text means the message relies on default text or on its items.
                bool hasOveridingText = message.Text.Length != 0;
                bool hasItems = message.Items.Any();
                bool isSuggestion = UIMessageType.SuggestAdd == message.Type
                    || UIMessageType.SuggestRemove == message.Type;
                bool isSetProp = UIMessageType.SetPropValue == message.Type;

                // Ignore empty messages
                if (!hasOveridingText && !hasItems)
                {
                    return;
                }

                // Only rows after the first in a group fall back to the type's default text; the
                // first row gets an empty string. Since messages with text sort first, a group of
                // [text "X", no text, no text], each with items, shows "X" and then the default
                // text twice.
                string msgText = hasOveridingText
                    ? message.Text
                    : (item.ItemIndex > 0 ? getMessageDefaultText(message.Type) : string.Empty);

                StringBuilder sb = new StringBuilder();

                // Suggestion and SetPropValue rows never use msgText. Their helpers pass null to
                // getMessageText, which then falls back to message.Text.
                if (!isSuggestion && !isSetProp)
                {
                    if (hasItems)
                    {
                        appendMessageWithItems(sb, message, msgText, cached);
                    }
                    else
                    {
                        appendMessage(sb, message, msgText, cached);
                    }
                }
                else if (isSuggestion)
                {
                    if (!hasOveridingText)
                    {
                        // Suggestion with items should always have their own message text;
                        // so this shouldn't happen: suggestions typically get their name
                        // from their items.
                        appendSuggestItems(sb, message, cached);
                    }
                    else
                    {
                        appendSuggestWithItems(sb, message, cached);
                    }
                }
                else if (!hasOveridingText)
                {
                    // A SetPropValue message without text gets only the header and checkbox list,
                    // with no enclosing row element from this method.
                    appendSetPropItems(sb, message, cached);
                }
                else
                {
                    appendSetPropWithItems(sb, message, cached);
                }

                msgLit.Text = sb.ToString();
            }

            private void appendMessage(
                StringBuilder buffer,
                UIMessage message,
                string messageText,
                StringCacheEntry strings)
            {
                // The text comes from getMessageText, which localizes it and turns line breaks
                // into <br> but does not HTML-encode it, so those tags render.
                buffer.AppendFormat(
                    "<li class={0}>{1}</li>",
                    message.TypeAbbr,
                    getMessageText(message, strings, messageText)
                );
            }

            private void appendMessageWithItems(
                StringBuilder buffer,
                UIMessage message,
                string messageText,
                StringCacheEntry strings)
            {
                // Opens the row and a nested sublist and leaves both open for appendMessageItems.
                // The closing tags follow it, so the three calls must keep this order.
                buffer.AppendFormat(
                    "<li class={0}>{1}<ul class=sublist>",
                    message.TypeAbbr,
                    getMessageText(message, strings, messageText)
                );
                appendMessageItems(buffer, message);
                buffer.Append("</ul></li>");
            }

            private void appendMessageItems(StringBuilder buffer, UIMessage message)
            {
                // Items with the same text collapse into one row that carries all their target
                // ids. For example, two items both reading "Red" with ids A1 and B2 give one row
                // "Red", prefixed by A1 and B2 when option ids are shown.
                var itemGroups = message.Items
                    .GroupBy((item) => item.Text.ToString())
                    .Select((g) => new { Text = g.Key, IDs = g.Select((x) => x.Target.Id) });

                foreach (var itemGroup in itemGroups)
                {
                    // The lt suffix on the type abbreviation gives item rows a CSS class separate
                    // from the message row.
                    buffer.AppendFormat(
                        "<li class={0}lt>{1}</li>",
                        message.TypeAbbr,
                        getDisplayText(itemGroup.Text, itemGroup.IDs)
                        );
                }
            }

            private void appendSuggestWithItems(
                StringBuilder buffer,
                UIMessage message,
                StringCacheEntry strings)
            {
                // Opens the row with the message's own text and leaves it open, so the suggestion
                // header and checkbox list land inside it.
                buffer.AppendFormat(
                    "<li class={0}>{1}",
                    message.TypeAbbr,
                    getMessageText(message, strings, null)
                );
                appendSuggestItems(buffer, message, strings);
                buffer.Append("</li>");
            }

            private void appendSuggestItems(
                StringBuilder buffer,
                UIMessage message,
                StringCacheEntry strings)
            {
                // The header is chosen from the count of all items, before the duplicate-text
                // filter below.
                buffer.AppendFormat("<span class='xMsgSugHeader'>{0}</span>", getSuggestionItemHeaderText(message, strings));                
                buffer.Append("<ul class=sublist>");
                // Keeps the first item for each distinct text, so duplicates get one checkbox.
                // Items that are not UIMessageSuggestItem are skipped below and add no row.
                foreach (UIMessageItem item in message.Items
                    .GroupBy((i) => i.Text.ToString())
                    .Select((g) => g.First()))
                {
                    var suggestItem = item as UIMessageSuggestItem;
                    if (suggestItem != null)
                    {
                        string name = this.getDisplayText(item);
                        IRuleTarget target = suggestItem.RuleTarget;
                        // The checkbox id encodes the action and the target. '+' marks SuggestAdd and
                        // '-' marks SuggestRemove; 'O' marks an option and 'C' anything else, followed
                        // by the client id. For example, a SuggestAdd for an option with client id 12
                        // gives "+O12".
                        string cid = (target is UserOption ? 'O' : 'C') + target.ClientId;
                        string rtgt = (UIMessageType.SuggestAdd == message.Type ? "+" : "-") + cid;
                        // Excluded targets get the Dis suffix on their row class.
                        buffer.AppendFormat(
                            "<li class={0}{1}>",
                            message.TypeAbbr,
                            (suggestItem.RuleTarget.Excluded ? "Dis" : string.Empty));
                        // The checkbox starts checked when the rule is set to auto-fix. Its id is
                        // the encoded action and target, which the label's for attribute repeats.
                        buffer.AppendFormat(
                            "<input type=checkbox {1} id='{0}'/>&nbsp;",
                            rtgt,
                            (message.RuleAutoFix ? "checked" : "")
                        );
                        // Category targets are recognized by the C prefix set above.
                        if ('C' == cid[0])
                        {
                            string lbl = string.Format(
                                    "<label class=xLB for='{0}'>{1}</label>",
                                    rtgt,
                                    name);
                            // For category targets, the localized format string places the label
                            // at {0}. It uses the add wording for SuggestAdd and the remove wording
                            // otherwise.
                            buffer.AppendFormat(strings[
                                    UIMessageType.SuggestAdd == message.Type ?
                                        "RUL_CAT_SUG" :
                                        "RUL_CAT_REM"
                                    ],
                                    lbl
                                );
                        }
                        else
                        {
                            // Option labels show the selection count only above one. For example,
                            // SelCount 3 gives "Name (3)", while 0 or 1 gives "Name".
                            if (target.SelCount <= 1)
                            {
                                buffer.AppendFormat(
                                    "<label class=xLB for='{0}'>{1}</label>",
                                    rtgt,                                        
                                    name);
                            }
                            else
                            {
                                buffer.AppendFormat(
                                    "<label class=xLB for='{0}'>{1} ({2})</label>",
                                    rtgt,
                                    name,
                                    target.SelCount
                                );
                            }
                        }
                        buffer.Append("</li>");
                    }
                }
                buffer.Append("</ul>");
            }
            
            
            //create set propertyNode messages with items
            private void appendSetPropWithItems(
              StringBuilder buffer,
              UIMessage message,
              StringCacheEntry strings)
            {
                // Same shape as a suggestion row, except that the row class carries the lt suffix.
                buffer.AppendFormat(
                    "<li class={0}lt>{1}",
                    message.TypeAbbr,
                    getMessageText(message, strings, null)
                );
                appendSetPropItems(buffer, message, strings);
                buffer.Append("</li>");
            }

            private void appendSetPropItems(
                StringBuilder buffer,
                UIMessage message,
                StringCacheEntry strings)
            {
                // The header count includes items of every target type, though only property
                // targets are listed below.
                buffer.AppendFormat("<span class='xMsgSetHeader'>{0}</span>", setPropItemHeaderText(message, strings));
                buffer.Append("<ul class=sublist>");

                // Only property-node targets get a checkbox. Other items of a SetPropValue message are
                // not listed.
                foreach (UIMessageItem item in message.Items.Where(x => x.Target.Type == ConfigObjectType.Property))
                {
                    string name = getDisplayText(item);
                    buffer.AppendFormat("<li class={0}>", message.TypeAbbr);
                    // Unlike suggestion checkboxes, the id is the raw client id with no action
                    // prefix. The new value travels HTML-encoded in a newvalue attribute.
                    buffer.AppendFormat(
                        @"<input type=checkbox {1} id='{0}' newvalue='{2}'/>&nbsp;",
                        item.Target.ClientId,
                        (message.RuleAutoFix ? "checked" : string.Empty),
                        ItemTemplateBase.HtmlEncode(item.NewValue));
                    buffer.AppendFormat(
                        "<label class=xLB for='{0}'>{1}</label>",
                        item.Target.ClientId,
                        name);
                    buffer.Append("</li>");
                }
                buffer.Append("</ul>");
           }

            /// <summary>
            /// Picks the header key by item count: 00 for none, 01 for one and 02 for more, with
            /// the REC keys for SuggestAdd and the UNREC keys otherwise.
            /// </summary>
            private string getSuggestionItemHeaderText(UIMessage msg, StringCacheEntry strings)
            {
                // Counts every item, including duplicates that appendSuggestItems later collapses.
                // For example, two items with the same text select the 02 header but produce only
                // one checkbox.
                int cnt = msg.Items.Count();
                string suffix = UIMessageType.SuggestAdd == msg.Type
                    ? (0 == cnt ? "RUL_MSG_REC00" : (1 == cnt ? "RUL_MSG_REC01" : "RUL_MSG_REC02"))
                    : (0 == cnt ? "RUL_MSG_UNREC00" : (1 == cnt ? "RUL_MSG_UNREC01" : "RUL_MSG_UNREC02"));

                return strings[suffix];
            }

            private static string setPropItemHeaderText(UIMessage msg, StringCacheEntry strings)
            {
                int cnt = msg.Items.Count();
                // Uses the same none, one or many choice as the suggestion header, with a single
                // key set for every SetPropValue message.
                string suffix = 0 == cnt ? "RUL_SET_REC00" : (1 == cnt ? "RUL_SET_REC01" : "RUL_SET_REC02");

                return strings[suffix];
            }

            private string resolveLocalizedMessage(string origText, StringCacheEntry strings)
            {
                // Resolves through the string cache first, so line-break conversion applies to the
                // localized result.
                string resolved = strings.ResolveString(origText);
                resolved = WebCommon.ReplaceLineBreaksWithBR(resolved);
                return resolved;
            }

            private string getMessageText(
                UIMessage message,
                StringCacheEntry strings,
                string overrideText = null)
            {
                string text = resolveLocalizedMessage(overrideText ?? message.Text, strings);
                // Rule ids are collected only when the site shows them; otherwise the empty array
                // leaves no id prefix.
                var ruleId = (ExpSettings.Site.UserInterface.Dialogs.MessageDialog.ShowRuleIds
                    ? message.RuleId.ToEnumerable()
                    : (new string[0])
                    );
                // Passing isOption false makes getDisplayText test ShowRuleIds. Passing false for
                // encoding keeps the <br> tags from resolveLocalizedMessage intact.
                return getDisplayText(text, ruleId, false, false);
            }
            
            private string getDisplayText(string text, IEnumerable<string> ids, bool isOption = true, bool htmlEncodeMessage = true)
            {
                string idText = null;
                if ((isOption && ExpSettings.Site.UserInterface.Dialogs.MessageDialog.ShowOptionIds) ||
                    (!isOption && ExpSettings.Site.UserInterface.Dialogs.MessageDialog.ShowRuleIds))
                {
                    // Builds one span per distinct id, joined by commas, and hands null ids to the
                    // builder as null. For example, ids [A1, A1, B2] give two spans, A1 and B2.
                    idText = DelimitedString.Build(
                            from id in ids.Distinct()
                            select id == null ? null : "<span class='xMsgId'>" + ItemTemplateBase.HtmlEncode(id) + "</span>",
                        ", ",
                        NullEmptyTreatment.ExcludeDelimiter);
                }                        

                // Item text is encoded by default, while message text arrives already formatted
                // and passes through unencoded.
                text = htmlEncodeMessage ? ItemTemplateBase.HtmlEncode(text) : text;

                // Ids always precede the text, and when ids are hidden the prefix is empty.
                return (idText ?? string.Empty) + text;
            }

            private string getDisplayText(UIMessageItem item, bool htmlEncodeMessage = true)
            {
                // The id span appears only when option ids are shown and the target has an id.
                // Otherwise the text is encoded whatever htmlEncodeMessage says.
                if (ExpSettings.Site.UserInterface.Dialogs.MessageDialog.ShowOptionIds && !string.IsNullOrEmpty(item.Target.Id))
                {
                    return string.Format(
                        "<span class='xMsgId'>{0}</span>{1}",
                        ItemTemplateBase.HtmlEncode(item.Target.Id),
                        htmlEncodeMessage ? ItemTemplateBase.HtmlEncode(item.Text.ToString()) : item.Text.ToString());
                }
                else
                {
                    return ItemTemplateBase.HtmlEncode(item.Text.ToString());
                }
            }
        }
    }
}
