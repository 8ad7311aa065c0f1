/*
 * Loads the object links and URL patterns of one publish set from the database when constructed,
 * and turns a link into a small JSON object with a resolved URL, a display style and a tooltip.
 * GetObjectLinkData finds a link by id and resolves its style, falling back to the
 * category-default link when the style asks to inherit. It then calls replaceUrlTokens, which
 * fills {token} placeholders from the engine, the request and the stored patterns, expanding PID
 * patterns recursively, and then [expression] placeholders from the engine's property set. Links
 * are also grouped by map type in a concurrent dictionary of sets.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.Integration;
using Microsoft.Data.SqlClient;
using Renlerio.MPC.Common.Configurator;

namespace Renlerio.MPC.Common.StateManagement
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public sealed class ObjectLinkCache
    {
        /// <summary>
        /// Returns the live bag that the constructor filled; it is not copied.
        /// </summary>
        public IEnumerable<ObjectLink> ObjectLinks()
        {
            return _objectLinks;
        }

        /// <summary>
        /// An unknown map type gets an empty set added, so later calls for it return that same set.
        /// </summary>
        public IEnumerable<ObjectLink> ObjectLinks(ObjectLink.ObjectLinkMapType mapType)
        {
            if (!_objectLinksByMapType.ContainsKey(mapType))
            {
                _objectLinksByMapType.TryAdd(mapType, new HashSet<ObjectLink>());
            }
            return _objectLinksByMapType[mapType];
        }

        public IEnumerable<ObjectLinkPattern> ObjectLinkPatterns()
        {
            return _objectLinkPatterns;
        }

        /// <summary>
        /// Returns null and logs a warning when the link id is unknown or the UI element is null.
        /// On success the result looks like {"url":"...","display":"Overlay","tooltip":"..."}.
        /// </summary>
        public string GetObjectLinkData(CompatEngine engine, string linkId, IUIElement uiElement)
        {
            var objectLink = _objectLinks.FirstOrDefault(x => x.LinkId.AreEqual(linkId));
            if (objectLink == null)
            {
                Log.WriteWarning($"Object Link with ID '{linkId}' not found!", "Object Link not found.");
                return null;
            }

            if (uiElement == null)
            {
                Log.WriteWarning($"UIElement invalid for Object Link with ID '{linkId}'", "Invalid UI Element");
                return null;
            }

            var url = replaceUrlTokens(objectLink.Url, engine, objectLink, uiElement);
            var style = objectLink.Style;
            var tooltip = objectLink.ToolTip;
            // An inheriting link takes its style and tooltip from the top-level category-default
            // link whose ObjectId equals this link's ParentId. If there is none, or its style is
            // zero, the style becomes Overlay and the link's own tooltip stays.
            if ((objectLink.Style & ObjectLinkStyle.DisplayInherit) == ObjectLinkStyle.DisplayInherit)
            {
                var cdObjectLink = ObjectLinks(ObjectLink.ObjectLinkMapType.CategoryOptionDefault).FirstOrDefault(x => x.ObjectId == objectLink.ParentId && string.IsNullOrEmpty(x.ParentId));
                if (cdObjectLink != null && cdObjectLink.Style > 0)
                {
                    style = cdObjectLink.Style;
                    tooltip = cdObjectLink.ToolTip;
                }
                else
                {
                    style = ObjectLinkStyle.Overlay;
                }
            }
            // When the style holds several named flags, ToString gives a comma-separated list, and
            // only the last name is kept as the display value.
            var display = style.ToString().Split(',').Last().Trim();


            // Only the tooltip is JSON-escaped here; url and display are inserted as they are.
            return "{\"url\":\"" + url +
                   "\",\"display\":\"" + display +
                   "\",\"tooltip\":\"" + HttpUtility.JavaScriptStringEncode(tooltip) + "\"}";
        }

        /// <summary>
        /// Resolves placeholders in two passes: brace tokens first, using the link, engine, request
        /// and current date, then square-bracket expressions evaluated by the engine.
        /// </summary>
        private string replaceUrlTokens(string url, CompatEngine engine, ObjectLink objectLink, IUIElement uiElement)
        {
            var model = engine.Model;
            var series = engine.CategoryOptionInfo.SeriesInfo;
            var modelInfo = engine.CategoryOptionInfo.ModelInfo;

            // Tokens should be denoted by having a closing '}'
            var regex = new Regex(@"(?<=\{)[^}]*(?=\})", RegexOptions.IgnoreCase);
            var matches = regex.Matches(url);
            var tokens = matches.Cast<Match>().Select(m => m.Value).Distinct().ToList();
            var result = url;
            var environment = ExpSettings.Site?.EnvironmentName;
            foreach (var token in tokens)
            {
                if (token.StartsWith("PID:"))
                {
                    // A pattern applies when its id matches the text after "PID:" and one of these
                    // holds: its pipe-separated Environments include the current environment, no
                    // environment name is configured, or Environments is empty. Splitting an empty
                    // string gives one empty element, which the last condition checks.
                    var objectLinkPattern = _objectLinkPatterns.Where(p => p.PatternId == token.Replace("PID:", "") && (Array.IndexOf(p.Environments.Split('|'), environment) > -1 || string.IsNullOrEmpty(environment) || p.Environments.Split('|').Length == 0 || (p.Environments.Split('|').Length == 1 && p.Environments.Split('|')[0] == string.Empty))).FirstOrDefault();
                    if (objectLinkPattern != null && !string.IsNullOrEmpty(objectLinkPattern.Pattern))
                    {
                        // The pattern text is resolved recursively with the same link and element,
                        // so patterns can contain further tokens.
                        result = result.Replace("{" + token + "}", replaceUrlTokens(objectLinkPattern.Pattern, engine, objectLink, uiElement));
                        continue;
                    }

                    // A token in this branch always starts with "PID:", so an id with no matching
                    // non-empty pattern is replaced by UNKNOWN_ENVIRONMENT.
                    if(token.Contains("PID:"))
                    {
                        result = result.Replace("{" + token + "}", "UNKNOWN_ENVIRONMENT");
                        continue;
                    }

                    result = result.Replace("{" + token + "}", "TOKEN_VALUE_NOT_FOUND");
                    continue;
                }

                // For a category-default link the ObjectId is the category; for other map types
                // the parent id is.
                var categoryId = objectLink.MapType == ObjectLink.ObjectLinkMapType.CategoryOptionDefault ? objectLink.ObjectId : objectLink.ParentId;
                var category = engine.CategoryOptionInfo.GetCategoryById(categoryId);
                var renlerioPath = WebPath.GetPath(WebPathEntry.RenlerioFolder, WebPathType.Virtual);
                // Drops the trailing character of the virtual folder path so templates can write
                // "{web-renlerio-root}/...".
                renlerioPath = renlerioPath.Substring(0, renlerioPath.Length - 1);

                // Values that come from names and ids are URL-encoded through safeUrlEncode. When
                // a value is null, string.Replace with a null replacement removes the placeholder
                // entirely. Publish set id and dates are inserted as they are; the month is padded
                // to two digits and the day is not, so July 7 gives 07 and 7.
                switch (token)
                {
                    case "objlink-id":
                        result = result.Replace("{" + token + "}", objectLink.LinkId);
                        break;
                    case "pubset-id":
                        result = result.Replace("{" + token + "}", model.PublishSetId.ToString());
                        break;
                    case "pubset-name":
                        result = result.Replace("{" + token + "}", safeUrlEncode(model.PublishSetName));
                        break;
                    case "series-id":
                        result = result.Replace("{" + token + "}", safeUrlEncode(model.SeriesId));
                        break;
                    case "series-desc":
                        result = result.Replace("{" + token + "}", safeUrlEncode(series.Name));
                        break;
                    case "model-id":
                        result = result.Replace("{" + token + "}", safeUrlEncode(model.ModelId));
                        break;
                    case "model-desc":
                        result = result.Replace("{" + token + "}", safeUrlEncode(modelInfo.Name));
                        break;
                    case "category-id":
                        result = result.Replace("{" + token + "}", safeUrlEncode(categoryId));
                        break;
                    case "category-desc":
                        result = result.Replace("{" + token + "}", safeUrlEncode(category.Description));
                        break;
                    case "category-clientid":
                        result = result.Replace("{" + token + "}", safeUrlEncode(category.ClientId));
                        break;
                    case "option-id":
                        result = result.Replace("{" + token + "}", safeUrlEncode(uiElement.Id));
                        break;
                    case "option-desc":
                        result = result.Replace("{" + token + "}", safeUrlEncode(uiElement.Description));
                        break;
                    case "option-clientid":
                        result = result.Replace("{" + token + "}", safeUrlEncode(uiElement.ClientId));
                        break;
                    case "web-langid":
                        // A missing user state or init settings makes the value null, which
                        // removes the token.
                        result = result.Replace("{" + token + "}", safeUrlEncode(UserState.Get(true)?.InitSettings?.UILanguageCulture.ToString()));
                        break;
                    case "web-renlerio-root":
                        result = result.Replace("{" + token + "}", safeUrlEncode(renlerioPath));
                        break;
                    case "web-sessionid":
                        result = result.Replace("{" + token + "}", safeUrlEncode(HttpContext.Current.Session.SessionID));
                        break;
                    case "date-year":
                        result = result.Replace("{" + token + "}", DateTime.Now.Year.ToString());
                        break;
                    case "date-month":
                        result = result.Replace("{" + token + "}", DateTime.Now.ToString("MM"));
                        break;
                    case "date-day":
                        result = result.Replace("{" + token + "}", DateTime.Now.Day.ToString());
                        break;
                    case "environments":
                        result = result.Replace("{" + token + "}", "NOT_IMPLEMENTED");
                        break;
                    // Unrecognized brace tokens become UNKNOWN_TOKEN rather than staying in the
                    // URL.
                    default:
                        result = result.Replace("{" + token + "}", "UNKNOWN_TOKEN");
                        break;
                }
            }

            // Category expressions should be denoted by having square brackets surrounding them
            regex = new Regex(@"(?<=\[)[^]]*(?=\])", RegexOptions.IgnoreCase);
            // Matches are taken from the original url, not from result, so square-bracket
            // expressions that only appear inside expanded PID patterns are not evaluated.
            matches = regex.Matches(url);
            tokens = matches.Cast<Match>().Select(m => m.Value).Distinct().ToList();
            foreach (var token in tokens)
            {
                try
                {
                    // The engine evaluates the bracketed expression. If evaluation throws, the
                    // bracketed text is kept but URL-encoded, so [X] becomes %5bX%5d.
                    var tokenValue = engine.Fps.GetPropValueFormatted("[" + token + "]");
                    result = result.Replace("[" + token + "]", safeUrlEncode(tokenValue));
                }
                catch (Exception)
                {
                    //ignore and just provide the raw token
                    result = result.Replace("[" + token + "]", safeUrlEncode("[" + token + "]"));
                }
            }

            return result;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1055")]
        private string safeUrlEncode(string str)
        {
            // HttpUtility.UrlEncode encodes spaces as "+", which is swapped for %20, so "Deluxe
            // Model" becomes "Deluxe%20Model". A literal plus is already encoded as %2b and is not
            // affected.
            return str == null ? null : HttpUtility.UrlEncode(str).Replace("+", "%20");
        }

        #region Init/Load (Static Lookups)

        private readonly CultureInfo _language;
        /// <summary>
        /// Together these hold every loaded link, the same links grouped by map type, and the URL
        /// patterns. They are filled only by the constructor's loaders; ObjectLinks adds empty
        /// groups for unknown map types.
        /// </summary>
        private readonly ConcurrentBag<ObjectLink> _objectLinks = new ConcurrentBag<ObjectLink>();
        private readonly ConcurrentDictionary<ObjectLink.ObjectLinkMapType, HashSet<ObjectLink>> _objectLinksByMapType = new ConcurrentDictionary<ObjectLink.ObjectLinkMapType, HashSet<ObjectLink>>();
        private readonly ConcurrentBag<ObjectLinkPattern> _objectLinkPatterns = new ConcurrentBag<ObjectLinkPattern>();

        internal ObjectLinkCache(IPublishSetIdentifier publishSetIdentifier)
        {
            // The language must be resolved before loadObjectLinks runs, because it decides which
            // query shape and parameter are used.
            _language = LocalizationHelper.GetLanguageCulture(publishSetIdentifier, out _);
            loadObjectLinks(publishSetIdentifier);
            loadObjectLinkPatterns(publishSetIdentifier);
        }

        private void loadObjectLinks(IPublishSetIdentifier publishSetIdentifier)
        {
            // Without a language the base text and tooltip are read. With one, localized text and
            // tooltip are joined by LangID and fall back to the base values through ISNULL. The
            // publish set id is interpolated into the SQL; the language is passed as a parameter.
            var sql = _language == null
                      ? $@"SELECT ol.PublishSetID, ol.LinkID, ol.URL, ol.SeqNo, ol.ImageURL, ol.Text, ol.ToolTip, olm.ObjectID, olm.MapType, olm.ParentID, olm.Style
                     FROM CT_ObjectLink ol
                     JOIN CT_ObjectLinkMap olm
                     ON ol.LinkID = olm.LinkID
                     WHERE ol.PublishSetID = {publishSetIdentifier.PublishSetId}
                     AND olm.PublishSetID = {publishSetIdentifier.PublishSetId} 
                     ORDER BY olm.MapType, olm.ObjectID, ol.SeqNo"
                      : $@"SELECT ol.PublishSetID, ol.LinkID, ol.URL, ol.SeqNo, ol.ImageURL, ISNULL(oll.[Text], ol.[Text]) AS [Text], ISNULL(oll.ToolTip, ol.ToolTip) AS ToolTip, olm.ObjectID, olm.MapType, olm.ParentID, olm.Style
                     FROM CT_ObjectLink ol
                     JOIN CT_ObjectLinkMap olm
                     ON ol.LinkID = olm.LinkID
                     LEFT JOIN CT_ObjectLink_Lang oll
                     ON ol.LinkID = oll.LinkID
                     AND oll.LangID = @LangID
                     WHERE ol.PublishSetID = {publishSetIdentifier.PublishSetId}
                     AND olm.PublishSetID = {publishSetIdentifier.PublishSetId} 
                     ORDER BY olm.MapType, olm.ObjectID, ol.SeqNo";

            using (var cm = new DataCommand(sql))
            {
                if (_language != null)
                    cm.Parameters.Add(new SqlParameter("@LangID", _language.Name));

                using (var reader = Data.GetDataReader(cm))
                {
                    while (reader.Read())
                    {
                        var iPublishSetId = reader.GetInt32("PublishSetID");
                        var sLinkId = reader.GetStringOrDefault("LinkID", String.Empty);
                        var sUrl = reader.GetStringOrDefault("URL", String.Empty);
                        // These casts unbox directly, so SeqNo must come back as int, MapType as a
                        // byte and Style as a short; any other column type throws
                        // InvalidCastException.
                        var iSeqNo = (int)reader.GetValue(reader.GetOrdinal("SeqNo"));
                        var sImageUrl = reader.GetStringOrDefault("ImageURL", String.Empty);
                        var sText = reader.GetStringOrDefault("Text", String.Empty);
                        var sToolTip = reader.GetStringOrDefault("ToolTip", String.Empty);
                        var objectId = reader.GetStringOrDefault("ObjectID", String.Empty);
                        var mapType = (ObjectLink.ObjectLinkMapType)(byte)reader.GetValue(reader.GetOrdinal("MapType"));
                        var parentId = reader.GetStringOrDefault("ParentID", String.Empty);
                        var style = (ObjectLinkStyle)(short)reader.GetValue(reader.GetOrdinal("Style"));
                        var objectLink = new ObjectLink(iPublishSetId, sLinkId, sUrl, iSeqNo, sImageUrl, sText, sToolTip, objectId, mapType, parentId, style);
                        _objectLinks.Add(objectLink);
                        // Adds the link to its map type's set, creating the set for the first link
                        // of that type.
                        if (_objectLinksByMapType.ContainsKey(mapType))
                        {
                            _objectLinksByMapType[mapType].Add(objectLink);
                        }
                        else
                        {
                            var objectLinks = new HashSet<ObjectLink> { objectLink };
                            // If another set was added for this map type after the check, it is
                            // overwritten with this one-element set.
                            if (!_objectLinksByMapType.TryAdd(mapType, objectLinks))
                                _objectLinksByMapType[mapType] = objectLinks;
                        }
                    }
                }
            }
        }

        private void loadObjectLinkPatterns(IPublishSetIdentifier publishSetIdentifier)
        {
            var sql = $@"SELECT *
                         FROM CT_ObjectLinkPattern
                         WHERE PublishSetID = {publishSetIdentifier.PublishSetId}";

            using (var cm = new DataCommand(sql))
            {
                using (var reader = Data.GetDataReader(cm))
                {
                    while (reader.Read())
                    {
                        var patternId = reader.GetString("PatternID");
                        // A NULL Environments column becomes an empty string, which makes the
                        // pattern apply in every environment.
                        var objectLinkPattern = new ObjectLinkPattern(reader.GetInt32("PublishSetID"), patternId, reader.GetString("Pattern"), reader.IsDBNull("Environments") ? string.Empty : reader.GetString("Environments"));
                        _objectLinkPatterns.Add(objectLinkPattern);
                    }
                }
            }
        }

        #endregion

    }
}
