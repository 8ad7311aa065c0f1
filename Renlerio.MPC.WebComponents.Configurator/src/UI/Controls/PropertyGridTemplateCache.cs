/*
 * Collects, for one HTTP request and one engine, the HTML and client metadata of property grid
 * templates and previews, plus the selected and preview options, and then writes them out as
 * JavaScript. Current stores a single instance in HttpContext.Items under a key that includes the
 * engine id, and creates it only on the Configure step. During rendering, controls add template
 * HTML, preview HTML, client-initialized control ids and property ids, each keyed by a
 * case-insensitive template or category key. Afterwards, RenderCachedItems assigns whole EXP_GT,
 * EXP_GPT, EXP_PO and EXP_DO values, while RenderCachedItemsAppend emits calls that add to client
 * state already on the page. Entries are created lazily on first access, even by queries.
 */
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Linq;
using System.Text;
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Utility;


namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
	#region PropertyGridTemplateCache	

	sealed class PropertyGridTemplateCache
	{
		const string CacheKey = "PropertyGridTemplateCache";

		/// <summary>
		/// Private, so instances come only from Current.
		/// </summary>
		PropertyGridTemplateCache()
		{		
		}

        internal static PropertyGridTemplateCache Current(UserState userState, CompatEngine engine)
        {
            // For example, engine id "E1" gives the key "PropertyGridTemplateCache::E1", which
            // keeps the caches of different engines in the same request apart.
            string cacheKey = CacheKey + "::" + engine.Id;

            // HttpContext.Items lives for one request only, so nothing here survives to the next
            // request. The call also requires an active HttpContext.
            IDictionary items = HttpContext.Current.Items;
            PropertyGridTemplateCache cache = items[cacheKey] as PropertyGridTemplateCache;
            
            // A cache is created only on the Configure step. On other steps this returns null unless
            // one was already stored for this request.
            if( cache == null &&  ConfigStep.Configure == userState.GetCurrentStep(engine) )
            {
                cache = new PropertyGridTemplateCache();
                items[cacheKey] = cache;
            }
            return cache;
        }

        internal static void RenderCachedItems(HtmlTextWriter writer, UserState userState, CompatEngine engine)
        {
            PropertyGridTemplateCache cache = Current(userState, engine);
            // Both a missing cache and a cache without entries fall through to the null
            // assignments below.
            if( null != cache && cache.TemplatesCount > 0 )
            {                
                StringBuilder sb = new StringBuilder();
                // Each entry with template HTML takes four consecutive EXP_GT slots: key, HTML,
                // control id array or null, and property id array or null. Two such entries give
                // EXP_GT=new Array(8). Entries holding only preview HTML are skipped in this
                // array.
                int i = 0;
                foreach (var pair in cache.EnumTemplates())
                {
                    var e = pair.Value;
                    if (!string.IsNullOrEmpty(e.TemplateHtml))
                    {
                        // Keys and HTML are placed between double quotes as they are, so they must
                        // already be escaped for a double-quoted JavaScript string.
                        sb.AppendFormat("EXP_GT[{0}]=\"{1}\";", i++, pair.Key);
                        sb.AppendFormat("EXP_GT[{0}]=\"{1}\";", i++, e.TemplateHtml);
                        
                        if (e.ClientGenControlIds == null || e.ClientGenControlIds.Count == 0)
                        {
                            sb.AppendFormat("EXP_GT[{0}]=null;", i++);
                        }
                        else
                        {
                            sb.AppendFormat("EXP_GT[{0}]=[", i++);
                            sb.Append(
                                DelimitedString.Build(
                                    e.ClientGenControlIds.Select(x => "'" + x + "'"),
                                    ","));
                            sb.Append("];");
                        }

						if (e.PropIds == null || e.PropIds.Count == 0)
						{
							sb.AppendFormat("EXP_GT[{0}]=null;", i++);
						}
						else
						{
							sb.AppendFormat("EXP_GT[{0}]=[", i++);
							sb.Append(
								DelimitedString.Build(
									e.PropIds.Select(x => "'" + x + "'"),
									","));
							sb.Append("];");
						}
					}
                }
                // The array is declared only after the loop, because its length i is known only
                // then. The buffered slot assignments follow it.
                writer.Write("EXP_GT=new Array({0});", i);
                writer.Write(sb.ToString());
                // The buffer and the counter are reset and reused for EXP_GPT, which uses two
                // slots per entry with preview HTML: key, then HTML.
                sb.Clear();

                i = 0;
                foreach (var pair in cache.EnumTemplates())
                {
                    var e = pair.Value;

                    if (!string.IsNullOrEmpty(e.PreviewHtml))
                    {
                        sb.AppendFormat("EXP_GPT[{0}]=\"{1}\";", i++, pair.Key);
                        sb.AppendFormat("EXP_GPT[{0}]=\"{1}\";", i++, e.PreviewHtml);
                    }
                }
                writer.Write("EXP_GPT=new Array({0});", i);
                writer.Write(sb.ToString());
                                
                // Preview options
                if( cache._previewOptions.Count() > 0 )
                {
                    writer.Write("EXP_PO=[");
                    writer.Write(DelimitedString.Build(cache._previewOptions, ",") );
                    writer.Write("];");
                }
                else
                {
                    writer.Write("EXP_PO=null;");
                }

                // Now we need options
                writer.Write("EXP_DO=[");
                writer.Write(DelimitedString.Build(cache._selectedOptions, ",") );
                writer.Write("];");               
            }
            else
            {
                // Assigns all four globals even when there is nothing to send, so the client never
                // sees stale or undefined arrays.
                writer.Write("EXP_GT=null;EXP_DO=null;");
                writer.Write("EXP_GPT=null;EXP_PO=null;");
            }
        }

        /// <summary>
        /// Emits one expAppendNewGridTemplate(key, html, ids or null, propIds or null) call for
        /// each entry with template HTML, followed by an expAppendNewGridPreviewTemplate call when
        /// that same entry also has preview HTML. Unlike RenderCachedItems, a preview-only entry
        /// emits nothing, and EXP_PO is left untouched when there are no preview options. Without a
        /// cache or entries, nothing at all is written.
        /// </summary>
        internal static void RenderCachedItemsAppend(HtmlTextWriter writer, UserState userState, CompatEngine engine)
        {
            PropertyGridTemplateCache cache = Current(userState, engine);
            if (null != cache && cache.TemplatesCount > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (var pair in cache.EnumTemplates())
                {
                    var e = pair.Value;

                    if (!string.IsNullOrEmpty(e.TemplateHtml))
                    {
                        sb.Append("expAppendNewGridTemplate(");
                        sb.Append("\"" + pair.Key + "\",");
                        sb.Append("\"" + e.TemplateHtml + "\",");

                        if (e.ClientGenControlIds == null || e.ClientGenControlIds.Count == 0)
                        {
                            sb.Append("null,");
                        }
                        else
                        {
                            sb.Append("[");
                            sb.Append(
                                DelimitedString.Build(
                                    e.ClientGenControlIds.Select(x => "'" + x + "'"),
                                    ","));
                            sb.Append("],");
                        }

                        if (e.PropIds == null || e.PropIds.Count == 0)
                        {
                            sb.Append("null");
                        }
                        else
                        {
                            sb.Append("[");
                            sb.Append(
                                DelimitedString.Build(
                                    e.PropIds.Select(x => "'" + x + "'"),
                                    ","));
                            sb.Append("]");
                        }

                        sb.Append(");");

                        if (!string.IsNullOrEmpty(e.PreviewHtml)) {
                            sb.Append("expAppendNewGridPreviewTemplate(");
                            sb.Append("\"" + pair.Key + "\",");
                            sb.Append("\"" + e.PreviewHtml + "\");");
                        }
                    }
                }
                writer.Write(sb.ToString());

                // Preview options
                if (cache._previewOptions.Any())
                {
                    writer.Write("EXP_PO=[");
                    writer.Write(DelimitedString.Build(cache._previewOptions, ","));
                    writer.Write("];");
                }

                // Now we need options
                writer.Write("EXP_DO=[");
                writer.Write(DelimitedString.Build(cache._selectedOptions, ","));
                writer.Write("];");
            }
        }

        /// <summary>
        /// Returns the dictionary itself, so adding entries during enumeration would break the
        /// enumeration.
        /// </summary>
        internal IEnumerable<KeyValuePair<string, TemplateEntry>> EnumTemplates()
        {
            return _templates;
        }

        internal int TemplatesCount { get { return _templates.Count; } }
        internal int SelectedOptionCount { get { return _selectedOptions.Count; } }
        internal int PreviewOptionCount { get { return _previewOptions.Count; } }

        /// <summary>
        /// Each field is filled independently through the Add methods, so any of them may still be
        /// null when rendering.
        /// </summary>
        internal class TemplateEntry
        {
            public string TemplateHtml;
            public string PreviewHtml;
            public List<string> ClientGenControlIds;
            public List<string> PropIds;
        }

        /// <summary>
        /// Each string is already a JavaScript array literal built by AddSelectedOption, and is
        /// joined with commas into EXP_DO.
        /// </summary>
        readonly List<string> _selectedOptions = new List<string>();
		readonly List<string> _previewOptions = new List<string>();
        /// <summary>
        /// Case-insensitive, so "Cat1" and "CAT1" share one entry.
        /// </summary>
        readonly CaseInsensitiveDictionary<TemplateEntry> _templates = new CaseInsensitiveDictionary<TemplateEntry>();

        /// <summary>
        /// A second call for the same key replaces the earlier HTML.
        /// </summary>
        internal void AddTemplate(string templateKey, string templateHtml)
        {
            TemplateEntry entry = GetEntry(templateKey);
            entry.TemplateHtml = templateHtml;
        }

        internal void AddPreview(string previewKey, string previewHtml)
        {
            TemplateEntry entry = GetEntry(previewKey);
            entry.PreviewHtml = previewHtml;
        }

        /// <summary>
        /// Duplicate ids are not filtered here. HasClientInitializedControlId lets callers check
        /// before adding.
        /// </summary>
        internal void AddClientInitializedControlId(string categoryId, String clientPropId)
        {
            TemplateEntry entry = GetEntry(categoryId);
            if (entry.ClientGenControlIds == null)
                entry.ClientGenControlIds = new List<string>();
            entry.ClientGenControlIds.Add(clientPropId);            
        }
        internal void AddProp(string categoryId, String clientPropId)
        {
            TemplateEntry entry = GetEntry(categoryId);
            if (entry.PropIds == null)
                entry.PropIds = new List<string>();
            entry.PropIds.Add(clientPropId);
        }

        /// <summary>
        /// GetEntry creates an empty entry for an unknown key, so this query can add a key. Such an
        /// entry renders nothing until it gets template HTML. Ids are matched case-sensitively,
        /// unlike the keys.
        /// </summary>
        internal bool HasClientInitializedControlId(string categoryId, String clientPropId)
        {
            TemplateEntry entry = GetEntry( categoryId );
            List<string> idList = entry.ClientGenControlIds;
            if (idList == null)
                return false;
            else
                return
                    idList.Contains(
                        clientPropId,
                        StringComparer.InvariantCulture);
        }

        internal bool HasProp(string categoryId, String clientPropId)
        {
            TemplateEntry entry = GetEntry(categoryId);
            List<string> idList = entry.PropIds;
            if (idList == null)
                return false;
            else
                return
                    idList.Contains(
                        clientPropId,
                        StringComparer.InvariantCulture);
        }

        internal void AddSelectedOption(CategoryOption option)
        {
            // A non-merge category produces ['cat','opt',state]. A merge category appends the
            // client id of the category it joins to. The state is the integer value of Locked when
            // props are locked, otherwise undefined. For example: "['C1','O2',undefined]".
            _selectedOptions.Add(option.Category.JoinBehavior != JoinBehavior.Merge
                                     ? "['" + option.CategoryClientId + "','" + option.ClientId + "'," +
                                       (option.LockedProps ? ((int) ClientDisplayState.Locked).ToString() : "undefined") + "]"
                                     : "['" + option.CategoryClientId + "','" + option.ClientId + "'," +
                                       (option.LockedProps ? ((int) ClientDisplayState.Locked).ToString() : "undefined") + ",'" +
                                       option.Category.JoinedToCat.ClientId + "']");
        }

        internal void AddPreviewOption(string categoryClientId, string optionClientId)
        {
			// Produces a two-element literal such as "['C1','O2']" for EXP_PO.
			_previewOptions.Add("['" + categoryClientId + "','" + optionClientId + "']");
        }
        
        /// <summary>
        /// Get-or-create: an unknown key gets a blank entry stored before it is returned.
        /// </summary>
        private TemplateEntry GetEntry(string key)
        {
            if( !_templates.ContainsKey(key) )
            {
                _templates.Add( key, new TemplateEntry() ); 
            }
            return _templates[key];
        }

        /// <summary>
        /// Unlike GetEntry, this never creates an entry. A missing key or missing HTML yields an
        /// empty string.
        /// </summary>
        internal string GetTemplateHtml(string templateKey)
        {
            TemplateEntry tEntry;
            _templates.TryGetValue(templateKey, out tEntry);
            return tEntry?.TemplateHtml ?? string.Empty;
        }
	}
	
	#endregion
}
