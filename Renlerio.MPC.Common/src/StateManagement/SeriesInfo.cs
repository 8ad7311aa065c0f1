/*
 * Loads one series' display and behaviour settings from the catalog tables, along with the
 * super-categories, sub-categories and tabs used to group its categories. The constructor runs a
 * single-row series query and fills every property from it, then builds three case-insensitive
 * lookups with further queries. When the culture is not invariant, each query left-joins a
 * language table and falls back to the base text with ISNULL. Those later queries read Language
 * through IsLanguageInvariant, so Language must be assigned before they run. All data is read
 * once, and the object is immutable afterwards.
 */
using System;
using System.Globalization;
using System.Web;
using Renlerio.Common;
using Renlerio.Common.Configurator;
using Renlerio.Common.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility.Collections;

namespace Renlerio.MPC.Common.StateManagement
{
    public sealed class SeriesInfo
    {
        /// <summary>
        /// Key for the bucket of categories with no super-category; null IDs from the outer join
        /// are stored under it.
        /// </summary>
        private const string UnassignedSuperCategory = "";

        private readonly CaseInsensitiveDictionary<SuperCategory> _superCategories;
        private readonly CaseInsensitiveDictionary<SubCategory> _subCategories;
        private readonly CaseInsensitiveDictionary<MasterConfigTab> _tabs;

        public SeriesInfo(SeriesIdentifier seriesIdentifier, CultureInfo lang)
        {
            // Chooses between the plain query and the localized one that joins CT_Series_Lang on
            // lang.Name.
            bool invariant = CultureInfo.InvariantCulture.Equals(lang);

            string query =
                invariant
                    ? "SELECT s.Description, s.Notes, s.PictureFile, s.StatusBarText, s.StatusBarTextWeb, s.VwrStatusBold, " +
                      "s.VwrAllowRuleOverride, s.NestType, ps.IsPublishRequired, s.RestrictModelsByPriceList, s.AutoFocusCategory, s.Searchable, " +
                      "s.LaunchPickerOnFocus, s.SeqNo " +
                      "FROM dbo.CT_Series s INNER JOIN dbo.CT_PublishSet ps ON s.PublishSetID = ps.PublishSetID " +
                      "WHERE s.SeriesID = N'" + escapeSqlLiteral(seriesIdentifier.SeriesId) + "'"
                    : "SELECT ISNULL(sl.Description, s.Description) [Description], ISNULL(sl.Notes, s.Notes) [Notes], s.PictureFile, s.StatusBarText, " +
                      "ISNULL(sl.StatusBarTextWeb, s.StatusBarTextWeb) [StatusBarTextWeb], s.VwrStatusBold, s.VwrAllowRuleOverride, s.NestType, " +
                      "ps.IsPublishRequired, s.RestrictModelsByPriceList, s.AutoFocusCategory, s.Searchable, s.LaunchPickerOnFocus, s.SeqNo " +
                      "FROM dbo.CT_Series s LEFT OUTER JOIN CT_Series_Lang sl ON s.PublishSetID = sl.PublishSetID AND s.SeriesID = sl.SeriesID AND sl.LangID = N'" + lang.Name + "' " +
                      "INNER JOIN dbo.CT_PublishSet ps ON s.PublishSetID = ps.PublishSetID " +
                      "WHERE s.SeriesID = N'" + escapeSqlLiteral(seriesIdentifier.SeriesId) + "'";

            using DataCommand cmd = new DataCommand(query);
            using var rd = Data.GetDataReader(cmd);

            // Only the first row is read; if none comes back, the series does not exist and
            // construction fails.
            if (rd.Read())
            {
                // These assignments must come before the helper calls below, which read Language
                // through IsLanguageInvariant.
                SeriesIdentifier = seriesIdentifier;
                Language = lang;
                Name = rd.DrGetString(0);
                Notes = rd.DrGetString(1);
                // The stored file name gets the publish set GUID and an underscore as a prefix,
                // for example "&lt;guid&gt;_chair.png"; a null column stays null.
                PictureFile = rd.IsDBNull(2) ? null : seriesIdentifier.PublishSetGuid + "_" + rd.GetString(2);
                AllowRuleOverride = rd.GetBoolean(6);
                // A stored Site nest type is reported as Series; any other value is cast
                // unchanged.
                NestType = rd.GetInt32(7) == (int)NestType.Site ? NestType.Series : (NestType)rd.GetInt32(7);
                PublishRequired = rd.GetBoolean(8);
                RestrictModelsByPriceList = rd.GetBoolean(9);
                AutoFocusCategory = rd.IsDBNull(10) ? null : rd.GetString(10);
                IsSearchable = rd.GetBoolean(11);
                // A null column counts as false.
                LaunchPickerOnFocus = !rd.IsDBNull(12) && rd.GetBoolean(12);
                SeqNo = rd.GetInt32(13);

                // The plain status text is HTML-encoded here because it may be wrapped in markup
                // below.
                string statusBarText = rd.IsDBNull(3) ? null : HttpUtility.HtmlEncode(rd.GetString(3));
                // The web text in column 4 wins and is used raw. Otherwise the encoded plain text
                // is used, and wrapped in &lt;b&gt; when column 5 is true. For example, "A&B" with
                // bold set gives "&lt;b&gt;A&amp;amp;B&lt;/b&gt;". Column 5 is read only when
                // column 4 is null.
                StatusBarTemplate =
                    rd.IsDBNull(4) ? (rd.GetBoolean(5) ? "<b>" + statusBarText + "</b>" : statusBarText) : rd.GetString(4);
            }
            else
            {
                throw new ArgumentException(string.Format(
                                                "Invalid series specification. Unable to retrieve series information from database for {0}.",
                                                seriesIdentifier.SeriesId));
            }

            _superCategories = getSuperCategories(seriesIdentifier);
            _subCategories = getSubCategories(seriesIdentifier);
            _tabs = getTabs(seriesIdentifier);
        }

        public SeriesIdentifier SeriesIdentifier { get; }

        public CultureInfo Language { get; }
        public bool IsLanguageInvariant => CultureInfo.InvariantCulture.Equals(Language);

        public int SeqNo { get; }

        public string Name { get; }
        public string Notes { get; }
        public string PictureFile { get; }
        public bool AllowRuleOverride { get; }
        public bool PublishRequired { get; }
        public bool RestrictModelsByPriceList { get; }
        public string AutoFocusCategory { get; }
        public bool IsSearchable { get; }
        public bool LaunchPickerOnFocus { get; }
        public NestType NestType { get; }

        public string StatusBarTemplate { get; }

        /// <summary>
        /// Leaves the unassigned bucket out of the count. For example, keys "", "S1" and "S2" give
        /// 2.
        /// </summary>
        public int SuperCategoryCount =>
            _superCategories.ContainsKey(UnassignedSuperCategory) ? _superCategories.Count - 1 : _superCategories.Count;

        public int TabCount => _tabs.Count;

        public SuperCategory GetSuperCategory(string superCatId)
        {
            // A null, empty or unknown ID gives SuperCategory.Unassigned, never null.
            return !string.IsNullOrEmpty(superCatId) && _superCategories.TryGetValue(superCatId, out var category) ? category : SuperCategory.Unassigned;
        }

        public SubCategory GetSubCategory(string subCatId)
        {
            // Unlike the other lookups, a missing or empty ID gives null here.
            return !string.IsNullOrEmpty(subCatId) && _subCategories.TryGetValue(subCatId, out var category) ? category : null;
        }

        public MasterConfigTab GetTab(string tabId)
        {
            // A null, empty or unknown ID gives MasterConfigTab.Unassigned. A real empty-key entry
            // added by getTabs is not reached through this path.
            return !string.IsNullOrEmpty(tabId) && _tabs.TryGetValue(tabId, out var category) ? category : MasterConfigTab.Unassigned;
        }

        public System.Collections.Generic.IEnumerable<MasterConfigTab> EnumConfigTabs()
        {
            return _tabs.Values;
        }

        /// <summary>
        /// Doubles single quotes so the ID can sit inside an N'...' literal, so O'Neil becomes
        /// O''Neil. A null input returns null.
        /// </summary>
        private static string escapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Collects the super-categories of the categories linked to this series, ordered by
        /// SupSeqNo. A category with no super-category yields a null ID, which becomes the
        /// unassigned entry.
        /// </summary>
        private CaseInsensitiveDictionary<SuperCategory> getSuperCategories(SeriesIdentifier seriesIdentifier)
        {
            string query = IsLanguageInvariant
                    ? "SELECT DISTINCT sup.SuperCatID, sup.Description, sup.SupSeqNo, sup.OverviewUrl " +
                      "FROM CT_Category c LEFT OUTER JOIN CT_SuperCategory sup ON c.SuperCatID = sup.SuperCatID " +
                      "INNER JOIN CT_SeriesCat sc ON c.CatID = sc.CatID AND c.PublishSetID = {0} " +
                      "WHERE sc.PublishSetID = {0} AND sc.SeriesID = N'{1}' ORDER BY sup.SupSeqNo"
                    : "SELECT DISTINCT sup.SuperCatID, ISNULL(scl.Description, sup.Description) [Description], sup.SupSeqNo, sup.OverviewUrl " +
                      "FROM CT_Category c LEFT OUTER JOIN CT_SuperCategory sup ON c.SuperCatID = sup.SuperCatID " +
                      "LEFT OUTER JOIN CT_SuperCategory_Lang scl ON scl.PublishSetID = sup.PublishSetID AND scl.SuperCatID = sup.SuperCatID " +
                      "AND scl.LangID = N'{2}' " +
                      "INNER JOIN CT_SeriesCat sc ON c.CatID = sc.CatID AND c.PublishSetID = {0} " +
                      "WHERE sc.PublishSetID = {0} AND sc.SeriesID = N'{1}' ORDER BY sup.SupSeqNo";

            var superCategories = new CaseInsensitiveDictionary<SuperCategory>();
            // Placeholder {0} is the publish set ID, {1} the escaped series ID and {2} the
            // language name. The invariant query does not use {2}.
            string q = string.Format(query, seriesIdentifier.PublishSetId, escapeSqlLiteral(seriesIdentifier.SeriesId), Language.Name);
            using DataCommand cmd = new DataCommand(q);
            using var rd = Data.GetDataReader(cmd);

            while (rd.Read())
            {
                string id = rd.DrGetString(0) ?? UnassignedSuperCategory;
                // DISTINCT can still return one ID more than once if its columns differ. Only the
                // first row for an ID is kept.
                if (!superCategories.TryGetValue(id, out var category))
                {
                    // A missing sequence number becomes 0.
                    category = string.IsNullOrEmpty(id) ? SuperCategory.Unassigned : new SuperCategory(rd.IsDBNull(2) ? 0 : rd.GetInt32(2), id, rd.DrGetString(1), rd.DrGetString(3));
                    superCategories.Add(id, category);
                }
            }

            return superCategories;
        }

        /// <summary>
        /// Loads every sub-category of the publish set, not only those used by this series.
        /// </summary>
        private CaseInsensitiveDictionary<SubCategory> getSubCategories(PublishSetIdentifier publishSetIdentifier)
        {
            var subCategories = new CaseInsensitiveDictionary<SubCategory>();

            string query = IsLanguageInvariant
                    ? "SELECT SubSeqNo, SubCatID, [Description] FROM dbo.CT_SubCategory WHERE PublishSetID = {0}"
                    : "SELECT sc.SubSeqNo, sc.SubCatID, ISNULL(scl.Description, sc.Description) FROM dbo.CT_SubCategory sc " +
                      "LEFT OUTER JOIN dbo.CT_SubCategory_Lang scl ON scl.PublishSetID = sc.PublishSetID AND scl.SubCatID = sc.SubCatID " +
                      "AND scl.LangID = N'{1}' WHERE sc.PublishSetID = {0}";

            using DataCommand cmd = new DataCommand(string.Format(query, publishSetIdentifier.PublishSetId, Language.Name));
            using var rd = Data.GetDataReader(cmd);

            while (rd.Read())
            {
                int seq = rd.GetInt32(0);
                string id = rd.GetString(1);
                string desc = rd.DrGetString(2);

                subCategories.Add(id, new SubCategory(seq, id, desc));
            }

            return subCategories;
        }

        /// <summary>
        /// Collects the pages (tabs) referenced by this series' category links. A link with no page
        /// shows up as a null PageID.
        /// </summary>
        private CaseInsensitiveDictionary<MasterConfigTab> getTabs(SeriesIdentifier seriesIdentifier)
        {
            string query = IsLanguageInvariant
                           ? "SELECT DISTINCT pg.PageID, pg.Description, pg.SeqNo FROM CT_SeriesCat sc " +
                             "LEFT OUTER JOIN CT_Page pg ON sc.PublishSetID = pg.PublishSetID AND sc.PageID = pg.PageID " +
                             "WHERE sc.PublishSetID = {0} AND sc.SeriesID = N'{1}' ORDER BY pg.SeqNo"
                           : "SELECT DISTINCT pg.PageID, ISNULL(pgl.Description, pg.Description) [Description], pg.SeqNo FROM CT_SeriesCat sc " +
                             "LEFT OUTER JOIN CT_Page pg ON sc.PublishSetID = pg.PublishSetID AND sc.PageID = pg.PageID " +
                             "LEFT OUTER JOIN CT_Page_Lang pgl ON pgl.PublishSetID = pg.PublishSetID AND pgl.PageID = pg.PageID AND pgl.LangID = N'{2}' " +
                             "WHERE sc.PublishSetID = {0} AND sc.SeriesID = N'{1}' ORDER BY pg.SeqNo";

            string q = string.Format(query, seriesIdentifier.PublishSetId, escapeSqlLiteral(seriesIdentifier.SeriesId), Language.Name);
            bool includeUnassigned = false;
            var tabs = new CaseInsensitiveDictionary<MasterConfigTab>();

            using (DataCommand cmd = new DataCommand(q))
            {
                using var rd = Data.GetDataReader(cmd);

                while (rd.Read())
                {
                    string id = rd.DrGetString(0);
                    if (string.IsNullOrEmpty(id))
                    {
                        includeUnassigned = true;
                    }
                    else
                    {
                        if (tabs.TryGetValue(id, out var tab) == false)
                        {
                            // A missing page sequence number becomes 0.
                            tab = new MasterConfigTab(id, rd.DrGetString(1), rd.IsDBNull(2) ? 0 : rd.GetInt32(2));
                            tabs.Add(id, tab);
                        }
                    }
                }
            }

            // The unassigned tab is added under the empty key only when real tabs exist too. A
            // series whose links all lack pages ends up with no tabs, so TabCount is 0.
            if (tabs.Count > 0 && includeUnassigned)
            {
                tabs.Add(string.Empty, MasterConfigTab.Unassigned);
            }

            return tabs;
        }
    }
}
