/*
 * Serves the compatibility engine's current messages as JSON for the message dialog.
 * ProcessRequest takes the message set from the user state and sorts it by an order built from the
 * dialog's message settings. Unless all messages were requested, it drops types flagged as
 * priority, then groups the messages by type into Group and Message objects. The two private
 * mapping methods translate between setting types and message types, for both the ordering and the
 * filtering. A MessagesResult is written in every case; failures are logged and leave it partly or
 * wholly empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.SessionState;

using Newtonsoft.Json;

using Renlerio.Common.Web;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.WebComponents.Configurator.Handlers
{
    /// <summary>
    /// IRequiresSessionState makes ASP.NET load the session for this handler's requests.
    /// </summary>
    public class MessagesHandler : IHttpHandler, IRequiresSessionState
    {
        const string QS_AllMessages = "allMessages";

        private sealed class MessageItem
        {
            [JsonProperty("text")]
            public MPC.Common.FormatString Text
            {
                get;
                set;
            }

            [JsonProperty("newValue")]
            public string NewValue
            {
                get;
                set;
            }

            [JsonProperty("target")]
            public IClientIdentifier Target
            {
                get;
                set;
            }

            public MessageItem(UIMessageItem uiMessageItem)
            {
                // A format reference that is a string is kept as it is, and any other reference is
                // wrapped as a client identifier. The resolver, when present, supplies the
                // parameter's value; otherwise the value is null.
                Text = new FormatString(uiMessageItem.Text, (reference, resolver) => new FormatString.FormatParameter(reference is String ? reference : ClientIdentifier.New(reference), resolver?.Invoke(reference)));
                Target = uiMessageItem.Target;
                NewValue = uiMessageItem.NewValue;
            }
        }

        /// <summary>
        /// One rule message as the client receives it, built once per message in the grouping loop
        /// of ProcessRequest.
        /// </summary>
        private sealed class Message
        {
            [JsonProperty("ruleId")]
            public String RuleId
            {
                get;
                set;
            }

            [JsonProperty("text")]
            public String Text
            {
                get;
                set;
            }

            [JsonProperty("autoSelect")]
            public Boolean AutoSelect
            {
                get;
                set;
            }

            [JsonProperty("affectedItems")]
            public IList<MessageItem> AffectedItems
            {
                get;
            }

            public Message(UIMessage uiMessage)
            {
                Text = uiMessage.Text;

                // RuleId stays null unless the dialog is set to show rule ids, which matches the
                // ShowRuleIds flag in the result.
                if (ExpSettings.Site.UserInterface.Dialogs.MessageDialog.ShowRuleIds)
                {
                    RuleId = uiMessage.RuleId;
                }

                AutoSelect = uiMessage.RuleAutoFix;
                AffectedItems = new List<MessageItem>();

                // Items are deduplicated by their rendered text and the first of each is kept. For
                // example, two items whose texts render to the same string yield one entry.
                foreach (var item in uiMessage.Items.GroupBy(i => i.Text.ToString()).Select(g => g.First()))
                {
                    AffectedItems.Add(new MessageItem(item));
                }
            }
        }

        /// <summary>
        /// Holds the messages of one type, in the order they had after sorting.
        /// </summary>
        private sealed class Group
        {
            [JsonProperty("type")]
            public UIMessageType Type
            {
                get;
                set;
            }

            [JsonProperty("isPriority")]
            public Boolean IsPriority
            {
                get;
                set;
            }

            [JsonProperty("messages")]
            public IList<Message> Messages
            {
                get;
            }

            public Group()
            {
                Messages = new List<Message>();
            }
        }

        /// <summary>
        /// This is the top-level JSON object. Its constructor fills the two display flags from
        /// settings, so even the empty and failure responses carry them.
        /// </summary>
        private sealed class MessagesResult
        {
            [JsonProperty("hasMixedPriorityGroups")]
            public Boolean HasMixedPriorityGroups
            {
                get;
                set;
            }

            [JsonProperty("totalMessageCount")]
            public Int32 TotalMessageCount
            {
                get;
                set;
            }

            [JsonProperty("showOptionIds")]
            public Boolean ShowOptionIds
            {
                get;
                set;
            }

            [JsonProperty("showRuleIds")]
            public Boolean ShowRuleIds
            {
                get;
                set;
            }

            [JsonProperty("groups")]
            public IList<Group> Groups
            {
                get;
            }

            public MessagesResult()
            {
                Groups = new List<Group>();
                ShowOptionIds = ExpSettings.Site.UserInterface.Dialogs.MessageDialog.ShowOptionIds;
                ShowRuleIds = ExpSettings.Site.UserInterface.Dialogs.MessageDialog.ShowRuleIds;
            }
        }

        /// <summary>
        /// False makes ASP.NET create a new handler instance for each request.
        /// </summary>
        bool IHttpHandler.IsReusable => false;

        /// <summary>
        /// Maps a setting type to the message types it covers; Error covers both Error and the
        /// deferred (finalization) rule messages, Suggest covers every suggestion type.
        /// Unlisted setting types yield nothing.
        /// </summary>
        private static IEnumerable<UIMessageType> convertMessageType(MessageSettingType settingType)
        {
            switch (settingType)
            {
                case MessageSettingType.General:
                    yield return UIMessageType.General;
                    break;
                case MessageSettingType.PropValueAssign:
                    yield return UIMessageType.SetPropValue;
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
                case MessageSettingType.Suggest:
                    yield return UIMessageType.SuggestAdd;
                    yield return UIMessageType.SuggestRemove;
                    yield return UIMessageType.SuggestDelete;
                    break;
                case MessageSettingType.Error:
                    yield return UIMessageType.Error;
                    yield return UIMessageType.DeferredRule;
                    break;
                case MessageSettingType.DeadLock:
                    yield return UIMessageType.Deadlock;
                    break;

            }
        }

        /// <summary>
        /// This is the reverse of convertMessageType. ParseError, AddConflict and MissingItem have
        /// no setting type, so null marks them as unfilterable. An undefined value throws, and the
        /// catch in ProcessRequest logs it.
        /// </summary>
        private static MessageSettingType? getMessageSettingType(UIMessageType type)
        {
            switch (type)
            {
                case UIMessageType.General:
                    return MessageSettingType.General;
                case UIMessageType.SetPropValue:
                    return MessageSettingType.PropValueAssign;
                case UIMessageType.Add:
                    return MessageSettingType.Add;
                case UIMessageType.Delete:
                    return MessageSettingType.Delete;
                case UIMessageType.Exclude:
                    return MessageSettingType.Exclude;
                case UIMessageType.Require:
                    return MessageSettingType.Require;
                case UIMessageType.SuggestAdd:
                case UIMessageType.SuggestRemove:
                case UIMessageType.SuggestDelete:
                    return MessageSettingType.Suggest;
                case UIMessageType.Error:
                case UIMessageType.DeferredRule:
                    return MessageSettingType.Error;
                case UIMessageType.Deadlock:
                    return MessageSettingType.DeadLock;
                case UIMessageType.ParseError:
                    return null;
                case UIMessageType.AddConflict:
                    return null;
                case UIMessageType.MissingItem:
                    return null;
                default:
                    throw new InvalidEnumArgumentException(nameof(type), (int) type, typeof(UIMessageType));
            }
        }

        void IHttpHandler.ProcessRequest(HttpContext context)
        {
            var response = context.Response;

            response.Buffer = true;
            response.ContentType = "application/json";
            response.Cache.SetCacheability(HttpCacheability.NoCache);

            var result = new MessagesResult();

            try
            {
                var userState    = UserState.Get();
                // A missing graph and a missing engine both lead to the exception below, and the
                // catch then writes the empty result.
                var compatEngine = userState.CompatEngineGraph?.CompatEngine;

                if (compatEngine == null)
                {
                    throw new Exception("The Renlerio Compatibility Engine has not been initialized.");
                }

                var messageSet = compatEngine.MessageSet;

                // With no messages the default result is written at once, so TotalMessageCount
                // stays 0 and Groups stays empty.
                if (!messageSet.Messages.Any())
                {
                    response.Write(JsonConvert.SerializeObject(result));

                    return;
                }

                var queryString = context.Request.QueryString;
                // The flag is parsed here, inside the try, so a bad query value reaches the catch
                // and produces an empty result.
                var includeAll = getIncludeAllMessages(queryString);
                var messageSettings = ExpSettings.Site.UserInterface.Dialogs.MessageDialog.MessageSettings;
                // Each configured setting type gives its message types the order of its place in the
                // list, from 2 on, after the deferred messages below. Duplicates would make ToDictionary
                // throw, which the outer catch logs.
                var messageOrderMap = messageSettings?.Order?.SelectMany((x, i) => convertMessageType(x).Select(t => new { t, i })).ToDictionary(x => x.t, x => x.i + 2) ?? new Dictionary<UIMessageType, Int32>();

                // Ensure the deferred (finalization) message type is first; typically there's only one.
                messageOrderMap[UIMessageType.DeferredRule] = 1;

                // Fill orders for those missing in dialog settings
                foreach (MessageSettingType messageSettingType in Enum.GetValues(typeof(MessageSettingType)))
                {
                    // Example: with Order set to [Error, Suggest], Error and DeferredRule get 2
                    // (DeferredRule is then reset to 1) and the three suggestion types get 3,
                    // which makes five keys. The first type still missing in this loop then gets
                    // 6.
                    foreach (var messageType in convertMessageType(messageSettingType))
                    {
                        if (!messageOrderMap.ContainsKey(messageType))
                        {
                            // Using the growing key count gives each type filled here a higher
                            // value than the one filled before it.
                            messageOrderMap[messageType] = messageOrderMap.Count + 1;
                        }
                    }
                }

                // Fill orders for those missing in settings map
                foreach (UIMessageType messageType in Enum.GetValues(typeof(UIMessageType)))
                {
	                // This pass catches ParseError, AddConflict, MissingItem and any other type
	                // that no setting type maps to.
	                if (!messageOrderMap.ContainsKey(messageType))
	                {
		                messageOrderMap[messageType] = messageOrderMap.Count + 1;
                    }
                }

                // Both passes cover every defined type, so the -1 fallback only applies to a value
                // outside UIMessageType, which would sort first. Values need not be unique, and
                // OrderBy is stable, so messages with equal order keep their order from the
                // message set.
                var messages = messageSet.Messages.OrderBy(x => messageOrderMap.ContainsKey(x.Type) ? messageOrderMap[x.Type] : -1).ToList();

                // If user didn't ask to see all messages, filter out the ones the XML says not to show.
                if (!includeAll)
                {
                    // Keeps only types whose setting is not flagged as priority. Types with no
                    // setting type cannot be filtered and are always kept, including ParseError.
                    messages = messages.Where(x =>
                    {
                        // See if this is potentially filterable
                        var messageSettingType = getMessageSettingType(x.Type);

                        if (messageSettingType != null)
                        {
                            // If it was in the messageType->MessageSettingType map, 
                            // then see if the settings say it should be shown.
                            return messageSettings?.Priority?.Contains(messageSettingType.Value) != true;
                        }

                        return true;
                    }).ToList();
                }

                // GroupBy keeps groups in the order their type first appears, so the groups follow
                // the sorted order.
                var groups = messages.GroupBy(x => x.Type);

                // priority holds the first group's flag, and any later group with a different flag
                // marks the result as mixed. Both variables stay untouched when there are no
                // message settings.
                bool? priority = null;
                var mixedPriority = false;

                foreach (var messageGroup in groups)
                {
                    var group = new Group {Type = messageGroup.Key};

                    if (messageSettings != null)
                    {
                        // Types with no setting type keep IsPriority false but still take part in
                        // the mixed check.
                        var groupMessageSettingType = getMessageSettingType(group.Type);

                        if (groupMessageSettingType != null)
                        {
                            // Without a priority list no group is a priority.
                            group.IsPriority = messageSettings.Priority?.Contains(groupMessageSettingType.Value) == true;
                        }

                        if (priority == null)
                        {
                            priority = group.IsPriority;
                        }
                        else if (group.IsPriority != priority.Value)
                        {
                            mixedPriority = true;
                        }
                    }

                    foreach (var message in messageGroup.AsEnumerable())
                    {
                        // Each message becomes its own Message even when texts repeat; only the
                        // items inside a message are deduplicated.
                        group.Messages.Add(new Message(message));
                    }

                    result.Groups.Add(group);
                }

                // With mixed groups, a non-empty deferred-rule group is always flagged priority.
                if (mixedPriority)
                {
                    result.HasMixedPriorityGroups = true;

                    // Force finalization group to be last
                    var finalizationGroup = result.Groups.FirstOrDefault(g => g.Type == UIMessageType.DeferredRule);

                    // When there is no deferred group, the null-conditional comparison is false
                    // and nothing changes.
                    if (finalizationGroup?.Messages.Count > 0)
                    {
                        finalizationGroup.IsPriority = true;
                    }
                }

                // This counts the messages left after filtering. It is set last, so any earlier
                // failure leaves it at 0 while groups already added are still sent.
                result.TotalMessageCount = messages.Count;
            }
            catch (Exception e)
            {
                // The exception is only logged, and the line below still writes the JSON built so
                // far.
                Log.WriteException(e);
            }

            response.Write(JsonConvert.SerializeObject(result));
        }

        private static Boolean getIncludeAllMessages(NameValueCollection queryString)
        {
            // A missing parameter defaults to "true". The value is parsed as JSON, so only
            // lowercase or JSON-compatible booleans parse; anything else throws and goes to the
            // outer catch.
            var allMessages = WebCommon.GetQueryStringValue(queryString, QS_AllMessages, JsonConvert.True);

            return JsonConvert.DeserializeObject<Boolean>(allMessages);
        }
    }
}
