/*
 * Shared helpers for publish options. They convert the letter codes D, I, C, T and A to and from
 * PublishInclude flags, parse selective ID specs into options objects, derive included sections
 * and counts from a publish manifest, and collect image files referenced by a template. The
 * template scan finds three settings tags, decodes their base64 XML payloads as Windows-1252 text
 * and runs XPath over them. Every candidate name then passes through ShouldAddImage and a
 * dictionary that drops duplicates.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.XPath;

using Renlerio.Common.Configuration.DesignCenter;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Common.Xml;
using Renlerio.RegexLib.Common;
using Renlerio.Core.Utility.Xml;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    public static class PublishUtil
    {
        /// <summary>
        /// Letters may appear anywhere and in any case, and other characters are ignored: "dt"
        /// gives Data | Templates, and an empty spec gives None.
        /// </summary>
        public static PublishInclude GetPublishIncludeSpec(string spec)
        {
            if (spec == null)
            {
                throw new ArgumentNullException("spec");
            }

            PublishInclude include = PublishInclude.None;
            string spec_upper = spec.ToUpperInvariant(); // for maximum simplicity, now that we have "templates" and "images"

            if (spec_upper.IndexOf('D') != -1)
                include = include | PublishInclude.Data;
            if (spec_upper.IndexOf('I') != -1)
                include = include | PublishInclude.Images;
            if (spec_upper.IndexOf('C') != -1)
                include = include | PublishInclude.ImageCompositionFiles;
            if (spec_upper.IndexOf('T') != -1)
                include = include | PublishInclude.Templates;
            if (spec_upper.IndexOf('A') != -1)
                include = include | PublishInclude.Auth;

            return include;
        }

        /// <summary>
        /// Each entry is "Type" or "Type:id1,id2", and entries whose type name does not parse are
        /// skipped. A null sequence yields null, but an empty one yields an empty options object.
        /// </summary>
        public static T GetPublishIdSpec<T>(IEnumerable<string> selectives) where T : PublishIdsOptions<PublishSelectiveType>, new()
        {
            if (selectives == null) { return null; }

            var spec = new T();

            foreach (var selective in selectives)
            {
                var sel_split = selective.Split(':');

                PublishSelectiveType type;

                // Enum.TryParse ignores case here, so "lists" and "Lists" both match.
                if (sel_split.Length == 0 || !Enum.TryParse(sel_split[0], true, out type))
                    continue;

                // if selspec has an ID list
                if (sel_split.Length > 1)
                {
                    // Only the text between the first and second colon is used; anything after a
                    // second colon is dropped. An empty part such as "Lists:" gives a single empty
                    // ID.
                    var ids = sel_split[1].Split(',').ToList();
                    for (int ii = 0; ii < ids.Count; ii++)
                    {
                        var id = ids[ii];

                        // make sure they didn't type a rule and an extension in all in one networkstring
                        if (type == PublishSelectiveType.Rules && id.Contains("|"))
                        {
                            throw new ArgumentOutOfRangeException("selective", "Extension rules cannot be individually published; please specify the primary rule instead.");
                        }

                        // remove all double quotes from the ID
                        ids[ii] = ids[ii].Replace("\"", string.Empty);
                    }
                    spec.AddPublishIds(type, ids);
                }
                else
                {
                    // A bare type name stands for every ID and is stored as the single ID "ALL".
                    spec.AddPublishIds(type, new string[] { "ALL" });
                }
            }

            return spec;
        }

        /// <summary>
        /// True only when every bit of value is set in include: Data | Images has Data, but does
        /// not have Data | Auth.
        /// </summary>
        public static bool PublishIncludeHas(PublishInclude include, PublishInclude value)
        {
            var valueAsInt = (int)value;
            return (((int)include) & valueAsInt) == valueAsInt;
        }

        public static string PublishIncludeToString(PublishInclude publishInclude)
        {
            // Emits letters in the fixed order D, I, C, T, A, matching GetPublishIncludeSpec, so
            // Data | Auth gives "DA".
            StringBuilder sb = new StringBuilder();

            if (PublishIncludeHas(publishInclude, PublishInclude.Data))
                sb.Append('D');
            if (PublishIncludeHas(publishInclude, PublishInclude.Images))
                sb.Append('I');
            if (PublishIncludeHas(publishInclude, PublishInclude.ImageCompositionFiles))
                sb.Append('C');
            if (PublishIncludeHas(publishInclude, PublishInclude.Templates))
                sb.Append('T');
            if (PublishIncludeHas(publishInclude, PublishInclude.Auth))
                sb.Append('A');

            return sb.ToString();
        }

        public static PublishInclude GetPublishIncludeFromManifest(XPathNavigator navManifestRoot)
        {
            // The counts and root attributes are computed and then discarded; only the flags are
            // returned.
            int tables, images, compositions, templates, authTables, mappingsTables;
            Dictionary<string, string> rootAttribs = null;
            return GetPublishIncludeFromManifest(navManifestRoot, out tables, out images, out compositions, out templates, out authTables,
                out mappingsTables, out rootAttribs);
        }
        public static PublishInclude GetPublishIncludeFromManifest(XPathNavigator navManifestRoot, out int tableCount, out int imageCount, 
            out int imageCompositionFileCount, out int templateCount, out int authTableCount, out int mappingsTableCount, out Dictionary<string, string> rootAttribs)
        {
            // Moves the caller's navigator to the document element and leaves it there after the
            // call.
            navManifestRoot.MoveToRoot();
            navManifestRoot.MoveToFirstChild();

            // count() returns an XPath number, a double, hence the cast and conversion. A missing
            // section counts 0.
            tableCount = Convert.ToInt32((double)navManifestRoot.Evaluate("count(//publishManifest/tables/*)"));
            imageCount = Convert.ToInt32((double)navManifestRoot.Evaluate("count(//publishManifest/images/*)"));
            imageCompositionFileCount = Convert.ToInt32((double)navManifestRoot.Evaluate("count(//publishManifest/compositions/*)"));
            templateCount = Convert.ToInt32((double)navManifestRoot.Evaluate("count(//publishManifest/templates/*)"));
            authTableCount = Convert.ToInt32((double)navManifestRoot.Evaluate("count(//publishManifest/authTables/*)"));
            // Mapping tables are counted for the caller but do not set any PublishInclude flag.
            mappingsTableCount = Convert.ToInt32((double)navManifestRoot.Evaluate("count(//publishManifest/mappingsTables/*)"));

            PublishInclude include = PublishInclude.None;

            if (isSectionIncluded(navManifestRoot, "tables", tableCount))
                include |= PublishInclude.Data;
            if (isSectionIncluded(navManifestRoot, "images", imageCount))
                include |= PublishInclude.Images;
            if (isSectionIncluded(navManifestRoot, "compositions", imageCompositionFileCount))
                include |= PublishInclude.ImageCompositionFiles;
            if (isSectionIncluded(navManifestRoot, "templates", templateCount))
                include |= PublishInclude.Templates;
            if (isSectionIncluded(navManifestRoot, "authTables", authTableCount))
                include |= PublishInclude.Auth;

            // Copies every attribute of the publishManifest element into a name-to-value
            // dictionary.
            rootAttribs = XmlCommon
                .GetAttributes(navManifestRoot.SelectSingleNode("//publishManifest"))
                .ToDictionary(pair => pair.First, pair => pair.Second);

            return include;
        }
        private static bool isSectionIncluded(XPathNavigator navManifestRoot, string nodeName, int sectionCount)
        {
            // An explicit selectedForPublish attribute overrides the count. "true" in any case
            // includes the section, and any other non-empty value excludes it even when items
            // exist.
            var attrValue = XmlCommon.GetAttributeValue(navManifestRoot.SelectSingleNode("//publishManifest/" + nodeName),
                "selectedForPublish", string.Empty);

            if (attrValue.Length > 0)
                return string.Compare(attrValue, bool.TrueString, StringComparison.InvariantCultureIgnoreCase) == 0;

            // Without the attribute, a section is included only if it has at least one child.
            return sectionCount > 0;
        }

        public static bool CanShowEvent(Verbosity eventVerbosity, Verbosity maxVerbosity)
        {
            // An event is shown when its enum value is at most the maximum, so a higher
            // maxVerbosity lets more events through.
            return eventVerbosity <= maxVerbosity;
        }

        /// <summary>
        /// Each match is one self-closing tag of the three kinds, with the attribute value captured
        /// by name. ExplicitCapture makes the named groups number 1, 2 and 3 in order, and
        /// GetImagesInTemplate relies on that numbering.
        /// </summary>
        private static readonly Regex _imageRe = new Regex(@"<renlerio:ToolbarSettings[^>]*\sToolbarLinkSet=""(?'TBLINKSET'[^""]*)""[^>]*/>|" +
            @"<renlerio:PageSectionSettings[^>]*\sBackgroundImage=""(?'BGIMAGE'[^""]*)""[^>]*/>|" +
            @"<renlerio:QuickActionBarSettings[^>]*\sQuickActionBarControls=""(?'QAB'[^""]*)""[^>]*/>",
                                                           RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline);
        private static readonly Encoding _textEncoding = Encoding.GetEncoding(1252);   // Windows-1252
        private static readonly Regex _urlRegex = new RegFullUrl();

        public static List<string> GetImagesInTemplate(string templateFilePath)
        {
            return GetImagesInTemplate(templateFilePath, null);
        }
        public static List<string> GetImagesInTemplate(string templateFilePath, string imageDir)
        {
            Dictionary<string, object> files = new Dictionary<string, object>();

            if (File.Exists(templateFilePath))
            {
                // A missing file is not an error; it just yields an empty list.
                string templateContent = File.ReadAllText(templateFilePath);

                foreach (Match match in _imageRe.Matches(templateContent))
                {
                    if (match.Success)
                    {
                        string tbLinkSetB64, bgImageGuidB64, qabControlsB64;

                        // Only one group is non-empty per match, since each match comes from a
                        // single alternative.
                        if (!string.IsNullOrEmpty(tbLinkSetB64 = match.Groups[1].Value))
                            addImagesFromXPaths(new string[] { "//links/link/@image" }, files, imageDir, tbLinkSetB64);

                        // The BackgroundImage value is treated as an image name directly, not
                        // decoded.
                        if (!string.IsNullOrEmpty(bgImageGuidB64 = match.Groups[2].Value))
                            checkAddFileImage(files, imageDir, bgImageGuidB64);

                        if (!string.IsNullOrEmpty(qabControlsB64 = match.Groups[3].Value))
                            addImagesFromXPaths(new string[] { "//button/@image", "//image/@image", "//label/@image" }, files,
                                imageDir, qabControlsB64);
                    }
                }
            }

            // The dictionary keys serve as a set, so each image appears once.
            return new List<string>(files.Keys);
        }

        private static void addImagesFromXPaths(string[] xpaths, Dictionary<string, object> images, string imageDir, string gval)
        {
            if (string.IsNullOrEmpty(gval))
            {
                return;
            }

            // Invalid base64 throws FormatException, which ends the whole template scan.
            var xml = Convert.FromBase64String(gval);


            // The decoded bytes are read as Windows-1252 before XML parsing.
            XPathNavigator navigator = XmlCommon.GetNavigator(_textEncoding.GetString(xml));

            foreach (string path in xpaths)
            {
                var linkImages = navigator.Select(path);

                while (linkImages.MoveNext())
                {
                    checkAddFileImage(images, imageDir, linkImages.Current.Value);
                }
            }
        }


        private static void checkAddFileImage(Dictionary<string, object> files, string imageDir, string imageFilename)
        {
            if (ShouldAddImage(imageFilename))
            {
                // With a directory, names are joined to it; with null or empty, the bare name is
                // the key. The same image under different directories therefore gives different
                // keys.
                string key = imageDir == null || imageDir.Length == 0 ? imageFilename : Path.Combine(imageDir, imageFilename);
                if (!files.ContainsKey(key))
                    files.Add(key, null);
            }
        }

        public static bool ShouldAddImage(string imageFilename)
        {
            // Rejects empty names, names starting with ':', and anything the full-URL regex
            // matches.
            return !string.IsNullOrEmpty(imageFilename) &&
                imageFilename[0] != ':' &&
                !_urlRegex.IsMatch(imageFilename);
        }
        internal static bool IsPriceExtKeyColumnName(string colName)
        {
            // Exact, case-sensitive comparison against two column names.
            return colName == "PriceListID" || colName == "PriceListItemID";
        }
    }
}
