/*
 * Describes one list of a publish set and derives the SQL object names and script variable names
 * built from it. Table and view names share one pattern and differ only in the listt or listv
 * prefix. Localized lists add a _Lang suffix, and the LocalizedBase properties still give the
 * plain names.
 */
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Compiler
{
    internal sealed class ListCompilerInfo
    {
        internal ListCompilerInfo(int publishSetId, string listName, string valueColumnName, bool hasDependency, string metadataXml, bool isLang = false, string langId = null)
        {
            PublishSetId = publishSetId;
            ListName = listName;
            ValueColumnName = valueColumnName;
            HasDependency = hasDependency;
            Metadata = metadataXml;
            IsLocalizedList = isLang;
            LocalizedLangId = langId;
        }

        public int PublishSetId { get; }

        public string ListName { get; }

        public string ValueColumnName { get; }

        public string Metadata { get; }
        public bool HasMetadata => !string.IsNullOrEmpty(Metadata);

        public bool HasDependency { get; }

        public bool IsLocalizedList { get; }
        public string LocalizedLangId { get; }
        /// <summary>
        /// Empty for a non-localized list; for a localized one, this is the view name without the
        /// _Lang suffix.
        /// </summary>
        public string LocalizedBaseSourceViewName => IsLocalizedList ? BuildListViewName(PublishSetId, ListName, false) : string.Empty;
        public string LocalizedBaseSourceTableName => IsLocalizedList ? BuildListTableName(PublishSetId, ListName, false) : string.Empty;

        public string SourceViewName => BuildListViewName(PublishSetId, ListName, IsLocalizedList);

        public string SourceTableName => BuildListTableName(PublishSetId, ListName, IsLocalizedList);

        /// <summary>
        /// Example: publishSetId 7, listName Colors and isLang true give
        /// dbo.[listv0007_Colors_Lang], and isAccessDb drops the dbo. prefix. Ids longer than four
        /// digits print in full.
        /// </summary>
        public static string BuildListViewName(int publishSetId, string listName, bool isLang, bool isAccessDb = false)
            => string.Format("{0}[listv{1,4:0000}_{2}{3}]", isAccessDb ? string.Empty : "dbo.", publishSetId, listName, isLang ? "_Lang" : string.Empty);

        public static string BuildListTableName(int publishSetId, string listName, bool isLang, bool isAccessDb = false)
            => string.Format("{0}[listt{1,4:0000}_{2}{3}]", isAccessDb ? string.Empty : "dbo.", publishSetId, listName, isLang ? "_Lang" : string.Empty);

        /// <summary>
        /// Same as passing a null dependency value, so the name holds only the encoded list name.
        /// </summary>
        public string GetVariableName() => GetListVariableName(PublishSetId, ListName, null);

        public string GetVariableName(string dependencyValue) => GetListVariableName(PublishSetId, ListName, dependencyValue);

        internal static string GetListVariableName(int publishSetId, string listName, string dependencyValue)
            => GetListVariableName(publishSetId, GetListNameForHtml(listName, dependencyValue));

        internal static string GetListVariableName(int publishSetId, string encodedListName)
            => "expList" + publishSetId + "_" + encodedListName;

        /// <summary>
        /// Each part is encoded on its own and the two are joined by an underscore; a null or empty
        /// dependency value yields the encoded list id alone.
        /// </summary>
        internal static string GetListNameForHtml(string listId, string dependsOnValue)
            => string.IsNullOrEmpty(dependsOnValue) ? encode(listId) : encode(listId) + "_" + encode(dependsOnValue);

        /// <summary>
        /// After the replacements, the encoded text contains no =, + or / characters.
        /// </summary>
        private static string encode(string value) => value.Base64Encode().Replace('=', '$').Replace('+', '┼').Replace('/', '╱');
    }
}
