/*
 * Supplies localized warning texts, configuration line display names, theme stylesheet paths, and
 * series, model and option image URLs or IMG tags. The constructor captures the current user's
 * engine, string table and static resource variance parameter once, so later calls reflect the
 * state at construction. Image lookups prefer the engine's current series, model and option data.
 * Without an engine, series data comes from a cache lookup, and model or option images come back
 * empty.
 */
using System;
using System.Text;
using Renlerio.CalcEngine;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;
using Renlerio.MPC.Common.Web;

namespace Renlerio.MPC.Common.UI.TransformHelpers {
    public class QuickViewXmlUtil {

        /// <summary>
        /// May be null; each engine-dependent method checks it before use.
        /// </summary>
        private readonly CompatEngine _engine;
        private readonly string _configXml;
        private readonly StringCacheEntry _strings;
        private readonly string _staticVariance;

        public QuickViewXmlUtil(string configXml) {

            var userState = UserState.Get(true);
            _configXml = configXml;
            _engine = UserState.Util.GetEngine(userState);
            _strings = StringCache.GetStrings(userState);
            _staticVariance = GlobalState.StaticResourceVarianceParameter;
        }

        /// <summary>
        /// Looks the text up by key in the string table captured in the constructor.
        /// </summary>
        public string GetHasErrorsText() {
            return _strings["GEN_WRN_ERROR"];
        }

        public string GetIsLockedText() {
            return _strings["GEN_WRN_LOCKED"];
        }

        public string GetIsPendingLockText() {
            return _strings["GEN_WRN_PENDINGLOCK"];
        }

        public string GetIsDraftModeText() {
            return _strings["GEN_WRN_DRAFT"];
        }

        [Obsolete("Preferred to use HasConfigurationDisplayName() and GetConfigurationDisplayName().  This function will be removed in the future.")]
        public string GetConfigDisplayName(string defaultValue, int lineItemId) {
            return ConfigurationDisplayNameHelper.GetConfigLineDisplayName(_configXml, lineItemId, defaultValue);
        }

        public bool HasConfigurationDisplayName(int lineItemId) {
            return ConfigurationDisplayNameHelper.HasConfigLineDisplayName(_configXml, lineItemId);
        }

        /// <summary>
        /// Passes an empty string as the default, unlike the obsolete overload, which takes the
        /// default from the caller.
        /// </summary>
        public string GetConfigurationDisplayName(int lineItemId) {
            return ConfigurationDisplayNameHelper.GetConfigLineDisplayName(_configXml, lineItemId, "");
        }

        public string GetThemeDirectory() {
            return $"{WebPath.GetPath(WebPathEntry.SiteStylesFolder, WebPathType.Virtual)}/{ExpSettings.Site.UserInterface.Theme}";
        }

        public string GetCoreThemeStyleSheet() {
            // The '?' is part of the path handed to GetPath and the variance parameter follows it,
            // so the URL changes whenever that parameter does.
            return $"{WebPath.GetPath(WebPathEntry.SiteStylesFolder, "Common/Core.css?", WebPathType.Virtual)}{_staticVariance}";
        }

        public string GetThemeStyleSheetUrl() {
            return $"{WebPath.GetPath(WebPathEntry.SiteStylesFolder, WebPathType.Virtual)}/{ExpSettings.Site.UserInterface.Theme}/Theme.css?{_staticVariance}";
        }

        public string GetPublishSetName(string seriesId) {
            // Uses the engine's series when an engine exists and its series is not Unspecified.
            // Otherwise it resolves seriesId through the identifier cache.
            var seriesInfo = _engine != null && _engine.Series != SeriesIdentifier.Unspecified ? _engine.Series : IdentifiersUtil.GetSeriesFromCache(seriesId);
            return seriesInfo.PublishSetName;
        }

        public string SeriesImageUrl(string seriesId) {
            // seriesId is used only when there is no engine. A missing series info or an empty
            // picture file gives an empty URL.
            var seriesInfo = _engine != null ? _engine.CategoryOptionInfo.SeriesInfo : MasterCacheUtil.GetSeriesInfo(seriesId);
            if (seriesInfo == null || string.IsNullOrEmpty(seriesInfo.PictureFile))
                return string.Empty;
            return WebPath.GetPath(WebPathEntry.SiteImagesFolder, seriesInfo.PictureFile, WebPathType.Virtual);
        }

        public string SeriesImageTag(string seriesId) {
            return buildImageTag(SeriesImageUrl, seriesId, 0, 0);
        }

        public string SeriesImageTag(string seriesId, int width, int height) {
            return buildImageTag(SeriesImageUrl, seriesId, width, height);
        }

        public string ModelImageUrl(string modelId) {
            if (_engine != null) {
                var modelInfo = _engine.CategoryOptionInfo.ModelInfo;

                if (modelInfo == null || string.IsNullOrEmpty(modelInfo.PictureFile))
                    return string.Empty;
                else
                    return WebPath.GetPath(WebPathEntry.SiteImagesFolder, modelInfo.PictureFile, WebPathType.Virtual);
            } else {
                return string.Empty;
            }
        }

        public string ModelImageTag(string modelId) {
            return buildImageTag(ModelImageUrl, modelId, 0, 0);
        }

        public string ModelImageTag(string modelId, int width, int height) {
            return buildImageTag(ModelImageUrl, modelId, width, height);
        }

        public string OptionImageUrl(string optionId) {
            if (_engine != null) {
                var optionInfo = _engine.CategoryOptionInfo.GetOptionById(optionId);

                if (optionInfo == null || string.IsNullOrEmpty(optionInfo.ImageUrl))
                    return string.Empty;
                else
                    return WebPath.GetPath(WebPathEntry.SiteImagesFolder, _engine.Model.PublishSetGuid + "_" + optionInfo.ImageUrl, WebPathType.Virtual);

            } else {
                return string.Empty;
            }
        }

        public string OptionImageTag(string optionId) {
            return buildImageTag(OptionImageUrl, optionId, 0, 0);
        }

        public string OptionImageTag(string optionId, int width, int height) {
            return buildImageTag(OptionImageUrl, optionId, width, height);
        }

        /// <summary>
        /// Builds the tag from the URL the delegate returns for id, and an empty URL yields no tag
        /// at all. A width or height of 0 omits that attribute; other values are written with a px
        /// suffix. Width 120 and height 0 give &lt;IMG alt="" src="url" width="120px" /&gt;.
        /// </summary>
        private string buildImageTag(Func<string, string> fnGetImageUrl, string id, int width, int height) {
            var imageUrl = fnGetImageUrl(id);

            if (string.IsNullOrEmpty(imageUrl))
                return string.Empty;

            var sb = new StringBuilder();

            sb.Append("<IMG alt=\"\" src=\"");
            sb.Append(imageUrl);
            sb.Append("\"");

            if (width != 0)
                sb.Append(" width=\"" + width + "px\"");

            if (height != 0)
                sb.Append(" height=\"" + height + "px\"");

            sb.Append(" />");
            return sb.ToString();
        }
    }
}
