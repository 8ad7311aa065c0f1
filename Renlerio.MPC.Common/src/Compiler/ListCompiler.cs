namespace Renlerio.MPC.Common.Compiler
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Core.Utility;
    using Core.Utility.Collections;
    using DAL.Interfaces;
    using DAL.Services;
    using Renlerio.Core.Mpc.DataAccess;
    using Renlerio.Core.Mpc.DataAccess.Identifiers;
    using Integration;
    using StateManagement;

    /// <summary>
    ///     Compiles list definitions into JavaScript.  The data returned from the data access layer must be in 
    ///     the following format: ListName, ValueColumn, HasDependency, Dependent, DependentColumn, EndUserOnly
    /// </summary>
    public sealed class ListCompiler : CompilerBase
    {
        #region Public Constants

        public const string DefaultValueColumnName = "Value";

        public const string JavaScriptListVariablePrefix = "expList";

        #endregion Public Constants

        #region Private Fields

        private readonly int _psid;

        private readonly DataConnectionInfo _db;

        private HashSet<string> _listTableNames;

        private readonly IListCompilerDataService _dataService = new ListCompilerDataService();

        private readonly object _getListTableNamesSync = new object();
        #endregion Private Fields

        #region Construction and Finalization

        /// <summary>
        /// Initializes a new instance of the <see cref="ListCompiler"/> class.
        /// </summary>
        public ListCompiler(int publishSetId, DataConnectionInfo db)
        {
            // Only -1 is rejected. Any other id is accepted as it is.
            if (-1 == publishSetId)
                throw new ArgumentException("Invalid publish set specification for the ListCompiler.");
            _psid = publishSetId;
            _db = db;
        }

        #endregion Construction and Finalization

        /// <summary>
        /// Gets a list of the list file names of the language specific copies generated after a call to <see cref="Compile" />
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<string> LocalizedListFiles { get; private set; }

        /// <summary>
        /// Compiles the lists.
        /// </summary>
        public override CompileResult Compile(string fileName)
        {
            var localizedListFiles = new List<string>();
            //execute the sproc that gets the raw data that describes all the lists and their data definitions.
            var baseLists = getLists(_psid).ToArray();
            //get the list of candidate localized languages for the cross-product list sets
            var langLists = collectCandidateCompilationLists(_psid, baseLists);
            //open the file
            CaseInsensitiveDictionary<HashSet<string>> definedLists;
            // The default file is written first because its Build call fills definedLists, and
            // each localized build below receives that set.
            using (var writer = new StreamWriter(fileName))
            {
                var listWriter = new JavascriptListWriter(_db);
                writer.Write(listWriter.Build(baseLists, out definedLists, null));
            }

            //generate all the localized for the lists
            foreach (var langList in langLists)
            {
                // The localized path comes from the default one by text replacement. For example
                // "12_Lists.js" with key "fr-FR" becomes "12_fr-FR-Lists.js", the form
                // GetLanguageSpecificListFiles looks for.
                var localizedFileName = fileName.Replace("_Lists.js", "_" + langList.Key + "-Lists.js");
                localizedListFiles.Add(localizedFileName);
                using (var writer = new StreamWriter(localizedFileName))
                {
                    CaseInsensitiveDictionary<HashSet<string>> _;
                    var listWriter = new JavascriptListWriter(_db);
                    // The lists already defined by the default file go to the localized build. Its
                    // own defined-list output is thrown away.
                    writer.Write(listWriter.Build(langList.Value, out _, definedLists));
                }
            }

            // This is set only after every file has been written, so it stays null before the
            // first Compile.
            LocalizedListFiles = localizedListFiles.AsReadOnly();

            return new CompileResult(){Success = true};
        }

        /// <summary>
        /// For the specified list, see if any localized language variations exist for the config
        /// list where the list table name is $PUBLISHSETID$_$LANG$_[ListName]_LIST, where $LANG$
        /// is a supported language, and [ListName] is the name of the configured list.
        /// </summary>
        /// <param name="psid"></param>
        /// <param name="baseLists"></param>
        /// <returns>A collection of all distinct language id special variants detected for the list</returns>
        private CaseInsensitiveDictionary<List<ListCompilerInfo>> collectCandidateCompilationLists(
            int psid, IEnumerable<ListCompilerInfo> baseLists)
        {
            var langLists = new CaseInsensitiveDictionary<List<ListCompilerInfo>>();

            foreach (var list in baseLists)
            {
                var listTableName = ListCompilerInfo.BuildListTableName(psid, list.ListName, true, false);
                var langIds = getEnabledLangIds();

                // check for the regular list table and then for each language
                foreach (var langId in langIds)
                {
                    // A language-specific entry is used only when the config list table exists and
                    // has rows for this language. Otherwise the base list is reused, so every
                    // language file holds the same set of lists as the default.
                    var langListConfigExists = configListTableExists(listTableName) && isListLangSupported(listTableName, langId);
                    // Every enabled language gets an entry, even when none of its lists is
                    // localized, so a file is still written for it.
                    if (!langLists.ContainsKey(langId))
                        langLists.Add(langId, new List<ListCompilerInfo>());
                    if (langListConfigExists)
                        langLists[langId].Add(new ListCompilerInfo(psid, list.ListName, list.ValueColumnName,
                            list.HasDependency, string.Empty /* Empty DepndentOn */, true, langId));
                    else
                        langLists[langId].Add(list);
                }
            }

            return langLists;
        }

        /// <summary>
        /// Checks the list to determine if the list table contains an entry for the specified language Id.
        /// </summary>
        /// <param name="langListTableName">The name of the table whose identifying LangId column is to be
        /// checked to see if contains a value matching the specified language ID.</param>
        /// <param name="langId">The ID number of the language to check against the specified language Id</param>
        /// <returns>If the specified table contains a localization specifier matching that of the specified
        /// language ID, either by name or numeric Id, returns TRUE; otherwise, returns FALSE</returns>
        private bool isListLangSupported(string langListTableName, string langId)
        {
            return (!string.IsNullOrEmpty(langId))
                   && _dataService.IsListLangSupported(langListTableName, langId, _db);
        }

        private IEnumerable<string> getEnabledLangIds()
        {
            return _dataService.GetEnabledLangIds(_db);
        }

        /// <summary>
        /// Gets text to add to the end of a list name if the specified language identifier
        /// does not refer to the invariant language or the publish set's selected language
        /// for list suffixing.
        /// </summary>
        /// <param name="publishSetIdentifier">The identifying token for the publish set from which
        /// to get the controlling language identifier for the purposed of determining whether to return
        /// an empty string or, if an alternate language was specific, the coded text to append to the list
        /// name.</param>
        /// <param name="lang">An optional pre-existing object representing the controlling language for
        /// list generation; if that argument is not specified then the <see cref="publishSetIdentifier"/>
        /// is queried for information.</param>
        /// <returns></returns>
        private static string getLangIdListNameAddition(IPublishSetIdentifier publishSetIdentifier,
            CultureInfo lang = null)
        {
            bool isInvariantLang;
            if (lang == null)
            {
                lang = LocalizationHelper.GetLanguageCulture(publishSetIdentifier, out isInvariantLang, null);
            }
            else
                isInvariantLang = CultureInfo.InvariantCulture.Equals(lang);
            // The invariant culture adds its name with no separator. Any other culture gets a
            // trailing dash, so "fr-FR" becomes "fr-FR-" and the file name reads
            // "12_fr-FR-Lists.js".
            return (isInvariantLang ? lang.Name : lang.Name + "-");
        }

        /// <summary>
        /// Gets the list of list files to send to the browser for use in rendering the dynamic list controls 
        /// matching the specified language ID and controlled to only list localization variants for which a list 
        /// table exists on this site.  Includes full server paths.
        /// </summary>
        /// <param name="lang"></param>
        /// <param name="listsPath"></param>
        /// <returns></returns>
        public static IEnumerable<string> GetListFiles(CultureInfo lang, string listsPath)
        {
            // This pattern picks up both the default "<id>_Lists.js" files and the
            // "<id>_<lang>-Lists.js" variants.
            var files = Directory.GetFiles(listsPath, "*_*Lists.js");
            return GetLanguageSpecificListFiles(lang, files.ToList<string>());
        }

        public static IEnumerable<int> GetUniquePublishSetIdsForLists(List<string> srcFiles)
        {
            var uniq = new List<int>();

            foreach (var file in srcFiles)
            {
                var fileName = Path.GetFileName(file) ?? throw new Exception("File '" + file + "' from srcFiles is not a valid file");
                // The publish set id is the text before the first underscore. Names without an
                // underscore, or with a non-numeric prefix, are skipped.
                var undIdx = fileName.IndexOf('_');
                if (0 > undIdx) continue;
                int psid;
                if (!int.TryParse(fileName.Substring(0, undIdx), out psid))
                    continue;
                // Each id is kept once, in the order it is first seen, so the caller gets at most
                // one file per publish set.
                if (!uniq.Contains(psid))
                    uniq.Add(psid);
            }

            return uniq;
        }

        /// <summary>
        /// Gets the list of file names (with full paths) for any language-specific list file
        /// for the specified language with a filter against a list of default publish sets
        /// to provide the set of compiled lists IDs that must be confirmed.  Returns default
        /// files in cases where a language-specific list file matching the criteria does not
        /// exist.
        /// </summary>
        /// <param name="lang">The language to match with the _[ListName]_[LangCode]_Lists.js
        /// list files.</param>
        /// <param name="srcFiles">The list files whose publish set IDs are matched against
        /// language-specific list files.</param>
        /// <returns></returns>
        public static IEnumerable<string> GetLanguageSpecificListFiles(CultureInfo lang, List<string> srcFiles)
        {
            var langIdAddition = getLangIdListNameAddition(PublishSetIdentifier.Unspecified, lang);
            var uniquePublishSetIds = GetUniquePublishSetIdsForLists(srcFiles);

            // Lookups go by bare file name, ignoring case, and return the full path that was
            // passed in.
            var files = srcFiles.ToCaseInsensitiveDictionary(Path.GetFileName, @file => @file);

            foreach (var id in uniquePublishSetIds)
            {
                // okay try to find the language specific variant
                var langFileName = $"{id}_{langIdAddition}Lists.js";
                // The language file wins, and continue stops the default file for the same id from
                // being returned too.
                if (files.ContainsKey(langFileName))
                {
                    yield return files[langFileName];
                    continue;
                }

                // if a variant is not found then use the default
                var fileName = $"{id}_Lists.js";
                // A publish set with neither file is left out of the result.
                if (files.ContainsKey(fileName))
                {
                    yield return files[fileName];
                }
            }
        }

        /// <summary>
        /// Gets the list file path corresponding to the currently executing web page.
        /// </summary>
        /// <param name="publishSetId"></param>
        /// <returns></returns>
        public static string GetListFile(int publishSetId)
        {
            var langIdAddition = getLangIdListNameAddition(PublishSetIdentifier.Unspecified);
            return WebPath.GetPath(WebPathEntry.SiteScriptsFolder, publishSetId + "_" + langIdAddition + "Lists.js", WebPathType.Physical);
        }

        private IEnumerable<ListCompilerInfo> getLists(int psid)
        {
            return _dataService.GetLists(psid, _db);
        }

        private HashSet<string> getListTableNames()
        {
            // The first check avoids taking the lock once the set is loaded. The second check
            // inside the lock makes sure only one thread queries the data service.
            if (_listTableNames != null) return _listTableNames;
            lock (_getListTableNamesSync)
            {
                if (_listTableNames == null)
                {
                    // The set is filled once per instance and never refreshed, so tables created
                    // after the first call are not seen by this compiler.
                    _listTableNames =
                        new HashSet<string>(_dataService.GetListTableNames(_db)
                                .Where(tableName => (tableName != null))
                                .Select(tableName => "dbo.[" + tableName + "]")
                            , StringComparer.InvariantCultureIgnoreCase);
                }
            }
            return _listTableNames;
        }

        private bool configListTableExists(string tableName)
        {
            // Null or empty names count as missing without touching the cache.
            if (string.IsNullOrEmpty(tableName)) return false;
            return getListTableNames().Contains(tableName);
        }

        /// <summary>
        /// Reads the lists defined in the specified compiled list script file.
        /// </summary>
        /// <param name="scriptFilePath">The path to the script file that defines the lists.</param>
        /// <returns>The lists defined in the script file.</returns>
        internal static IEnumerable<ListInfo> ReadCompiledLists(string scriptFilePath)
        {
            // The list name stops at the first underscore or '='. Anything after that underscore,
            // up to the '=', is the dependency token. For example "var expList12_Color_abc$=[...]"
            // gives list Color with token "abc$".
            var regLine = new Regex("^var " + JavaScriptListVariablePrefix + @"(?'PUBLISHSETID'\d+)_(?'LISTTOKEN'(?'LISTNAME'[^=_]+)(_(?'DEPVALUE'[^=]+))?)=\[(?'CONTENT'.*)\]",
                    RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);

            ListInfo list = null;
            string currListName = null;
            var lines = File.ReadAllLines(scriptFilePath);
            foreach (var line in lines)
            {
                var lineMatch = regLine.Match(line);
                if (!lineMatch.Success)
                {
                    continue;
                }
                // Only digits can match the id group, so parsing fails only if the number is
                // larger than an int.
                var publishSetId = int.Parse(lineMatch.Groups["PUBLISHSETID"].Value);
                var listName = lineMatch.Groups["LISTNAME"].Value;
                var contentString = lineMatch.Groups["CONTENT"].Value;
                var depValue = lineMatch.Groups["DEPVALUE"].Value;

                // Lines for one list must be next to each other. When the name changes, the
                // finished list is yielded. A name that shows up again later produces a second
                // ListInfo.
                if (listName != currListName && list != null)
                {
                    yield return list;
                    list = null;
                }
                if (list == null) list = ListInfo.FromScript(publishSetId, listName);

                // "Headers" and "Metadata" are reserved tokens, not encoded dependency values.
                // Metadata content falls through to the plain content branch below.
                if (depValue == "Headers")
                {// if the depValue was "Headers" that means the string isn't an encoded dependency value
                    // but a very special list that contains the header info for the grid
                    list.SetHeaders((string[])ReadListArrayContents(contentString));
                }
                else if (depValue.Length > 0 && depValue != "Metadata")
                {
                    // Dependency tokens store Base64 with '$' for '=', '┼' for '+' and '╱' for
                    // '/'. These are swapped back before decoding, because the encoded characters
                    // cannot appear in a script variable name.
                    var decodedDepValue = StringExt.Base64Decode(depValue.Replace('$', '=').Replace('┼', '+').Replace('╱', '/'));
                    // The raw token, list name included, is kept alongside the decoded value.
                    var dependencyInfo = new ListInfo.ListContentDependencyInfo(decodedDepValue, lineMatch.Groups["LISTTOKEN"].Value);
                    initContentForList(list, contentString, dependencyInfo);
                }
                else
                {
                    initContentForList(list, contentString, null);
                }
                currListName = listName;
            }
            // The last list has no following name change to trigger its yield, so it is returned
            // here.
            if (list != null) yield return list;
        }

        private static void initContentForList(ListInfo target, string contentString,
            ListInfo.ListContentDependencyInfo dependencyInfo)
        {
            const RegexOptions listElementOptions = RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture;

            // An element is either a quoted string, where a quote preceded by a backslash does not
            // end it, or the bare word null.
            Regex listElementMatcher = new Regex(@"""(?'VALUE'([^\""]|(?<=\\)\"")*)""|null", listElementOptions);
            ListInfo.ListContent listContent;
            // Content that starts with "[" is read as rows of arrays. Anything else is read as one
            // flat array.
            if (contentString.StartsWith("["))
            {
                // Each row ends at the first ']' after its opening bracket.
                var listRowMatcher = new Regex(@"\[(?'CONTENT'[^]]*)\]", listElementOptions);
                var rows = listRowMatcher.Matches(contentString);
                var listContents = new string[rows.Count][];
                var rowIndex = 0;
                foreach (Match m in rows)
                {
                    var value = listElementMatcher.Matches(m.Groups["CONTENT"].Value);
                    listContents[rowIndex++] = value.Cast<Match>()
                        .Select(element =>
                            element.Groups["VALUE"].Success ? element.Groups["VALUE"].Value.Replace("\\\"", "\"")
                                : null).ToArray();
                }
                listContent = new ListInfo.JaggedListContent(target, listContents, dependencyInfo);
            }
            else
            {
                var match = listElementMatcher.Matches(contentString);
                // In the flat form the VALUE group of a bare null did not match, so it comes back
                // as an empty string, not null.
                var values = match.Cast<Match>().Select(element => element.Groups["VALUE"].Value.Replace("\\\"", "\""))
                    .ToArray();
                listContent = new ListInfo.SingleDimensionalListContent(target, values, dependencyInfo);
            }
            // Content without a dependency becomes the list's main content. Otherwise it is stored
            // under the decoded dependency value.
            if (dependencyInfo == null)
                target.SetContent(listContent);
            else
                target.SetDependencyList(dependencyInfo.DependencyValue, listContent);
        }

        /// <summary>
        /// Finds the corresponding list from the specified file.
        /// </summary>
        /// <param name="publishSetId">The publish set identifier that specifies which Lists.js
        /// document to use.</param>
        /// <param name="listIdForHtml">The ID given to the list by <see cref="ListInfo.BuildListIdForHtml(out List{Exception}, out string)"/>.</param>
        /// <returns></returns>
        internal static object ReadList(int publishSetId, string listIdForHtml)
        {
            // Only the file for the current page's language is searched, and there is no fallback
            // to the default file here.
            var file = GetListFile(publishSetId);

            // Unlike the reader above, this pattern is not anchored at line start. It captures the
            // whole id after the publish set, so the dependency token is matched as part of the
            // id.
            var regLine = new Regex("var " + JavaScriptListVariablePrefix + @"(?'PUBLISHSETID'\d+)_(?'LISTID'([^=])+(_([^=])+)?)=\[(?'ARRAYCONTENTS'.*)\]",
                RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);

            var lines = File.ReadAllLines(file);
            foreach (var line in lines)
            {
                var lineMatch = regLine.Match(line);
                if (!lineMatch.Success)
                {
                    continue;
                }
                var publishSetIdForLine = int.Parse(lineMatch.Groups["PUBLISHSETID"].Value);
                var listIdForLine = lineMatch.Groups["LISTID"].Value;
                // Both the publish set and the full list id must match exactly, with case
                // respected, for a line to be used. The first such line wins.
                if (publishSetIdForLine != publishSetId || listIdForLine != listIdForHtml)
                {
                    continue;
                }
                var arrayContents = lineMatch.Groups["ARRAYCONTENTS"].Value;
                return ReadListArrayContents(arrayContents);
            }
            // Null means no line matched.
            return null;
        }

        /// <summary>
        /// Transforms list array syntax from Javascript into a list in .NET.
        /// </summary>
        /// <param name="listArrayContents">The Javascript syntax inside the array brackets.</param>
        /// <returns>A list representing the contents of the list definiton in .NET format.</returns>
        internal static object ReadListArrayContents(string listArrayContents)
        {
            ListInfoContentStructure _;
            return ReadListArrayContents(listArrayContents, out _);
        }

        /// <summary>
        /// Transforms list array syntax from Javascript into a list in .NET.
        /// </summary>
        /// <param name="listArrayContents">The Javascript syntax inside the array brackets.</param>
        /// <param name="contentStructure">When the method finishes it is set to the type of structure that
        /// the array was detected as having</param>
        /// <returns>A list representing the contents of the list definiton in .NET format.</returns>
        internal static object ReadListArrayContents(string listArrayContents, out ListInfoContentStructure contentStructure)
        {
            const RegexOptions listElementOptions = RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture;

            Regex listElementMatcher = new Regex(@"""(?'VALUE'([^\""]|(?<=\\)\"")*)""|null", listElementOptions);

            // Here the content can take three shapes: "[" gives jagged rows, "{" gives object
            // literals, and anything else gives a flat array of strings.
            if (listArrayContents.StartsWith("["))
            {
                var listRowMatcher = new Regex(@"\[(?'ARRAYCONTENTS'[^]]*)\]", listElementOptions);
                var listRows = listRowMatcher.Matches(listArrayContents);
                var listContents = new string[listRows.Count][];
                var rowIndex = 0;
                foreach (Match m in listRows)
                {
                    var value = listElementMatcher.Matches(m.Groups["ARRAYCONTENTS"].Value);
                    listContents[rowIndex++] = value.Cast<Match>()
                        .Select(element =>
                            element.Groups["VALUE"].Success
                            ? element.Groups["VALUE"].Value.Replace("\\\"", "\"") : null)
                        .ToArray();
                }
                contentStructure = ListInfoContentStructure.Jagged;
                return listContents;
            }
            if (listArrayContents.StartsWith("{"))
            {
                // here values are split by the }{ then the {} are replaced with [] so
                // that the exact contents are there.  Otherwise if the result is split
                // by the "," that would split all the values up and we would have
                // {{col, col},{col,col}} turn into {{col,col},{col,col}} instead of
                // [{col,col},{col,col}] because the comma is removed from the 
                // inner brackets
                var values = listArrayContents.SplitGroups('{', '}')
                    .Select(x => "{" + x.Text + "}").ToArray();
                contentStructure = ListInfoContentStructure.SingleDimensional;
                return values;
            }
            else
            {
                var match = listElementMatcher.Matches(listArrayContents);
                var values = match.Cast<Match>().Select(element => element.Groups["VALUE"].Value.Replace("\\\"", "\""))
                    .ToArray();
                contentStructure = ListInfoContentStructure.SingleDimensional;
                return values;
            }
        }

        internal static string GetDependencyNameFromHtmlListName(string listId)
        {
            // The value is the part after the last underscore. An id with no underscore comes back
            // unchanged, not decoded.
            var regDepMatch = new Regex(@"_(?'VALUE'[^_]+_*?)$",
                RegexOptions.Singleline | RegexOptions.ExplicitCapture);
            var match = regDepMatch.Match(listId);
            if (match.Success)
            {
                // This uses the same character substitution as the dependency tokens in
                // ReadCompiledLists, reversed before Base64 decoding.
                var base64 = match.Groups["VALUE"].Value
                    .Replace('$', '=')
                    .Replace('┼', '+')
                    .Replace('╱', '/');
                return StringExt.Base64Decode(base64);
            }
            return listId;
        }
    }
}
