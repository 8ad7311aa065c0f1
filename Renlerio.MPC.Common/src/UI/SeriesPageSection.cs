/*
 * Builds the series-selection sections of a UI definition from the cached publish sets and from
 * series and super-series rows read with SQL queries. GetSeriesSections picks one of two layouts.
 * It builds a single consolidated section when there are several publish sets and the configured
 * preferred name matches one of them; otherwise it builds one section per publish set. In both
 * cases it yields only sections that ended up with options, and it yields a denied placeholder
 * when there are none. Each constructor sets templates and an image file prefix, then loads groups
 * before options, and the consolidated option loader assigns groups by walking the groups already
 * loaded. Load failures are logged and swallowed, so a section can come back partly filled.
 */
using Renlerio.Common;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Security;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.StateManagement;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace Renlerio.MPC.Common.UI
{
    /// <summary>
    /// Represents the Series page section of the <see cref="UIDefn"/>.
    /// </summary>
    public sealed class SeriesPageSection : UIDefnOptionPageSectionBase
    {
        /// <summary>
        /// Gets the series sections.
        /// </summary>
        /// <param name="uiDefn">The UI defn.</param>
        /// <param name="constraints">Any effective constraints against series.</param>
        public static IEnumerable<SeriesPageSection> GetSeriesSections(UIDefn uiDefn, Renlerio.Common.Configurator.EffectiveSeriesModelConstraints constraints)
        {
            // Materialized once so the list can be counted, searched by name and handed whole to
            // the consolidated constructor without enumerating the cache again.
            List<PublishSetInfo> publishSets = MasterCacheUtil.GetPublishSets().ToList();

            var prefPubSet = Renlerio.Common.Configuration.Settings.ExpSettings.Site.CPQ.PreferredPublishSet;

            int count = 0;

            // With two sets and a preferred name that equals one set's FriendlyName, this branch
            // yields at most one section. With a single set, the per-set loop below runs even if
            // its name is the preferred one. An unmatched name also falls through to the loop.
            if (publishSets.Count > 1 && !String.IsNullOrEmpty(prefPubSet) && prefPubSetExists(publishSets, prefPubSet, out PublishSetInfo prefPubSetInfo))
            {
                // The matched set supplies templates, file prefix, language and the group ordering
                // preference, while the full list supplies every publish set ID that is queried.
                SeriesPageSection pageSection = new SeriesPageSection(uiDefn, prefPubSetInfo, constraints, publishSets);

                if (pageSection.OptionCount > 0)
                {
                    pageSection.HeadingText = Renlerio.Common.Configuration.Settings.ExpSettings.Site.CPQ.PreferredPublishSetTitle;
                    // One set that requires publishing makes the whole consolidated section
                    // read-only, because it mixes series from every set.
                    pageSection.UserAccess = publishSets.Any(p => p.PublishRequired) ? UserAccess.ReadOnly("Publish Required") : uiDefn.UserAccess;
                    pageSection.HasConsolidatedPubSets = true;
                    yield return pageSection;
                    // Tracks yielded sections so the fallback at the end knows whether anything
                    // was produced.
                    count++;
                }
            }
            else
            {
                foreach (var pubSet in publishSets)
                {
                    // The last argument asks for an explicit publish-set parent group when there
                    // are several sets or this set requires publishing. For a lone set that does
                    // not require publishing, its super-series groups get a null parent.
                    SeriesPageSection pageSection = new SeriesPageSection(uiDefn, pubSet, constraints, publishSets.Count > 1 || pubSet.PublishRequired);

                    // A publish set whose series are all filtered out by constraints, price lists
                    // or empty-series rules produces no section at all.
                    if (pageSection.OptionCount > 0)
                    {
                        pageSection.HeadingText = pubSet.FriendlyName;
                        pageSection.UserAccess = pubSet.PublishRequired ? UserAccess.ReadOnly("Publish Required") : uiDefn.UserAccess;

                        yield return pageSection;
                        count++;
                    }
                }
            }

            // Because this is an iterator, this check runs only after the caller has enumerated
            // past every earlier section; a caller that stops early never gets the placeholder.
            if (count == 0)
            {
                // This constructor loads no groups or options; the denied access carries the
                // reason shown instead of a series list.
                SeriesPageSection pageSection = new SeriesPageSection(uiDefn)
                {
                    UserAccess = UserAccess.Denied("No Series found")
                };

                yield return pageSection;
            }
        }

        /// <summary>
        /// Determines if the PubSetManager.PreferredPublishSet exists within the list.
        /// </summary>
        /// <param name="publishSets">The publish sets.</param>
        /// <param name="prefPubSet">The preferred pub set.</param>
        /// <param name="psi">The <see cref="PublishSetInfo"/>.</param>
        private static bool prefPubSetExists(IEnumerable<PublishSetInfo> publishSets, string prefPubSet,  out PublishSetInfo psi)
        {
            // The match uses exact, case-sensitive FriendlyName equality; if names repeat, the
            // first set in cache order is used.
            psi = publishSets.FirstOrDefault(p => p.FriendlyName == prefPubSet);

            return psi != null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SeriesPageSection"/> class.
        /// </summary>
        /// <param name="uiDefn">The <see cref="UIDefn" />.</param>
        private SeriesPageSection(UIDefn uiDefn)
            : base(uiDefn, "0", PublishSetIdentifier.Unspecified)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SeriesPageSection"/> class.
        /// </summary>
        /// <param name="uiDefn">The <see cref="UIDefn" />.</param>
        /// <param name="psi">The <see cref="PublishSetInfo"/>.</param>
        /// <param name="constraints">Any effective constraints against series.</param>
        /// <param name="createPubSetGroup">if set to <c>true</c> will create explicit publish set group.</param>
        private SeriesPageSection(UIDefn uiDefn, PublishSetInfo psi, Renlerio.Common.Configurator.EffectiveSeriesModelConstraints constraints, bool createPubSetGroup)
            : base(uiDefn, psi.Id.ToString(CultureInfo.InvariantCulture), psi.Identifier)
        {
            // Templates are taken from the publish set itself, so each set can render its series
            // differently.
            getTemplate(psi);
            FilePrefix = GetFilePrefix(psi.Identifier);

            // by-passed if only one publish set available
            SectionGroup pubSetGroup = createPubSetGroup
                ? new SectionGroup(psi.Id, psi.Id.ToString(CultureInfo.InvariantCulture), psi.FriendlyName, psi.SeqNo)
                : null;

            // The clause is written against a bare [SeriesID] column; each loader rewrites it to
            // its own table alias. A null clause means no constraint, and the per-set loaders
            // check for it.
            string whereClause = constraints.GetSeriesWhereClause("SeriesID");

            // Options carry their SuperSeriesID, or '_NOGROUP', in Group, which matches the string
            // IDs of the groups loadGroups creates.
            loadGroups(psi, pubSetGroup, whereClause);
            loadSeriesOptions(psi, whereClause);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SeriesPageSection" /> class.
        /// </summary>
        /// <param name="uiDefn">The UI defn.</param>
        /// <param name="psi">The publish set information.</param>
        /// <param name="constraints">The constraints.</param>
        /// <param name="publishSets">The publish sets.</param>
        private SeriesPageSection(UIDefn uiDefn, PublishSetInfo psi, Renlerio.Common.Configurator.EffectiveSeriesModelConstraints constraints, List<PublishSetInfo> publishSets)
            : base(uiDefn, psi.Id.ToString(CultureInfo.InstalledUICulture), psi.Identifier)
        {
            getTemplate(psi);
            FilePrefix = GetFilePrefix(psi.Identifier);

            string whereClause = constraints.GetSeriesWhereClause("SeriesID");

            // For sets with IDs 3 and 7 this gives "3, 7", which is spliced into IN(...) lists in
            // the consolidated option query.
            string pubsetids = string.Join(", ", publishSets.Select(p => p.Id.ToString()));

            // Groups must be loaded first, because loadConsolidatedSeriesOptions assigns each
            // option's Group by scanning EnumGroups(); run in the reverse order, that scan would
            // find nothing to match.
            loadConsolidatedGroups(psi, whereClause);
            loadConsolidatedSeriesOptions(psi, pubsetids, whereClause);
        }

        /// <summary>
        /// Obtains series/option templates.
        /// </summary>
        /// <param name="psi">The <see cref="PublishSetInfo"/>.</param>
        private void getTemplate(PublishSetInfo psi)
        {
            SectionTemplate = psi.SeriesTemplate;
            ItemTemplate = psi.SeriesOptionTemplate;
        }

        /// <summary>
        /// Gets an ID that can be used for debugging in Sandcaster.
        /// </summary>
        /// <value>The debug id.</value>
        public override String DebugId { get { return UIDefn.DebugIds.HasFlag(Renlerio.Common.Configuration.Settings.DebugIdInclusion.PublishSets) ? $"ps:{PublishSet.PublishSetName}" : null; } }
        /// <summary>
        /// Gets an ID that can be used within the <see cref="OptionGroup" />.
        /// </summary>
        /// <value>The option ID prefix.</value>
        public override ControlIdPrefix OptionIdPrefix { get { return ControlIdPrefix.Series; } }

        /// <summary>
        /// Loads any super-series groups for the specified publish set.
        /// </summary>
        /// <param name="psi">The publish set information.</param>
        /// <param name="parentGroup">The parent <see cref="SectionGroup"/>.</param>
        /// <param name="constraintWhereClause">Any constraint where clause or <c>null</c>.</param>
        private void loadGroups(PublishSetInfo psi, SectionGroup parentGroup, string constraintWhereClause)
        {
            // prepend
            string cwc = constraintWhereClause == null ? String.Empty : " AND " + constraintWhereClause;
            // isInv decides whether descriptions come straight from the base tables or may be
            // overridden by a row in the language table for cultureName.
            string cultureName = LocalizationHelper.GetLanguageCulture(psi.Identifier, out bool isInv, UIDefn.UserState).Name;
            
            // The first SELECT returns super-series that have at least one series in this set that
            // passes the constraint; the inner join plus GROUP BY removes duplicates. The UNION
            // adds a synthetic '_NOGROUP' row with SeqNo Int32.MaxValue only when some series in
            // the set has no super-series, and ordering by SeqNo puts that row last.
            string query = isInv
                ? "SELECT ss.SuperSeriesID, ss.[Description], ss.SeqNo " +
                    "FROM dbo.CT_SuperSeries ss INNER JOIN dbo.CT_Series s ON s.PublishSetID = ss.PublishSetID AND s.SuperSeriesID = ss.SuperSeriesID " +
                    "WHERE ss.PublishSetID = @publishSetID" + cwc +
                    " GROUP BY ss.SuperSeriesID, ss.[Description], ss.SeqNo " +
                    "UNION " +
                    "SELECT N'_NOGROUP', NULL, " + Int32.MaxValue.ToString(CultureInfo.InvariantCulture) +
                    " WHERE (SELECT COUNT(s.SeriesID) FROM dbo.CT_Series s WHERE s.PublishSetID = @publishSetID AND s.SuperSeriesID IS NULL " + cwc +
                    ") > 0 ORDER BY SeqNo"
                : "SELECT ss.SuperSeriesID, ISNULL(ssl.[Description], ss.[Description]), ss.SeqNo " +
                    "FROM dbo.CT_SuperSeries ss INNER JOIN dbo.CT_Series s ON s.PublishSetID = ss.PublishSetID AND s.SuperSeriesID = ss.SuperSeriesID " +
                    "LEFT OUTER JOIN dbo.CT_SuperSeries_Lang ssl ON ssl.PublishSetID = ss.PublishSetID AND ssl.SuperSeriesID = ss.SuperSeriesID AND ssl.LangID = @langID " +
                    "WHERE ss.PublishSetID = @publishSetID" + cwc +
                    " GROUP BY ss.SuperSeriesID, ISNULL(ssl.[Description], ss.[Description]), ss.SeqNo " +
                    "UNION " +
                    "SELECT N'_NOGROUP', NULL, " + Int32.MaxValue.ToString(CultureInfo.InvariantCulture) +
                    " WHERE (SELECT COUNT(s.SeriesID) FROM dbo.CT_Series s WHERE s.PublishSetID = @publishSetID AND s.SuperSeriesID IS NULL " + cwc +
                    ") > 0 ORDER BY SeqNo";

            using (DataCommand command = new DataCommand(query, CommandType.Text))
            {
                // @langID is added only for the localized query, which is the only one that
                // references it.
                if (!isInv)
                    command.AddParameter("@langID", cultureName);

                command.AddParameter("@publishSetID", DataType.Int32).Value = psi.Id;

                // Any failure is logged and swallowed; groups added before the failure stay on the
                // section.
                try
                {
                    using (SqlDataReader reader = Data.GetDataReader(command))
                    {
                        // The number of real groups read so far decides which label the '_NOGROUP'
                        // row gets.
                        int count = 0;

                        while (reader.Read())
                        {
                            // don't include the SuperSeriesID column since we're adding it to the section group here
                            string superSeriesId = reader.GetString(0);
                            // The '_NOGROUP' row gets a label key instead of a description. It
                            // sorts last, so count is 0 only when no real super-series exist, and
                            // then ":CTL_ALLSERIES" is used; after groups A and B, count is 2 and
                            // ":CTL_NOGROUPSERIESHEADING" is used.
                            string description = "_NOGROUP" == superSeriesId ? (count == 0 ? ":CTL_ALLSERIES" : ":CTL_NOGROUPSERIESHEADING") : (reader.IsDBNull(1) ? null : reader.GetString(1));
                            int seqNo = reader.GetInt32(2);
                            // parentGroup is null when the constructor was not asked to create a
                            // publish-set group, leaving these groups at the top level.
                            SectionGroup sectionGroup = new SectionGroup(parentGroup, psi.Id, superSeriesId, description, seqNo);
                            AddGroup(sectionGroup);
                            count++;
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.WriteException(e, "Unable to process data in loadGroups().");
                }
            }
        }

        /// <summary>
        /// Loads the series options for the specified publish set.
        /// </summary>
        /// <param name="psi">The publish set information.</param>
        /// <param name="constraintWhereClause">Any constraint where clause or <c>null</c>.</param>
        private void loadSeriesOptions(PublishSetInfo psi, string constraintWhereClause)
        {
            string query, cultureName;
            bool isInv;

            cultureName = LocalizationHelper.GetLanguageCulture(psi.Identifier, out isInv, UIDefn.UserState).Name;

            // With IncludeEmptySeries off, only series referenced by at least one CT_Model row in
            // this set are returned; a series with no models is left out of the query.
            if (isInv)
            {
                if (!Renlerio.Common.Configuration.Settings.ExpSettings.Site.CPQ.IncludeEmptySeries)
                    query = "SELECT s.SeriesID, s.Description, ISNULL(s.SuperSeriesID, '_NOGROUP'), s.Notes, s.PictureFile, s.SeqNo " +
                        "FROM dbo.CT_Series s WHERE s.PublishSetID = @publishSetID AND s.SeriesID IN (" +
                        "SELECT DISTINCT m.SeriesID FROM dbo.CT_Model m WHERE m.PublishSetID = @publishSetID)";
                else
                    query = "SELECT s.SeriesID, s.Description, ISNULL(s.SuperSeriesID, '_NOGROUP'), s.Notes, s.PictureFile, s.SeqNo " +
                                        "FROM dbo.CT_Series s WHERE s.PublishSetID = @publishSetID";
            }
            else
            {
                // The localized queries take Description and Notes from CT_Series_Lang when a row
                // for @langID exists, and otherwise fall back to CT_Series.
                if (!Renlerio.Common.Configuration.Settings.ExpSettings.Site.CPQ.IncludeEmptySeries)
                    query = "SELECT s.SeriesID, ISNULL(sl.Description, s.Description), ISNULL(s.SuperSeriesID, '_NOGROUP'), ISNULL(sl.Notes, s.Notes), s.PictureFile, s.SeqNo " +
                        "FROM dbo.CT_Series s LEFT OUTER JOIN dbo.CT_Series_Lang sl ON s.SeriesID = sl.SeriesID AND sl.LangID = @langID " +
                        "WHERE s.PublishSetID = @publishSetID AND s.SeriesID IN (" +
                        "SELECT DISTINCT m.SeriesID FROM dbo.CT_Model m WHERE m.PublishSetID = @publishSetID)";
                else
                    query = "SELECT s.SeriesID, ISNULL(sl.Description, s.Description), ISNULL(s.SuperSeriesID, '_NOGROUP'), ISNULL(sl.Notes, s.Notes), s.PictureFile, s.SeqNo " +
                        "FROM dbo.CT_Series s LEFT OUTER JOIN dbo.CT_Series_Lang sl ON s.SeriesID = sl.SeriesID AND sl.LangID = @langID " +
                        "WHERE s.PublishSetID = @publishSetID";
            }

            // Filter where series should be included/excluded based upon Price List Id assignment
            var seriesAllowedByPriceList = PriceListModelIdentifier.GetSeriesAvailableForPriceList(psi.Guid).ToList();

            // Optimization: Potentially a problem if many series -> large query string.
            Func<string> getSeriesAllowedByPriceListWhereClause = () =>
                !seriesAllowedByPriceList.Any() ? string.Empty : " AND s.[SeriesID] IN (" + String.Join(",", seriesAllowedByPriceList.Select(i => $@"'{i?.Replace("'", "''")}'")) + ") ";


            // The constraint is ANDed onto the existing WHERE with its column qualified to
            // s.[SeriesID]. The price-list filter is appended in both branches: an empty allowed
            // list adds nothing, so every series passes, and otherwise each ID is single-quoted
            // with embedded quotes doubled inside an IN list.
            query = constraintWhereClause != null
                ? query + " AND " + constraintWhereClause.Replace("[SeriesID]", "s.[SeriesID]") +
                    (getSeriesAllowedByPriceListWhereClause())
                : query +
                    (getSeriesAllowedByPriceListWhereClause());

            // ORDER BY has to come last, after every filter has been ANDed into the WHERE clause.
            query += " ORDER BY s.SeqNo";

            // One prefix from the set's GUID is used for every picture in this section.
            string prefix = GetFilePrefix(psi.Guid);

            using (DataCommand command = new DataCommand(query, CommandType.Text))
            {
                // The localized query needs @langID, sent as a string of length 15; the invariant
                // query has no such parameter.
                if (!isInv)
                    command.AddParameter("@langID", DataType.String, 15).Value = cultureName;

                command.AddParameter("@publishSetID", DataType.Int32).Value = psi.Id;

                try
                {
                    using (SqlDataReader reader = Data.GetDataReader(command))
                    {
                        while (reader.Read())
                        {
                            string seriesid = reader.GetString(0);

                            // Each series row triggers a default price-list lookup and a separate
                            // count query, so work grows with the number of series.
                            PriceListInfo defaultPriceList = PriceListModelIdentifier.GetPriceList(seriesid);
                            int modelCountByPriceList = getModelCountByPriceList(seriesid, defaultPriceList.Id);
                            SeriesOption seriesOption = new SeriesOption(this, seriesid)
                            {
                                PublishSetId = psi.Id,
                                SeqNo = reader.GetInt32(5),
                                Description = reader.GetString(1),
                                
                            };

                            // Notes, picture and super-series columns are optional; when they are
                            // NULL the option keeps its default values.
                            if (!reader.IsDBNull(3)) seriesOption.LongDescription = reader.GetString(3);
                            // The picture file name is made relative to the publish set's file
                            // prefix, giving a full image URL.
                            if (!reader.IsDBNull(4)) seriesOption.ImageUrl = prefix + reader.GetString(4);
                            if (!reader.IsDBNull(2)) seriesOption.Group = reader.GetString(2);

                            // With IncludeEmptySeries off, a series whose models include no
                            // default model for its default price list is skipped. For example,
                            // three models that are all marked non-default give a count of 0, so
                            // no option is added.
                            if (Renlerio.Common.Configuration.Settings.ExpSettings.Site.CPQ.IncludeEmptySeries || modelCountByPriceList > 0)
                                AddOption(seriesOption);

                        }
                    }
                }
                catch (Exception e)
                {
                    // This also catches the rethrown error from getModelCountByPriceList, which
                    // ends reading of the remaining series rows; options added so far are kept.
                    Log.WriteException(e, "Unable to process data in loadSeriesOptions().");
                }
            }
        }

        /// <summary>
        /// Counts default models of a series for a price list. Base models with no price-list row
        /// count as default (ISNULL gives 1), while variants count only if their row says so
        /// (ISNULL gives 0). Hidden models and variants are excluded. Example: base model M1 and
        /// variant V1 with no rows give (M1,1) and (M1,0), so the count is 1.
        /// </summary>
        private int getModelCountByPriceList(string seriesId, int priceListId)
        {
            // Doubling single quotes keeps an ID that contains an apostrophe as one N'' literal in
            // the query text.
            string safeSeriesId = seriesId?.Replace("'", "''");
            string query = "SELECT COUNT(t.ModelID) FROM ( SELECT m.ModelID, ISNULL(plm.IsDefaultModelForPriceList, 1) AS IsDefault FROM dbo.CT_Model m " + 
                $"LEFT OUTER JOIN dbo.CT_PriceListModel plm ON plm.PublishSetID = m.PublishSetID AND plm.PriceListID = {priceListId} AND plm.SeriesID = m.SeriesID AND plm.ModelID = m.ModelID AND plm.ModelVariantID = '(Base Model)' " +
                "WHERE m.SeriesID = N'" + safeSeriesId + "' AND m.Hide = 0 " + 
                "UNION ALL SELECT mv.ModelID, ISNULL(plm.IsDefaultModelForPriceList, 0) FROM dbo.CT_ModelVariant mv INNER JOIN dbo.CT_Model m ON mv.SeriesID = m.SeriesID AND mv.ModelID = m.ModelID " + 
                $"LEFT OUTER JOIN dbo.CT_PriceListModel plm ON plm.PublishSetID = mv.PublishSetID AND plm.PriceListID = {priceListId} AND plm.SeriesID = m.SeriesID AND plm.ModelID = m.ModelID AND plm.ModelVariantID = mv.ModelVariantID " + 
                "WHERE m.SeriesID = N'" + safeSeriesId + "' AND m.Hide = 0 AND mv.Hide = 0 ) t " +
                "WHERE t.IsDefault = 1";

            try
            {
                return Data.GetValue<int>(query, 0);
            }
            catch (Exception ex)
            {
                // Logs and rethrows, so the caller's own catch decides what a failure means for
                // the section.
                Log.WriteException(ex, "getModelCountByPriceList: " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Loads any super-series groups for the all publish sets (consolidated)
        /// </summary>
        /// <param name="psi">The publish set information.</param>
        /// <param name="constraintWhereClause">Any constraint where clause or <c>null</c>.</param>
        private void loadConsolidatedGroups(PublishSetInfo psi, string constraintWhereClause)
        {
            string cultureName, query;
            bool isInv;

            cultureName = LocalizationHelper.GetLanguageCulture(psi.Identifier, out isInv, UIDefn.UserState).Name;

            if (isInv)
            {
                // Groups are keyed by description, falling back to SuperSeriesID, so super-series
                // with the same text in different publish sets merge into one group. The WHERE
                // clause holds only the constraint, so every publish set is considered. Ordering
                // puts the preferred set's SeqNo first, since other sets map to Int32.MaxValue,
                // then the lowest SeqNo, then publish-set order and description. For example,
                // "Outdoor" at SeqNo 2 in the preferred set sorts on 2 even if another set lists
                // it at SeqNo 1.
                query = "SELECT ISNULL(ss.[Description], ss.SuperSeriesID) AS Description " +
                    "FROM dbo.CT_SuperSeries ss INNER JOIN dbo.CT_Series s ON s.PublishSetID = ss.PublishSetID AND s.SuperSeriesID = ss.SuperSeriesID INNER JOIN dbo.CT_PublishSetInfo psi ON s.PublishSetID = psi.PublishSetID " +
                    "WHERE " + constraintWhereClause.Replace("[SeriesID]", "s.[SeriesID]") + " GROUP BY ISNULL(ss.[Description], ss.SuperSeriesID) ORDER BY " +
                    "MIN(CASE WHEN ss.PublishSetID = " + psi.Id.ToString() + " THEN ss.SeqNo ELSE " + Int32.MaxValue.ToString(CultureInfo.InvariantCulture) + " END), MIN(ss.SeqNo), MIN(psi.SeqNo), [Description]";
            }
            else
            {
                // Same grouping and ordering as the invariant query, but the description is taken
                // from the language table when a row exists for @langID.
                query = "SELECT ISNULL(ISNULL(ssl.[Description], ss.[Description]), ss.SuperSeriesID) AS Description " +
                    "FROM dbo.CT_SuperSeries ss INNER JOIN dbo.CT_Series s ON s.PublishSetID = ss.PublishSetID AND s.SuperSeriesID = ss.SuperSeriesID INNER JOIN dbo.CT_PublishSetInfo psi ON s.PublishSetID = psi.PublishSetID LEFT OUTER JOIN dbo.CT_SuperSeries_Lang ssl ON ssl.PublishSetID = ss.PublishSetID AND ssl.SuperSeriesID = ss.SuperSeriesID AND ssl.LangID = @langID " +
                    "WHERE " + constraintWhereClause.Replace("[SeriesID]", "s.[SeriesID]") + " GROUP BY ISNULL(ISNULL(ssl.[Description], ss.[Description]), ss.SuperSeriesID) ORDER BY " +
                    "MIN(CASE WHEN ss.PublishSetID = " + psi.Id.ToString() + " THEN ss.SeqNo ELSE " + Int32.MaxValue.ToString(CultureInfo.InvariantCulture) + " END), MIN(ss.SeqNo), MIN(psi.SeqNo), [Description]";
            }

            using (DataCommand command = new DataCommand(query, CommandType.Text))
            {
                if (!isInv)
                    command.AddParameter("@langID", cultureName);

                try
                {
                    using (SqlDataReader reader = Data.GetDataReader(command))
                    {
                        // The running counter becomes each group's numeric key and SeqNo, so
                        // groups keep the query's ordering as 0, 1, 2 and so on.
                        int seqNo = 0;

                        while (reader.Read())
                        {
                            string description = reader.IsDBNull(0) ? null : reader.GetString(0);
                            // Where per-set groups pass a publish-set ID and a SuperSeriesID, this
                            // passes the counter and uses the description as the group's string
                            // ID. The option loop matches against that ID.
                            SectionGroup sectionGroup = new SectionGroup(seqNo, description, description, seqNo);
                            AddGroup(sectionGroup);
                            seqNo++;
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.WriteException(e, "Unable to process data in loadConsolidatedGroups().");
                }
            }
        }

        /// <summary>
        /// Loads the series options for all publish sets (consolidated)
        /// </summary>
        /// <param name="psi">The publish set information.</param>
        /// <param name="pubSetIds">The comma separated publish set ids.</param>
        /// <param name="constraintWhereClause">Any constraint where clause or <c>null</c>.</param>
        /// <remarks>
        /// This method differs from loadSeriesOptions in that it
        /// does not check for a language base publish set
        /// as the language table specified in the query is of no use.  The user remains in whatever language
        /// was specified in their config if not set by session language.
        /// </remarks>
        private void loadConsolidatedSeriesOptions(PublishSetInfo psi, string pubSetIds, string constraintWhereClause)
        {
            string query, cultureName;
            bool isInv;

            // The language is resolved from the preferred set alone, and that language applies to
            // series from every set in the list.
            cultureName = LocalizationHelper.GetLanguageCulture(psi.Identifier, out isInv, UIDefn.UserState).Name;

            if (isInv)
            {
                // Column positions read below are: 0 set ID, 1 set GUID, 2 SeriesID, 3 description
                // (falling back to SuperSeriesID, then '_NOGROUP'), 4 SuperSeriesID or '_NOGROUP',
                // 5 notes, 6 picture, 7 series SeqNo, 8 super-series description, 9
                // publish-required flag, 10 set SeqNo. The non-empty variant keeps series whose ID
                // appears among models of any listed set.
                if (!Renlerio.Common.Configuration.Settings.ExpSettings.Site.CPQ.IncludeEmptySeries)
                    query = "SELECT s.PublishSetID, ps.PublishSetGUID, s.SeriesID, ISNULL(ISNULL(s.[Description], s.SuperSeriesID), '_NOGROUP'), ISNULL(s.SuperSeriesID, '_NOGROUP'), s.Notes, s.PictureFile, s.SeqNo, ss.[Description] AS SuperSeriesDesc, ps.IsPublishRequired, psi.SeqNo " +
                        "FROM dbo.CT_Series s LEFT OUTER JOIN dbo.CT_SuperSeries ss ON s.PublishSetID = ss.PublishSetID AND s.SuperSeriesID = ss.SuperSeriesID " +
                        "LEFT OUTER JOIN dbo.CT_PublishSet ps ON s.PublishSetID = ps.PublishSetID LEFT OUTER JOIN dbo.CT_PublishSetInfo psi ON s.PublishSetID = psi.PublishSetID WHERE s.PublishSetID IN(" + pubSetIds +
                        ") AND s.SeriesID IN (" +
                        "SELECT DISTINCT m.SeriesID FROM dbo.CT_Model m WHERE m.PublishSetID IN(" + pubSetIds + "))";
                else
                    query = "SELECT s.PublishSetID, ps.PublishSetGUID, s.SeriesID, ISNULL(ISNULL(s.[Description], s.SuperSeriesID), '_NOGROUP'), ISNULL(s.SuperSeriesID, '_NOGROUP'), s.Notes, s.PictureFile, s.SeqNo, ss.[Description] AS SuperSeriesDesc, ps.IsPublishRequired, psi.SeqNo " +
                        "FROM dbo.CT_Series s LEFT OUTER JOIN dbo.CT_SuperSeries ss ON s.PublishSetID = ss.PublishSetID AND s.SuperSeriesID = ss.SuperSeriesID " +
                        "LEFT OUTER JOIN dbo.CT_PublishSet ps ON s.PublishSetID = ps.PublishSetID LEFT OUTER JOIN dbo.CT_PublishSetInfo psi ON s.PublishSetID = psi.PublishSetID WHERE s.PublishSetID IN(" + pubSetIds + ")";
            }
            else
            {
                // Only the description is localized here; notes always come from CT_Series.
                if (!Renlerio.Common.Configuration.Settings.ExpSettings.Site.CPQ.IncludeEmptySeries)
                    query = "SELECT s.PublishSetID, ps.PublishSetGUID, s.SeriesID, ISNULL(ISNULL(ISNULL(sl.[Description], s.[Description]), s.SuperSeriesID), '_NOGROUP'), ISNULL(s.SuperSeriesID, '_NOGROUP'), s.Notes, s.PictureFile, s.SeqNo, ss.[Description] AS SuperSeriesDesc, ps.IsPublishRequired, psi.SeqNo " +
                        "FROM dbo.CT_Series s LEFT OUTER JOIN dbo.CT_SuperSeries ss ON s.PublishSetID = ss.PublishSetID AND s.SuperSeriesID = ss.SuperSeriesID " +
                        "LEFT OUTER JOIN dbo.CT_Series_Lang sl ON s.SeriesID = sl.SeriesID AND sl.LangID = @langID LEFT OUTER JOIN dbo.CT_PublishSet ps ON s.PublishSetID = ps.PublishSetID " +
                        "LEFT OUTER JOIN dbo.CT_PublishSetInfo psi ON s.PublishSetID = psi.PublishSetID WHERE s.PublishSetID IN(" + pubSetIds + ") AND s.SeriesID IN (" +
                        "SELECT DISTINCT m.SeriesID FROM dbo.CT_Model m WHERE m.PublishSetID IN(" + pubSetIds + "))";
                else
                    query = "SELECT s.PublishSetID, ps.PublishSetGUID, s.SeriesID, ISNULL(ISNULL(ISNULL(sl.[Description], s.[Description]), s.SuperSeriesID), '_NOGROUP'), ISNULL(s.SuperSeriesID, '_NOGROUP'), s.Notes, s.PictureFile, s.SeqNo, ss.[Description] AS SuperSeriesDesc, ps.IsPublishRequired, psi.SeqNo " +
                        "FROM dbo.CT_Series s LEFT OUTER JOIN dbo.CT_SuperSeries ss ON s.PublishSetID = ss.PublishSetID AND s.SuperSeriesID = ss.SuperSeriesID " +
                        "LEFT OUTER JOIN dbo.CT_Series_Lang sl ON s.SeriesID = sl.SeriesID AND sl.LangID = @langID LEFT OUTER JOIN dbo.CT_PublishSet ps ON s.PublishSetID = ps.PublishSetID " +
                        "LEFT OUTER JOIN dbo.CT_PublishSetInfo psi ON s.PublishSetID = psi.PublishSetID WHERE s.PublishSetID IN(" + pubSetIds + ")";
            }

            // Unlike loadConsolidatedGroups, the constraint is optional here and is ANDed after
            // the publish-set filter.
            query = constraintWhereClause != null ? query + " AND " + constraintWhereClause.Replace("[SeriesID]", "s.[SeriesID]") : query;
            // Rows are sorted by super-series description descending, then publish-set order, set
            // ID and series SeqNo; options are added in that order.
            query += " ORDER BY SuperSeriesDesc DESC, psi.SeqNo, s.PublishSetID, s.SeqNo";

            using (DataCommand command = new DataCommand(query, CommandType.Text))
            {
                if (!isInv)
                    command.AddParameter("@langID", DataType.String, 15).Value = cultureName;

                try
                {
                    using (SqlDataReader reader = Data.GetDataReader(command))
                    {
                        while (reader.Read())
                        {
                            // Fields are read by fixed position, so any change to the SELECT list
                            // must also update these indexes.
                            SeriesOption seriesOption = new SeriesOption(this, reader.GetString(2))
                            {
                                PublishSetId = reader.GetInt32(0),
                                PubSetSeqNo = reader.GetInt32(10),
                                SeqNo = reader.GetInt32(7),
                                Description = reader.GetString(3),
                                PublishRequired = reader.GetBoolean(9)
                            };

                            if (!reader.IsDBNull(5)) seriesOption.LongDescription = reader.GetString(5);
                            // The image prefix comes from each row's own publish-set GUID, because
                            // rows can belong to different sets.
                            if (!reader.IsDBNull(6)) seriesOption.ImageUrl = GetFilePrefix(reader.GetGuid(1)) + reader.GetString(6);

                            // ISNULL in the query turns a missing super-series into '_NOGROUP', so
                            // this column is read as a string.
                            string superSeriesId = reader.GetString(4);
                            // if group assigned set given level of group id
                            if (!String.IsNullOrEmpty(superSeriesId))
                            {
                                // Every group is checked and later matches overwrite earlier ones.
                                // Because group IDs are descriptions, an option with SuperSeriesID
                                // "SS1" described as "Outdoor" matches the second branch and gets
                                // Group "Outdoor"; an option that matches no group keeps its
                                // default Group.
                                foreach (SectionGroup sectionGroup in EnumGroups())
                                {
                                    if (sectionGroup.Id == superSeriesId)
                                        seriesOption.Group = superSeriesId;
                                    else if (!reader.IsDBNull(8) && sectionGroup.Description == reader.GetString(8)) // or desc
                                    {
                                        seriesOption.Group = sectionGroup.Id;
                                    }
                                }
                            }

                            // Every returned row becomes an option; this path applies no
                            // price-list or model-count check.
                            AddOption(seriesOption);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure is logged and swallowed; options added before it stay on the
                    // section.
                    Log.WriteException(e, "Unable to process data in loadConsolidatedSeriesOptions().");
                }
            }
        }
    }
}
