/*
 * Defines the private response types that ClientUI serialises to JSON. ClientUIData carries the
 * HTML fragments, init script, flags and UI actions of a reply. KeyedServerResponse collects HTML
 * per id in a case-insensitive map and emits it as an array of id/html objects.
 * CategoryUpdateResponse fills that map by rendering one UI definition per requested category and
 * merges each definition's queued UI actions into ActionStack. Both GetJsonText and ActionStack
 * are empty until BuildResponseData has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Renlerio.Common.Configuration;
using Renlerio.Common.Messaging;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Core.Mpc.DataAccess.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.WebComponents.Configurator.Controls;
using Renlerio.MPC.WebComponents.Configurator.UI;
using Renlerio.MPC.WebComponents.Configurator.UI.Controls;
using Renlerio.Core.Utility.Collections;
using System.Web;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Features;
using Renlerio.MPC.Common.Integration;
using Renlerio.Core.Utility.Xml;

namespace Renlerio.MPC.WebComponents.Configurator.Handlers
{
    public partial class ClientUI
    {
        /// <summary>
        /// Used for both full UI and category replies. The JSON names come from the attributes, not
        /// the field names, so renaming a field does not change the output.
        /// </summary>
        private class ClientUIData
        {
            [JsonProperty("bodyContent")]
            public string BodyContent;
            [JsonProperty("catBarContent")]
            public string CategoryBarContent;
            [JsonProperty("toolbarContent")]
            public string ToolbarContent;
            [JsonProperty("quickActionBarContent")]
            public string QuickActionBarContent;
            [JsonProperty("statusBarContent")]
            public string StatusBarContent;
            [JsonProperty("initScripts")]
            public string InitScripts;
            [JsonProperty("hasMessages")]
            public bool HasMessages;
            [JsonProperty("showFixErrorsButton")]
            public bool ShowFixErrorsButton;
            [JsonProperty("msgResponseId")]
            public string MsgResponseId;
            [JsonProperty("errorsExist")]
            public bool ErrorsExist;
            [JsonProperty("isLocked")]
            public bool IsLocked;
            [JsonProperty("isDraft")]
            public bool IsDraft;
            [JsonProperty("canUndo")]
            public bool CanUndo;
            [JsonProperty("configResponse")]
            public ConfiguratorResponseBase ConfigResponse;
            [JsonProperty("autoFocusCat")]
            public string AutoFocusCategory;
            [JsonProperty("launchPickerOnFocus")]
            public bool LaunchPickerOnFocus;

            /// <summary>
            /// Maps each key to its UI actions. It is filled either from DumpUiActionQueue or from
            /// CategoryUpdateResponse.ActionStack.
            /// </summary>
            [JsonProperty("featureActions")]
            public Dictionary<string, ICollection<UIAction>> FeatureActions;            
        }

        private class KeyedServerResponseItem
        {
            /// <summary>
            /// The Order values put id before html in every serialised item.
            /// </summary>
            [JsonProperty("id", Order = 0)]
            public string Id;
            [JsonProperty("html", Order = 1)]
            public string Html;
        }

        private abstract class ServerResponse
        {
            internal abstract void BuildResponseData();
        }

        private abstract class KeyedServerResponse : ServerResponse
        {
            /// <summary>
            /// Keys compare case-insensitively, so ids differing only in case share one entry.
            /// </summary>
            private readonly CaseInsensitiveDictionary<string> _idHtml = new CaseInsensitiveDictionary<string>();
            private readonly IEnumerable<string> _ids;

            protected KeyedServerResponse(IEnumerable<string> ids)
            {
                _ids = ids;
            }

            protected IEnumerable<string> Ids => _ids;

            /// <summary>
            /// The last write for an id wins, so a later category can replace HTML stored earlier
            /// under the same id.
            /// </summary>
            protected void SetHtml(string id, string html)
            {
                if (_idHtml.ContainsKey(id))
                    _idHtml[id] = html;
                else
                    _idHtml.Add(id, html);
            }

            /// <summary>
            /// Writes the same id/html array as GetJsonText, but straight to the response stream in
            /// the response encoding.
            /// </summary>
            internal void WriteJsonText(System.Web.HttpResponse response)
            {
                var arrList = (from pair in _idHtml
                               select new KeyedServerResponseItem()
                               {
                                   Id = pair.Key,
                                   Html = pair.Value
                               }).ToArray();

                Serializer.WriteJson(response.OutputStream, arrList, response.ContentEncoding); // serializes Id as "id" and Html as "html" in JSON
            }

            internal string GetJsonText()
            {
                var arrList = (from pair in _idHtml
                               select new KeyedServerResponseItem()
                               {
                                   Id = pair.Key,
                                   Html = pair.Value
                               }).ToArray();

                // ClientUI stores this string in ClientUIData.BodyContent rather than writing it
                // directly.
                return Serializer.ToJson(arrList);
            }
        }

        private class CategoryUpdateResponse : KeyedServerResponse
        {
            private readonly CompatEngine _engine;
            /// <summary>
            /// Public so ClientUI can copy it into FeatureActions; it merges the actions of all
            /// rendered categories.
            /// </summary>
            public readonly Dictionary<string, ICollection<UIAction>> ActionStack = new Dictionary<string, ICollection<UIAction>>(); 
            private readonly bool _isInitialLoad; // is this is the first time loading categories to the page after a config load?
            private readonly bool _isForPopOut;
            private readonly PopOutState? _currentPopOutState;
            private readonly IEnumerable<string> _pinnedCatIds;
            private readonly string _tabId;

            internal CategoryUpdateResponse(CompatEngine engine, IEnumerable<string> catIds, bool isInitialLoad = false,
                                            bool isForPopOut = false, PopOutState? currentPopOutState = default,
                                            IEnumerable<string> pinnedCatIds = null, string tabId = null)
                : base(catIds)
            {
                _engine = engine;
                _isInitialLoad = isInitialLoad;
                _isForPopOut = isForPopOut;
                _currentPopOutState = currentPopOutState;
                _pinnedCatIds = pinnedCatIds;
                _tabId = tabId;
            }

            /// <summary>
            /// Each id gets its own UI definition built for just that category. The initial-load
            /// flag is passed only for the first id, because init turns false after one pass.
            /// </summary>
            internal override void BuildResponseData()
            {
                var state = UserState.Get(true);
                var init = true;

                foreach (var id in Ids)
                {
                    var uiDefn = state.GetUIDefn(_engine, _isInitialLoad && init, new[] { id }, _isForPopOut, _currentPopOutState, _pinnedCatIds, _tabId);
                    var writeHtml = buildDocumentHtml(uiDefn);
                    if (!string.IsNullOrWhiteSpace(writeHtml))
                    {
                        // The rendered HTML is cut into pieces at each "<div id=c" marker.
                        var client_ids = writeHtml.SplitFor("<div id=c").ToList();
                        // With one piece, or when the first piece is the top view region, the
                        // whole HTML is stored under the requested id.
                        if (client_ids.Count == 1 || (client_ids.Count > 1 && client_ids[0].StartsWith("<div id=topViewRgn")))
                        {
                            SetHtml(id, XmlCommon.StripXmlWhitespace(writeHtml));
                        }
                        else
                        {
                            foreach (string client_id in client_ids)
                            {
                                // In a piece beginning with the nine-character "<div id=c", offset
                                // 9 is the first character after it, so the next three characters
                                // become the key. The piece must be at least 12 characters long.
                                string clientId = client_id.Substring(9, 3);
                                SetHtml(clientId, XmlCommon.StripXmlWhitespace(client_id));
                            }
                        }
                    }

                    // Actions are taken after rendering, because rendering is what queues them.
                    uiDefn.DumpUiActionQueue().ForEach(keyPair => addToActionStack(keyPair.Key, keyPair.Value));
                    init = false;
                }
            }

            /// <summary>
            /// Null or empty collections are skipped. The first collection seen for a key is stored
            /// by reference, and later ones are added into that same collection.
            /// </summary>
            private void addToActionStack(string key, ICollection<UIAction> actions)
            {
                if (actions == null || actions.Count == 0) return;

                if (!ActionStack.ContainsKey(key))
                {
                    ActionStack[key] = actions;
                }
                else
                {
                    var items = ActionStack[key];
                    foreach (var action in actions)
                    {
                        items.Add(action);
                    }
                }
            }
        }
    }
}
