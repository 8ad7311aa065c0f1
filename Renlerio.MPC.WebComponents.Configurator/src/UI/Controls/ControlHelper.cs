/*
 * Converts configured background image settings into CSS values for section rendering. GetImageUrl
 * resolves an image reference in one of three forms to a URL. The two mapping methods turn
 * position and repeat enums into CSS keyword text, and fall back to the enum name for unlisted
 * values.
 */
using System;
using System.Web;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    internal static class ControlHelper
    {
        /// <summary>
        /// The first character, or the presence of "://", chooses the form. url must not be null,
        /// since StartsWith is called on it directly.
        /// </summary>
        internal static string GetImageUrl(string url, string publishSetPrefix, TokenStringCallback callback)
        {
            // If the link starts with a :, it's a static file, otherwise it's served dynamically from the
            // cached publish set and we need to use the web path for the publish set resource type
            // specified in the install configuration.
            if (url.StartsWith(":"))
            {
                //-- Web/Static file, ?Resource=xxxxx
                return WebPath.GetPath(WebPathEntry.WebResources, url.Substring(1));
            }
            else if (url.Contains("://"))
            {
                // Full URLs may hold tokens, which the caller's callback replaces.
                var backgroundImageToken = new TokenString(url);
                return backgroundImageToken.PerformReplacement(callback);
            }
            else
            {
                // Example: "img/a b.png" with prefix "p_" yields the publish set client path plus
                // "/p_img/a%20b.png"; the prefix itself is not encoded.
                return WebPath.GetPath(WebPathEntry.PublishSet, WebPathType.ClientRelative) + "/" +
                       publishSetPrefix + HttpUtility.UrlPathEncode(url);
            }
        }

        /// <summary>
        /// The middle row maps to the CSS keyword center, e.g. MiddleLeft gives "center left".
        /// </summary>
        internal static string GetBackgroundImagePosition(BackgroundImagePosition position)
        {
            switch (position)
            {
                case BackgroundImagePosition.TopLeft:
                    return "top left";
                case BackgroundImagePosition.TopCenter:
                    return "top center";
                case BackgroundImagePosition.TopRight:
                    return "top right";
                case BackgroundImagePosition.MiddleLeft:
                    return "center left";
                case BackgroundImagePosition.MiddleCenter:
                    return "center center";
                case BackgroundImagePosition.MiddleRight:
                    return "center right";
                case BackgroundImagePosition.BottomLeft:
                    return "bottom left";
                case BackgroundImagePosition.BottomCenter:
                    return "bottom center";
                case BackgroundImagePosition.BottomRight:
                    return "bottom right";
                default:
                    // Unlisted values, such as NotConfigured, come back as their enum name.
                    return position.ToString();
            }
        }

        /// <summary>
        /// RepeatFill maps to plain "repeat"; any unlisted value is returned as its enum name.
        /// </summary>
        internal static string GetBackgroundImageRepeat(BackgroundImageRepeat repeat)
        {
            switch (repeat)
            {
                case BackgroundImageRepeat.RepeatFill:
                    return "repeat";
                case BackgroundImageRepeat.NoRepeat:
                    return "no-repeat";
                case BackgroundImageRepeat.RepeatX:
                    return "repeat-x";
                case BackgroundImageRepeat.RepeatY:
                    return "repeat-y";
                default:
                    return repeat.ToString();
            }
        }
    }
}
