/*
 * Produces branding style markup and image URLs for the configurator UI by probing the file
 * system. The category bar style is empty when branding is off. Otherwise it points at the theme's
 * styles folder when CatbarBranding.png exists in the user styles folder, and at the common folder
 * when it does not. The toolbar image is searched in the user styles folder and then the theme
 * folder, trying PNG before SVG, and falls back to the core SVG.
 */
using System.IO;
using System.Web;
using Renlerio.MPC.Common.Integration;
using Renlerio.Common.Configuration.Settings;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
    /// <summary>
    /// Utility class that returns branding properties like css and images.
    /// </summary>
    public static class UIStyleUtil
    {
        public static string CategoryBarBrandingCssStyle
        {
            get
            {
                // The style is an attribute fragment with a leading space, so empty text means no
                // attribute at all.
                if (!ExpSettings.Site.UserInterface.CategoryBar.ShowBranding)
                {
                    return string.Empty;
                }

                // if not user branded (checks for images as size will not be branded), fallback to common for image
                string branidngImageUrl = fileExists(WebPath.GetPath(WebPathEntry.UserStylesFolder, WebPathType.Physical), "CatbarBranding.png") 
                    ? $"../styles/{ExpSettings.Site.UserInterface.Theme}"
                    : "../styles/Common";

                // Example: theme "Blue" with the file present gives
                // url(../styles/Blue/CatbarBranding.png); without it,
                // url(../styles/Common/CatbarBranding.png).
                return $" style=\"background-position:right bottom; background-repeat:no-repeat; background-image:url({branidngImageUrl}/CatbarBranding.png)\"";
            }
        }

        public static string ToolbarBrandingImageUrl
        {
            get
            {
                if (!tryGetExistingFileUrl(getSearchPaths(), new[] { "ToolbarBranding.png", "ToolbarBranding.svg" }, out var result))
                {
                    result = WebPath.GetPath(WebPathEntry.StylesRootFolder, "/Core/ToolbarBranding.svg");
                }

                return result;
            }
        }

        private static (string folderPath, string folderUrl)[] getSearchPaths()
        {
            // The user styles folder comes first, so its files win over the theme folder's.
            return new[]
            {
                (
                    WebPath.GetPath(WebPathEntry.UserStylesFolder, WebPathType.Physical),
                    WebPath.GetPath(WebPathEntry.UserStylesFolder)
                    ),
                (
                    WebPath.GetPath(WebPathEntry.StylesRootFolder, ExpSettings.Site.UserInterface.Theme, WebPathType.Physical),
                    WebPath.GetPath(WebUserPathEntry.Styles)
                )
            };
        }

        private static bool tryGetExistingFileUrl((string folderPath, string folderUrl)[] paths, string[] files, out string result)
        {
            bool found = false;
            result = null;

            // Folder order outranks file type: an SVG in the first folder wins over a PNG in the
            // second.
            foreach ((string checkingFolderPath, string checkingFolderUrl) in paths)
            {
                foreach (string checkingFile in files)
                {
                    if (fileExists(checkingFolderPath, checkingFile))
                    {
                        result = checkingFolderUrl + "/" + checkingFile;
                        found = true;
                        // This break leaves only the file loop; the found check below stops the
                        // folder loop.
                        break;
                    }
                }

                if (found)
                {
                    break;
                }
            }

            return found;
        }

        private static bool fileExists(string path, string fileName)
        {
            return File.Exists(Path.Combine(path, fileName));
        }
    }
}
