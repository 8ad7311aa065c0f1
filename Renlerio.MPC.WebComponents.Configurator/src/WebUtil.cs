using Renlerio.Common.Web;
using Renlerio.RegexLib.WebConfig;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration;
using System;
using System.IO;


namespace Renlerio.MPC.WebComponents.Configurator
{
    /// <summary>
    /// Provides a set of web utility/convenience methods
    /// specific to use by the Renlerio CPQ web components.
    /// </summary>
    internal static class WebUtil
    {
        /// <summary>
        /// Retrieves the LineItemId from the specified string.
        /// </summary>
        /// <param name="postBackValue">The postback value that holds the line item id.</param>
        /// <returns>The line item id, or -1 if none is found.</returns>
        public static int GetLineItemIdFromPostBackValue(string postBackValue)
        {
            if (string.IsNullOrWhiteSpace(postBackValue))
            {
                return -1;
            }

            RegLineItemId regex = new RegLineItemId();
            var match = regex.Match(postBackValue);
            if (!match.Success)
            {
                return -1;
            }

            // int.Parse throws on overflow when the captured digits exceed the int range; only the
            // empty and no-match cases return -1.
            return int.Parse(match.Groups["LINEITEMID"].Value);
        }

        /// <summary>
        /// Loads Javascript for the global and specified culture. 
        /// </summary>
        public static string LoadCultureScript(string cultureName)
        {
            string path = ""; // declared outside try for error message

            try
            {
                // Get the path and load the file.
                path = WebPath.GetPath(WebPathEntry.BinPath, @"cultures\culture." + cultureName + ".min.js", WebPathType.ConfiguratorDefaultContent);
                var script = File.ReadAllText(path);

                // Scripts are minified into single lines, so we only need to discard the part we don't need
                // Trim to start at the ! mark.
                script = script.Substring(script.IndexOf("!"));

                return script;
            }
            catch (FileNotFoundException)
            {
                string error = "Could not find culture file " + path + ". Client side formatting will use default format culture.";
                Log.WriteWarning(error);
                return null;
            }
            catch (Exception e)
            {
                string error = string.Format("Error loading culture script. Client side formatting will use default format culture. Error: {0}{1}", Environment.NewLine, e);
                Log.WriteWarning(error);
                return null;
            }
        }
    }
}
