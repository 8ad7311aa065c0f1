/*
 * Builds SQL text for price lists stored in Access: list masters in CT_PriceListMaster, dated
 * prices in CT_Price, and list-specific property values in a per-publish-set table named "price"
 * plus the id padded to four digits plus "_PriceExt", keyed by list and item. Model-level prices
 * carry real SeriesID and ModelID values, while prices at other levels sit under 'All'/'All', and
 * the grid, count and cleanup statements split rows on that rule. No state is shared, and every
 * method just returns a string. Some statements are meant to run in pairs: InsertPriceList then
 * RetrieveAutoIdAfterInsert, CopyPriceListItems then CopyPriceListProps, and
 * ClearPriceListPropDataForCategory then DeleteEmptyPriceListPropRows. GetPriceListItemsSQL builds
 * both halves of its UNION ALL and appends the same getFilteredSQL terms to each.
 */
using Renlerio.Common.Utility;
using Renlerio.TableDesigner.Support.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using static System.Environment;
using Renlerio.Core.Utility;

namespace Renlerio.TableDesigner.Support.PriceList.Providers
{
    /// <summary>
    /// Static builders for the SQL text behind price-list work in the Access database. Most methods
    /// return text with named parameters for the caller to bind. Those that take ids or names build
    /// them straight into the text.
    /// </summary>
    public static class MdbPriceListSqlGenerator
    {
        /// <summary>
        /// Reads the publish set's global default list id, the column that UpdateDefaultPriceList
        /// writes and RemoveListFromGlobalDefault sets to NULL, so the value read back can be NULL.
        /// </summary>
        public static string GetGlobalDefaultPriceListId()
        {
            return "SELECT DefaultPriceList " +
                    "FROM CT_PublishSetInfo " +
                    "WHERE PublishSetID = @publishSetId";
        }

        /// <summary>
        /// Looks up one list's name by publish set and list id, the same pair that identifies a
        /// master row in UpdatePriceList and DeletePriceList.
        /// </summary>
        public static string GetGlobalPriceListName()
        {
            return "SELECT Name " +
                    "FROM CT_PriceListMaster " +
                    "WHERE PublishSetID = @publishSetId " +
                    "    AND PriceListID = @priceListId";
        }

        /// <summary>
        /// Returns every list in the publish set, with HasOption = 1 where the list holds at least
        /// one price row for the given model and option, otherwise 0.
        /// </summary>
        public static string GetPriceListOptionAssociations()
        {
            // The subquery is DISTINCT over PriceListID, ModelID and OptionID, and the last two
            // are fixed by parameters, so it yields at most one row per list and the left join
            // never repeats a list. Example: list 3 holding two dated prices for the model and
            // option gives one joined row with HasOption 1. Access SWITCH returns the value paired
            // with the first true condition, and for every row exactly one of the two conditions
            // holds.
            return "SELECT " + NewLine +
                   "    plm.PublishSetId  " + NewLine +
                   "    ,plm.PriceListId  " + NewLine +
                   "    ,Name  " + NewLine +
                   "    ,HostPriceListID  " + NewLine +
                   "    ,Description  " + NewLine +
                   "    ,plm.EffectiveDate  " + NewLine +
                   "    ,ExpirationDate  " + NewLine +
                   "    ,Behavior  " + NewLine +
                   "    ,IsEnabled " + NewLine +
                   "    ,Format " + NewLine +
                   "    ,FormatDescriptor " + NewLine +
                   "\t   ,SWITCH( prc.OptionID IS NULL, 0, prc.OptionID IS NOT NULL, 1 ) AS HasOption " + NewLine +
                   "FROM CT_PriceListMaster plm " + NewLine +
                   "\tLEFT OUTER JOIN (SELECT DISTINCT PriceListID, ModelID, OptionID FROM CT_Price WHERE ModelID = @modelId AND OptionID = @optionId AND PublishSetID = @publishSetId) prc " + NewLine +
                   "\t\tON plm.PriceListID = prc.PriceListID " + NewLine +
                   "WHERE plm.PublishSetID = @publishSetId  " + NewLine +
                   "ORDER BY plm.PriceListID";
        }

        /// <summary>
        /// Sets the publish set's global default. RemoveListFromGlobalDefault is the conditional
        /// reverse: it clears the default only while it still names a given list.
        /// </summary>
        public static string UpdateDefaultPriceList()
        {
            return "UPDATE CT_PublishSetInfo SET DefaultPriceList = @defaultPriceListId WHERE PublishSetID = @publishSetId";
        }

        public static string GetPriceListMaster(bool name)
        {
            return "SELECT " +
                    "PublishSetId, " +
                    " PriceListId, " +
                    "Name, " +
                    "HostPriceListID, " +
                    "Description, " +
                    "EffectiveDate, " +
                    "ExpirationDate, " +
                    "Behavior, " +
                    "IsEnabled, " +
                    "Format, " +
                    "FormatDescriptor, " +
                    "BaseCurrency, " +
                    "DiscountPct, " +
                    "MarkupPct " +
                    "FROM CT_PriceListMaster " +
                    "WHERE PublishSetID = @publishSetId" + (name ? " AND [Name] = @name" : string.Empty) + " ORDER BY PriceListID";
        }

        public static string InsertPriceList()
        {
            // PriceListID is not in the column list, so the table supplies it, and
            // RetrieveAutoIdAfterInsert reads it back. The thirteen column names line up by
            // position with the thirteen parameters in the VALUES list, so a column added on one
            // side must be added at the same position on the other.
            return "INSERT INTO CT_PriceListMaster ( " +
                    "PublishSetID, " +
                    "Name, " +
                    "HostPriceListID, " +
                    "Description, " +
                    "EffectiveDate, " +
                    "ExpirationDate, " +
                    "Behavior, " +
                    "IsEnabled, " +
                    "Format, " +
                    "FormatDescriptor, " +
                    "BaseCurrency, " +
                    "DiscountPct, " +
                    "MarkupPct" +
                    ") VALUES (" +
                    " @publishSetId, " +
                    "@name, " +
                    "@hostPriceListId, " +
                    "@description, " +
                    "@effectiveDate, " +
                    "@expirationDate, " +
                    "@behavior, " +
                    "@isEnabled, " +
                    "@format, " +
                    "@formatDescriptor, " +
                    "@baseCurrency, " +
                    "@discountPct, " +
                    "@markupPct" +
                    ")";
        }

        public static string RetrieveAutoIdAfterInsert()
        {
            // In Access, @@IDENTITY gives the last AutoNumber value generated on the current
            // connection. It must therefore run on the connection that ran InsertPriceList,
            // straight after it and before any other insert there.
            return "SELECT @@IDENTITY";
        }

        /// <summary>
        /// Defaults that point at the list are cleared only by the RemoveListFrom* statements,
        /// which the caller runs separately.
        /// </summary>
        public static string DeletePriceList()
        {
            // Only the master row is deleted. This statement does not touch the list's items in
            // CT_Price or its rows in the extension table.
            return "DELETE FROM CT_PriceListMaster WHERE PriceListID = @priceListId AND PublishSetID = @publishSetId";
        }

        public static string UpdatePriceList()
        {
            // Rows are found by PriceListID and PublishSetID. @publishSetId appears both in SET
            // and in WHERE, so a matched row keeps its publish set. Every listed column is
            // overwritten, so the caller binds all fourteen parameters, not only the changed ones.
            return "UPDATE CT_PriceListMaster SET " +
                    "PublishSetID = @publishSetId, " +
                    "Name = @name, " +
                    "HostPriceListID = @hostPriceListId, " +
                    "Description = @description, " +
                    "EffectiveDate = @effectiveDate, " +
                    "ExpirationDate = @expirationDate, " +
                    "Behavior = @behavior, " +
                    "IsEnabled = @isEnabled, " +
                    "Format = @format, " +
                    "FormatDescriptor = @formatDescriptor, " +
                    "BaseCurrency = @baseCurrency, " +
                    "DiscountPct = @discountPct, " +
                    "MarkupPct = @markupPct " +
                    "WHERE PriceListID = @priceListId AND PublishSetID = @publishSetId";
        }

        /// <summary>
        /// Only rows whose default is the given list are changed. Other defaults in the publish set
        /// are left as they are.
        /// </summary>
        public static string RemoveListFromModelDefaults()
        {
            // Models whose default is NULL or another list are left alone. Running the statement
            // again changes no rows.
            return "UPDATE CT_Model SET DefaultPriceList = NULL WHERE PublishSetID = @publishSetId AND DefaultPriceList = @priceListId ";
        }

        public static string RemoveListFromSeriesDefaults()
        {
            // Applies the rule of RemoveListFromModelDefaults to series-level defaults: only
            // series whose default equals @priceListId become NULL.
            return "UPDATE CT_Series " + NewLine +
                   "SET DefaultPriceList = NULL " + NewLine +
                   "WHERE PublishSetID = @publishSetId " + NewLine +
                   "    AND DefaultPriceList = @priceListId ";
        }

        public static string RemoveListFromGlobalDefault()
        {
            // The publish set's own default is cleared only while it still equals @priceListId. If
            // another list is the default, no row is updated.
            return "UPDATE CT_PublishSetInfo " + NewLine +
                   "SET DefaultPriceList = NULL " + NewLine +
                   "WHERE PublishSetID = @publishSetId " + NewLine +
                   "    AND DefaultPriceList = @priceListId";
        }

        /// <summary>
        /// Builds the grid query for one list: model-level options (Price assigned 'M') matched to
        /// per-model price rows, UNION ALL options at other levels matched to rows stored under
        /// 'All'/'All'. When countOnly is set, each half returns its own COUNT row, so the caller
        /// gets two rows to add together.
        /// </summary>
        public static string GetPriceListItemsSQL(int publishSetId, List<string> priceListSpecificPropNames, TableViewFilter[] idFilters = null, bool countOnly = false)
        {
            var strSql = string.Empty;

            // A null list gives null > 0, which is false, so null and empty both take the first
            // branch.
            var hasPLSP = priceListSpecificPropNames?.Count > 0;

            if (!hasPLSP)
            {
                // old implementation
                strSql = "SELECT";
                // Both halves of the UNION ALL must list the same columns in the same order. A
                // column added to one select list has to be added to the other, and to the
                // extension columns below.
                if (countOnly)
                {
                    // In count mode the select list is only the count, so the joins and filters
                    // below decide which rows are counted and no data columns are read.
                    strSql += " COUNT(*) AS RecordCount ";
                }
                else
                {
                    // CLng(@priceListID) supplies the list id as a Long on every row. This
                    // includes model/option pairs with no matching price row, where every price.*
                    // column is NULL.
                    strSql += " " +
                              "price.PriceListItemID," +
                              "mo.PublishSetID," +
                              "CLng(@priceListID) AS PriceListID, " +
                              "mo.SeriesID, " +
                              "mo.ModelID, " +
                              "mo.OptionID, " +
                              "mo.CatID, " +
                              "price.EffectiveDate, " +
                              "price.Price, " +
                              "price.ModifiedBy, " +
                              "price.ModifiedOn, " +
                              "mo.AssignLevel, " +
                              "mo.OptionDescription, " +
                              "mo.OptionSeqNo, " +
                              "mo.Source," +
                              "price.DiscountPct," +
                              "price.MarkupPct ";
                }

                // The left join keeps every model/option pair whose Price property is
                // model-specific, priced or not. WHERE 1=1 lets every filter start with AND.
                strSql += "" +
                          "   FROM " +
                          "   (SELECT " +
                          "       opt.PublishSetID, " +
                          "       mdlOpt.SeriesID, " +
                          "       mdlOpt.ModelID, " +
                          "       mdlOpt.OptionID, " +
                          "       cProp.CatID, " +
                          "       cProp.ModelSpecific AS AssignLevel, " +
                          "       cProp.Source, " +
                          "       opt.Description AS OptionDescription, " +
                          "       opt.OptSeqNo AS OptionSeqNo " +
                          "    FROM (CT_Option opt INNER JOIN CT_CatProp cProp ON opt.PublishSetID = cProp.PublishSetID AND opt.CatID = cProp.CatID) " +
                          "       INNER JOIN CT_ModelOption mdlOpt ON mdlOpt.PublishSetID = opt.PublishSetID AND mdlOpt.OptionID = opt.OptionID " +
                          "    WHERE opt.PublishSetID = @publishSetID " +
                          "       AND cProp.PropID = 'Price' " +
                          "       AND cProp.ModelSpecific = 'M' )" +
                          "AS mo " +
                          "   LEFT OUTER JOIN " +
                          "   (SELECT " +
                          "       SeriesID, " +
                          "       ModelID, " +
                          "       OptionID, " +
                          "       PriceListItemID, " +
                          "       EffectiveDate, " +
                          "       Price, " +
                          "       ModifiedBy, " +
                          "       ModifiedOn, " +
                          "       DiscountPct, " +
                          "       MarkupPct " +
                          "    FROM CT_Price " +
                          "    WHERE PublishSetID = @publishSetID " +
                          "       AND PriceListID = @priceListID) AS price " +
                          "   ON " +
                          " price.SeriesID = mo.SeriesID AND price.ModelID = mo.ModelID AND price.OptionID = mo.OptionID " +
                          "   WHERE 1=1 ";

                // Every fragment appended so far ends with a space, which is what keeps "UNION
                // ALL" apart from the preceding text.
                strSql += getFilteredSQL(idFilters, hasPLSP);
                // UNION ALL keeps both halves' rows as they are. In count mode a plain UNION would
                // fold two equal counts into one row. Example: halves of 5 and 5 give two rows
                // that sum to 10, where UNION would leave a single 5.
                strSql += "UNION ALL";
                strSql += " SELECT ";

                if (countOnly)
                {
                    strSql += " COUNT(*) AS RecordCount ";
                }
                else
                {
                    // Second-half rows report 'All' as their series and model, which matches how
                    // these items are stored in CT_Price. PriceListID again comes from the
                    // parameter, so unpriced options still carry the list id.
                    strSql += " " +
                              "price.PriceListItemID, " +
                              "mdlOpt.PublishSetID, " +
                              "CLng(@priceListID) AS PriceListID, " +
                              "'All' AS SeriesID, " +
                              "'All' AS ModelID, " +
                              "mdlOpt.OptionID, " +
                              "mdlOpt.CatID, " +
                              "price.EffectiveDate, " +
                              "price.Price, " +
                              "price.ModifiedBy, " +
                              "price.ModifiedOn, " +
                              "mdlOpt.AssignLevel, " +
                              "mdlOpt.OptionDescription, " +
                              "mdlOpt.OptionSeqNo, " +
                              "mdlOpt.Source," +
                              "price.DiscountPct," +
                              "price.MarkupPct ";
                }

                // Options not assigned at 'M' appear once per option, and only if at least one
                // model uses them (DISTINCT over CT_ModelOption). They are matched only to price
                // rows whose SeriesID and ModelID are both 'All'.
                strSql += "" +
                          "   FROM " +
                          "   (SELECT  " +
                          "       op.PublishSetID, " +
                          "       op.OptionID, " +
                          "       op.CatID, " +
                          "       op.AssignLevel, " +
                          "       op.Source, " +
                          "       op.OptionDescription, " +
                          "       op.OptionSeqNo " +
                          "   FROM  " +
                          "      (SELECT " +
                          "          opt.PublishSetID, " +
                          "          opt.OptionID, " +
                          "          cProp.CatID, " +
                          "          cProp.ModelSpecific AS AssignLevel, " +
                          "          cProp.Source, " +
                          "          opt.Description AS OptionDescription, " +
                          "          opt.OptSeqNo AS OptionSeqNo " +
                          "       FROM (CT_Option opt INNER JOIN CT_CatProp cProp ON opt.PublishSetID = cProp.PublishSetID AND opt.CatID = cProp.CatID) " +
                          "       WHERE opt.PublishSetID = @publishSetID " +
                          "          AND cProp.PropID = 'Price' " +
                          "          AND cProp.ModelSpecific <> 'M') as op " +
                          "   INNER JOIN  " +
                          "      (SELECT DISTINCT " +
                          "          PublishSetID,  " +
                          "          OptionID " +
                          "       FROM CT_ModelOption  " +
                          "       WHERE PublishSetID = @publishSetID) as mdl " +
                          "   ON mdl.PublishSetID = op.PublishSetID AND mdl.OptionID = op.OptionID " +
                          "   ) AS mdlOpt " +
                          "   LEFT OUTER JOIN " +
                          "   (SELECT " +
                          "       SeriesID, " +
                          "       ModelID, " +
                          "       OptionID, " +
                          "       PriceListItemID, " +
                          "       EffectiveDate, " +
                          "       Price, " +
                          "       ModifiedBy, " +
                          "       ModifiedOn, " +
                          "       DiscountPct, " +
                          "       MarkupPct " +
                          "    FROM CT_Price " +
                          "    WHERE PublishSetID = @publishSetID " +
                          "       AND PriceListID = @priceListID " +
                          "       AND SeriesID = 'All' " +
                          "       AND ModelID = 'All') AS price " +
                          "   ON " +
                          " price.OptionID = mdlOpt.OptionID WHERE 1=1 ";

                // The same filter terms are rebuilt for this half, so both halves are filtered
                // alike and each count reflects the same filters.
                strSql += getFilteredSQL(idFilters, hasPLSP);
            }
            else
            {
                // new implementation
                var selectColumnsExtPrice = string.Concat(priceListSpecificPropNames.Select(p => $", price.[{p}]"));
                // The extension columns are read as x.[name] inside the subquery and as
                // price.[name] outside it. Both lists come from the same names in the same order.
                var selectColumnsExt      = string.Concat(priceListSpecificPropNames.Select(p => $", x.[{p}]"));
                // Example: names Color and Size give selectColumnsExtPrice ", price.[Color],
                // price.[Size]" and selectColumnsExt ", x.[Color], x.[Size]". Each fragment starts
                // with its own comma, so the fragments append straight after the last fixed
                // column.
                strSql = " SELECT ";
                if (countOnly)
                {
                    // Count mode leaves out the extension columns as well, but the price subquery
                    // still joins the extension table.
                    strSql += " COUNT(*) AS RecordCount ";
                }
                else
                {
                    // The extension columns follow MarkupPct in the same position in both halves,
                    // so UNION ALL lines them up by position. They keep the order of
                    // priceListSpecificPropNames.
                    strSql += $" " +
                              "price.PriceListItemID,\r\n" +
                              "mo.PublishSetID,\r\n" +
                              "CLng(@priceListID) AS PriceListID,\r\n" +
                              "mo.SeriesID,\r\n" +
                              "mo.ModelID,\r\n" +
                              "mo.OptionID,\r\n" +
                              "mo.CatID,\r\n" +
                              "price.EffectiveDate,\r\n" +
                              "price.Price,\r\n" +
                              "price.ModifiedBy,\r\n" +
                              "price.ModifiedOn,\r\n" +
                              "mo.AssignLevel,\r\n" +
                              "mo.OptionDescription,\r\n" +
                              "mo.OptionSeqNo,\r\n" +
                              "mo.Source,\r\n" +
                              "price.DiscountPct,\r\n" +
                              "price.MarkupPct\r\n" +
                              $"{selectColumnsExtPrice}";
                }
                // The publish set id is built in as a number, so @priceListID is the only
                // parameter left in this branch.
                strSql += $@"
                  FROM
                     (SELECT
                         opt.PublishSetID,
                         mdlOpt.SeriesID,
                         mdlOpt.ModelID,
                         mdlOpt.OptionID,
                         cProp.CatID,
                         cProp.ModelSpecific AS AssignLevel,
                         cProp.Source,
                         opt.Description AS OptionDescription,
                         opt.OptSeqNo AS OptionSeqNo
                      FROM (CT_Option opt
                         INNER JOIN CT_CatProp cProp ON opt.PublishSetID = cProp.PublishSetID AND opt.CatID = cProp.CatID)
                         INNER JOIN CT_ModelOption mdlOpt ON mdlOpt.PublishSetID = opt.PublishSetID AND mdlOpt.OptionID = opt.OptionID
                      WHERE opt.PublishSetID = {publishSetId}
                         AND cProp.PropID = 'Price'
                         AND cProp.ModelSpecific = 'M'
                     ) AS mo
                  LEFT OUTER JOIN
                     (SELECT
                         p.SeriesID,
                         p.ModelID,
                         p.OptionID,
                         p.PriceListItemID,
                         p.EffectiveDate,
                         p.Price,
                         p.ModifiedBy,
                         p.ModifiedOn,
                         p.DiscountPct,
                         p.MarkupPct
                         {selectColumnsExt}
                      FROM CT_Price p
                           LEFT OUTER JOIN price{publishSetId:0000}_PriceExt x
                           ON x.PriceListID = p.PriceListID AND x.PriceListItemID = p.PriceListItemID
                      WHERE p.PublishSetID = {publishSetId}
                         AND p.PriceListID = @priceListID
                     ) AS price
                        ON  price.SeriesID = mo.SeriesID 
                        AND price.ModelID = mo.ModelID 
                        AND price.OptionID = mo.OptionID
                        WHERE 1=1 ";

                // Filters land after the outer WHERE 1=1, where price.[SeriesID], price.[ModelID]
                // and price.[OptionID] name columns of the price subquery, which selects them from
                // CT_Price p.
                strSql += getFilteredSQL(idFilters, hasPLSP);
                // The leading space keeps UNION ALL apart from the preceding text even when
                // getFilteredSQL returns an empty string.
                strSql += $@" UNION ALL SELECT ";

                if (countOnly)
                {
                    strSql += " COUNT(*) AS RecordCount ";
                }
                else
                {
                    // This list repeats the first half's column order, with the extension columns
                    // last, because UNION ALL pairs columns by position and not by name.
                    strSql += @"
                     price.PriceListItemID,
                     mdlOpt.PublishSetID,
                     CLng(@priceListID) AS PriceListID,
                     'All' AS SeriesID,
                     'All' AS ModelID,
                     mdlOpt.OptionID,
                     mdlOpt.CatID,
                     price.EffectiveDate,
                     price.Price,
                     price.ModifiedBy,
                     price.ModifiedOn,
                     mdlOpt.AssignLevel,
                     mdlOpt.OptionDescription,
                     mdlOpt.OptionSeqNo,
                     mdlOpt.Source,
                     price.DiscountPct,
                     price.MarkupPct
                     " + selectColumnsExtPrice;
                }


                // As in the first half, the extension table is left joined inside the price
                // subquery, so a CT_Price row without an extension row still matches and its
                // extension columns are NULL. Example: publish set 12 gives price0012_PriceExt.
                // This subquery also keeps only 'All'/'All' rows, so they join on OptionID alone.
                strSql += $@"
                  FROM
                     (SELECT 
                         op.PublishSetID,
                         op.OptionID,
                         op.CatID,
                         op.AssignLevel,
                         op.Source,
                         op.OptionDescription,
                         op.OptionSeqNo
                     FROM 
                        (SELECT
                            opt.PublishSetID,
                            opt.OptionID,
                            cProp.CatID,
                            cProp.ModelSpecific AS AssignLevel,
                            cProp.Source,
                            opt.Description AS OptionDescription,
                            opt.OptSeqNo AS OptionSeqNo
                         FROM (CT_Option opt INNER JOIN CT_CatProp cProp ON opt.PublishSetID = cProp.PublishSetID AND opt.CatID = cProp.CatID)
                         WHERE opt.PublishSetID = {publishSetId}
                            AND cProp.PropID = 'Price'
                            AND cProp.ModelSpecific <> 'M'
                        ) as op
                     INNER JOIN 
                        (SELECT DISTINCT
                            PublishSetID, 
                            OptionID
                         FROM CT_ModelOption 
                         WHERE PublishSetID = {publishSetId}
                        ) as mdl
                     ON mdl.PublishSetID = op.PublishSetID AND mdl.OptionID = op.OptionID
                     ) AS mdlOpt
                  LEFT OUTER JOIN
                     (SELECT
                         p.SeriesID,
                         p.ModelID,
                         p.OptionID,
                         p.PriceListItemID,
                         p.EffectiveDate,
                         p.Price,
                         p.ModifiedBy,
                         p.ModifiedOn,
                         p.DiscountPct,
                         p.MarkupPct
                         {selectColumnsExt}
                      FROM CT_Price p
                           LEFT OUTER JOIN price{publishSetId:0000}_PriceExt x
                           ON x.PriceListID = p.PriceListID AND x.PriceListItemID = p.PriceListItemID
                      WHERE p.PublishSetID = {publishSetId}
                         AND p.PriceListID = @priceListID
                         AND p.SeriesID = 'All'
                         AND p.ModelID = 'All'
                     ) AS price
                     ON  price.OptionID = mdlOpt.OptionID
                     WHERE 1=1 ";
                // The same terms are appended to this half, so a filter never applies to only one
                // side of the UNION ALL.
                strSql += getFilteredSQL(idFilters, hasPLSP);
            }
            // The replace is case-sensitive. Only "@publishSetID" becomes the number, so the
            // caller binds just @priceListID. Example: publishSetId 12 turns "opt.PublishSetID =
            // @publishSetID" into "opt.PublishSetID = 12".
            return strSql.Replace("@publishSetID", publishSetId.ToString());
        }

        /// <summary>
        /// Turns filters into AND terms in the order given. A null filter, an empty field name or
        /// value, and any field name containing '[' or ']' are skipped, since the name is wrapped
        /// in brackets as is.
        /// </summary>
        private static string getFilteredSQL(TableViewFilter[] idFilters, bool hasPLSP)
        {
            string strSql = string.Empty;
            // With a null array the result is an empty string, and the caller's WHERE 1=1 stands
            // alone.
            if (idFilters != null)
            {
                foreach (TableViewFilter filter in idFilters)
                {
                    // A null entry is passed over, and the rest of the array is still processed.
                    if (filter != null)
                    {
                        string fieldName = filter.FieldName,
                               val       = filter.ValueText;
                        // Example: FieldName CatID with ValueText C1 passes. FieldName "Cat]", or
                        // any empty ValueText, leaves that filter out entirely, so a rejected
                        // filter widens the result rather than emptying it.
                        if (!string.IsNullOrEmpty(fieldName) && !string.IsNullOrEmpty(val) && fieldName.IndexOfAny(new[] { '[', ']' }) < 0)
                        {
                            // Doubling single quotes keeps the value inside its string literal:
                            // O'Neil becomes 'O''Neil'.
                            val = val.Replace("'", "''");
                            // Example: ModelID becomes [ModelID], and with its prefix
                            // price.[ModelID].
                            string column = "[" + fieldName + "]";
                            // A series or model filter also matches 'All', so option-level rows
                            // stay in the grid. Example: ModelID = X gives " AND (price.[ModelID]
                            // = 'X' OR price.[ModelID] = 'All') " in the extended branch.
                            if (fieldName == "SeriesID" || fieldName == "ModelID")
                            {
                                strSql = strSql + " AND (" + getFilteredSQLPrefix(fieldName, hasPLSP) + column + " = '" + val + "' OR " +
                                         getFilteredSQLPrefix(fieldName, hasPLSP) + column + " = 'All') ";
                            }
                            else
                            {
                                // Example: CatID = C1 gives " AND [CatID] = 'C1' " with no prefix.
                                // OptionID gets the price. prefix but no 'All' alternative, so an
                                // option filter matches that option only. Each term starts and
                                // ends with a space, so terms can follow one another directly.
                                strSql = strSql + " AND " + getFilteredSQLPrefix(fieldName, hasPLSP) + column + " = '" + val + "' ";
                            }
                        }
                    }
                }
            }
            return strSql;
        }

        /// <summary>
        /// Only SeriesID, ModelID and OptionID get a table prefix. Any other field name is left
        /// unqualified and must resolve on its own in the outer query.
        /// </summary>
        private static string getFilteredSQLPrefix(string fieldName, bool hasPLSP)
        {
            if (hasPLSP)
            {
                // SeriesID, ModelID and OptionID map to the price. prefix, which names the price
                // subquery in the outer query of either branch of GetPriceListItemsSQL.
                switch (fieldName)
                {
                    case "SeriesID":
                    case "ModelID":
                    case "OptionID":
                        return "price.";
                    default:
                        return string.Empty;
                }
            }
            else
            {
                switch (fieldName)
                {
                    case "SeriesID":
                    case "ModelID":
                    case "OptionID":
                        return "price.";
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Unlike CopyPriceListItems, the caller binds PriceListItemID here. Together with the list
        /// id it is the key that InsertPriceListProps uses for the item's extension row.
        /// </summary>
        public static string InsertPriceListItem()
        {
            return "INSERT INTO CT_Price ( " +
                   "   PriceListItemID, " +
                   "   PublishSetID, " +
                   "   PriceListID, " +
                   "   SeriesID, " +
                   "   ModelID, " +
                   "   OptionID, " +
                   "   CatID, " +
                   "   EffectiveDate, " +
                   "   Price, " +
                   "   ModifiedBy, " +
                   "   ModifiedOn, " +
                   "   DiscountPct, " +
                   "   MarkupPct" +
                   ") VALUES (" +
                   "   @priceListItemId, " +
                   "   @publishSetId, " +
                   "   @priceListId, " +
                   "   @seriesId, " +
                   "   @modelId, " +
                   "   @optionId, " +
                   "   @catId, " +
                   "   @effectiveDate, " +
                   "   @price, " +
                   "   @modifiedBy, " +
                   "   @modifiedOn, " +
                   "   @discountPct, " +
                   "   @markupPct" +
                   ")";
        }

        public static string UpdatePriceListItem()
        {
            // The item is found by PriceListItemID and PublishSetID. PriceListID, SeriesID,
            // ModelID and OptionID are overwritten too, so an update can move the item to another
            // list, model or option.
            return "UPDATE CT_Price SET " +
                   "   PublishSetID = @publishSetId, " +
                   "   PriceListID = @priceListId, " +
                   "   SeriesID = @seriesId, " +
                   "   ModelID = @modelId, " +
                   "   OptionID = @optionId, " +
                   "   CatID = @catId, " +
                   "   EffectiveDate = @effectiveDate, " +
                   "   Price = @price, " +
                   "   ModifiedBy = @modifiedBy, " +
                   "   ModifiedOn = @modifiedOn, " +
                   "   DiscountPct = @discountPct, " +
                   "   MarkupPct = @markupPct " +
                   "WHERE PriceListItemID = @priceListItemId " +
                   "    AND PublishSetID = @publishSetId";
        }

        public static string DeletePriceListItem()
        {
            // Only the CT_Price row is removed. The item's extension row goes through
            // DeletePriceListProps, which needs the list id as well.
            return "DELETE FROM CT_Price WHERE PriceListItemID = @priceListItemId AND PublishSetID = @publishSetId";
        }

        /// <summary>
        /// Copies every item of the source list into the new list. ModifiedOn and ModifiedBy take
        /// the bound values, and the other listed columns are copied as they are. PriceListItemID
        /// is not listed, so the insert leaves it to the table.
        /// </summary>
        public static string CopyPriceListItems()
        {
            // Bind @newPriceListId, @modifiedOn, @modifiedBy, @publishSetId and @srcPriceListId.
            // PublishSetID is copied from source rows that are already limited to @publishSetId,
            // so the copies stay in the same publish set. Copying into the same list id as the
            // source would duplicate every row of that list.
            return "INSERT INTO CT_Price( " + NewLine +
                   "\t   PublishSetID " + NewLine +
                   "\t   ,PriceListID " + NewLine +
                   "    ,SeriesID " + NewLine +
                   "    ,ModelID " + NewLine +
                   "    ,OptionID " + NewLine +
                   "    ,EffectiveDate " + NewLine +
                   "    ,Price " + NewLine +
                   "    ,CatID " + NewLine +
                   "    ,ModifiedOn " + NewLine +
                   "    ,ModifiedBy " + NewLine +
                   "    ,DiscountPct " + NewLine +
                   "    ,MarkupPct) " + NewLine +
                   "SELECT  " + NewLine +
                   "    PublishSetID " + NewLine +
                   "\t   ,@newPriceListId " + NewLine +
                   "    ,SeriesID " + NewLine +
                   "    ,ModelID " + NewLine +
                   "    ,OptionID " + NewLine +
                   "    ,EffectiveDate " + NewLine +
                   "    ,Price " + NewLine +
                   "    ,CatID " + NewLine +
                   "    ,@modifiedOn " + NewLine +
                   "    ,@modifiedBy " + NewLine +
                   "    ,DiscountPct " + NewLine +
                   "    ,MarkupPct " + NewLine +
                   "FROM CT_Price WHERE PublishSetId = @publishSetId AND PriceListID = @srcPriceListId";
        }

        /// <summary>
        /// Run after CopyPriceListItems. Destination items are found by SeriesID, ModelID, OptionID
        /// and EffectiveDate, and each match gets the source item's extension values. More than one
        /// destination row with the same four values gives more than one insert per source row. The
        /// table name pads the id: publish set 7 gives price0007_PriceExt.
        /// </summary>
        public static string CopyPriceListProps(int publishSetId, int srcPriceListId, int dstPriceListId,
                                                List<string> priceListPropIds)
        {
            // All ids are built in as numbers and the names are bracketed, so nothing is left to
            // bind. x_src is limited to the source list because the extension key pairs item with
            // list. The inner join drops source items that have no extension row, so their copies
            // get none. The parentheses around the joins follow the Access form for more than one
            // join. Example: Color and Size give the column list [Color], [Size] and the select
            // list x_src.[Color], x_src.[Size], in the same order.
            return $@"
INSERT INTO price{publishSetId:0000}_PriceExt
       (PriceListID, PriceListItemID, {DelimitedString.Build(priceListPropIds.Select(p => $"[{p}]"))})
SELECT {dstPriceListId} AS [dstPriceListID], p_dst.PriceListItemID AS [dstPriceListItemID], {DelimitedString.Build(priceListPropIds.Select(p => $"x_src.[{p}]"))}
FROM   ( ( CT_Price p_src
       INNER JOIN price{publishSetId:0000}_PriceExt x_src
          ON p_src.PriceListItemID = x_src.PriceListItemID )
       INNER JOIN CT_Price p_dst
          ON p_src.SeriesID = p_dst.SeriesID AND p_src.ModelID = p_dst.ModelID AND p_src.OptionID = p_dst.OptionID AND p_src.EffectiveDate = p_dst.EffectiveDate )
WHERE  p_src.PublishSetID = {publishSetId}
  AND  p_dst.PublishSetID = {publishSetId}
  AND  p_src.PriceListID = {srcPriceListId}
  AND  x_src.PriceListID = {srcPriceListId}
  AND  p_dst.PriceListID = {dstPriceListId}";
        }

        public static string InsertPriceListProps(int publishSetId, List<string> propNames)
        {
            // Example: publish set 4 with Color and Size gives "INSERT INTO price0004_PriceExt
            // (PriceListItemID, PriceListID, [Color], [Size]) VALUES (@priceListItemId,
            // @priceListId, @prop0, @prop1)". The @prop numbers follow the order of propNames.
            // With no names, only the two key columns are inserted.
            return string.Format("INSERT INTO price{0:0000}_PriceExt (" +
                   "    PriceListItemID, " +
                   "    PriceListID{1}" +
                   "    ) VALUES (" +
                   "    @priceListItemId, " +
                   "    @priceListId{2}" +
                   ")",
                   publishSetId,
                   string.Concat(propNames.Select(p => $", [{p}]")),
                   string.Concat(propNames.Select((p, i) => string.Format(", @prop{0}", i))));
        }

        public static string UpdatePriceListProps(int publishSetId, List<string> propNames)
        {
            // Example: Color and Size give "[Color] = @prop0" and "[Size] = @prop1", numbered by
            // position as in InsertPriceListProps. The SET text is joined into the format string
            // before string.Format runs, so {0} there is the only placeholder filled, with the
            // padded publish set id.
            return string.Format("UPDATE price{0:0000}_PriceExt SET " +
                   DelimitedString.Build(propNames.Select((p, i) => string.Format("[{0}] = @prop{1}", p, i))) +
                   " WHERE PriceListItemID = @priceListItemId " +
                   " AND   PriceListID = @priceListId",
                   publishSetId);
        }

        public static string DeletePriceListProps(int publishSetId)
        {
            // Removes one item's extension row. Both key columns are needed because the table's
            // primary key is list plus item.
            return string.Format("DELETE FROM price{0:0000}_PriceExt WHERE PriceListItemID = @priceListItemId AND PriceListID = @priceListId",
                                 publishSetId);
        }

        public static string GetActualEffectivePrice()
        {
            // The result is the item with the latest EffectiveDate not after @asOfDate. Example:
            // rows effective on days 1, 10 and 20 with @asOfDate on day 15 drop day 20, and the
            // DESC ordering puts day 10 first for TOP 1. Category data comes from the option's
            // category row with PropID 'Price', so an option whose category lacks one gives no
            // row.
            return "SELECT TOP 1 " + NewLine +
                   "    prc.PriceListItemID, " + NewLine +
                   "    optCat.PublishSetID, " + NewLine +
                   "    prc.PriceListID, " + NewLine +
                   "    prc.SeriesID, " + NewLine +
                   "    prc.ModelID, " + NewLine +
                   "    optCat.OptionID, " + NewLine +
                   "    optCat.CatID, " + NewLine +
                   "    prc.EffectiveDate, " + NewLine +
                   "    prc.Price, " + NewLine +
                   "    prc.ModifiedBy, " + NewLine +
                   "    prc.ModifiedOn, " + NewLine +
                   "    optCat.AssignLevel, " + NewLine +
                   "    optCat.OptionDescription, " + NewLine +
                   "    optCat.OptionSeqNo, " + NewLine +
                   "    optCat.Source, " + NewLine +
                   "    prc.DiscountPct, " + NewLine +
                   "    prc.MarkupPct " + NewLine +
                   "FROM CT_Price prc " + NewLine +
                   "\t   INNER JOIN (SELECT" + NewLine +
                   "                    opt.PublishSetID, " + NewLine +
                   "                    opt.OptionID, " + NewLine +
                   "                    cProp.CatID, " + NewLine +
                   "                    cProp.ModelSpecific AS AssignLevel, " + NewLine +
                   "                    opt.Description AS OptionDescription, " + NewLine +
                   "                    opt.OptSeqNo AS OptionSeqNo, " + NewLine +
                   "                    cProp.Source " + NewLine +
                   "                        FROM CT_Option opt\t\t  " + NewLine +
                   "\t                           INNER JOIN CT_CatProp cProp " + NewLine +
                   "\t\t                            ON (cProp.PublishSetID = opt.PublishSetID " + NewLine +
                   "                                    AND cProp.CatID = opt.CatID " + NewLine +
                   "\t\t                                AND cProp.PropID = 'Price')" + NewLine +
                   "                        WHERE opt.OptionID = @optionId " + NewLine +
                   "\t\t\t                     AND opt.PublishSetID = @publishSetId) AS optCat" + NewLine +
                   "        ON optCat.OptionID = prc.OptionId " + NewLine +
                   "WHERE prc.PublishSetID = @publishSetId " + NewLine +
                   "    AND prc.PriceListID = @priceListId " + NewLine +
                   "    AND prc.ModelID = @modelId " + NewLine +
                   "    AND prc.OptionID = @optionId " + NewLine +
                   "\t   AND prc.EffectiveDate <= @asOfDate " + NewLine +
                   "ORDER BY prc.EffectiveDate DESC";
        }

        /// <summary>
        /// Counts rows sharing the full item key, including EffectiveDate, so the caller can see
        /// whether an item with that key already exists.
        /// </summary>
        public static string GetPriceListItemRecordCount()
        {
            // Returns a single number, and zero means no item holds that key yet.
            return "SELECT COUNT(*) " + NewLine +
                   "FROM CT_Price prc " + NewLine +
                   "WHERE prc.PublishSetID = @publishSetId " + NewLine +
                   "    AND prc.PriceListID = @priceListId " + NewLine +
                   "    AND prc.SeriesID = @seriesId " + NewLine +
                   "    AND prc.ModelID = @modelId " + NewLine +
                   "    AND prc.OptionID = @optionId " + NewLine +
                   "\t   AND prc.EffectiveDate = @effectiveDate ";
        }

        /// <summary>
        /// Placeholder row for a model and option with no price: the option and category data are
        /// filled in, the price columns are NULL and PriceListID comes from the parameter. No row
        /// comes back unless the model uses the option.
        /// </summary>
        public static string GetVirtualEffectivePrice()
        {
            // The columns have the same names and order as GetActualEffectivePrice, so the two
            // results have one shape. SeriesID and ModelID come from CT_ModelOption, which gives
            // the model's own series and model rather than 'All'. CLng(@priceListId) returns the
            // list id as a Long even though no price row exists.
            return "SELECT " + NewLine +
                   "\t    NULL AS PriceListItemID, " + NewLine +
                   "\t    optCat.PublishSetID, " + NewLine +
                   "\t    CLng(@priceListId) AS PriceListID, " + NewLine +
                   "     mdlOpt.SeriesID, " + NewLine +
                   "\t    mdlOpt.ModelID, " + NewLine +
                   "     optCat.OptionID, " + NewLine +
                   "     optCat.CatID, " + NewLine +
                   "\t    NULL AS EffectiveDate, " + NewLine +
                   "\t    NULL AS Price, " + NewLine +
                   "\t    NULL AS ModifiedBy, " + NewLine +
                   "\t    NULL AS ModifiedOn, " + NewLine +
                   "     optCat.AssignLevel, " + NewLine +
                   "     optCat.OptionDescription, " + NewLine +
                   "     optCat.OptionSeqNo, " + NewLine +
                   "     optCat.Source, " + NewLine +
                   "     NULL AS DiscountPct, " + NewLine +
                   "     NULL AS MarkupPct " + NewLine +
                   "FROM CT_ModelOption mdlOpt " + NewLine +
                   "    INNER JOIN (SELECT " + NewLine +
                   "                              opt.PublishSetID, " + NewLine +
                   "                              opt.OptionID, " + NewLine +
                   "                              cProp.CatID, " + NewLine +
                   "                              cProp.ModelSpecific AS AssignLevel, " + NewLine +
                   "                              opt.Description AS OptionDescription, " + NewLine +
                   "                              opt.OptSeqNo AS OptionSeqNo, " + NewLine +
                   "                              cProp.Source " + NewLine +
                   "                          FROM CT_Option opt " + NewLine +
                   "                              INNER JOIN CT_CatProp cProp " + NewLine +
                   "                                  ON (cProp.PublishSetID = opt.PublishSetID " + NewLine +
                   "                                      AND cProp.CatID = opt.CatID " + NewLine +
                   "                                      AND cProp.PropID = 'Price') " + NewLine +
                   "                          WHERE opt.OptionID = @optionId " + NewLine +
                   "                              AND opt.PublishSetID = @publishSetId) AS optCat " + NewLine +
                   "        ON optCat.OptionID = mdlOpt.OptionId " + NewLine +
                   "WHERE mdlOpt.PublishSetID = @publishSetId " + NewLine +
                   "    AND mdlOpt.ModelID = @modelId " + NewLine +
                   "    AND mdlOpt.OptionID = @optionId";
        }

        public static string GetModelDescription()
        {
            // Reads one model's description by publish set and model id. An unknown model id gives
            // no row.
            return "SELECT " + NewLine +
                   "    Description " + NewLine +
                   "FROM CT_Model " + NewLine +
                   "WHERE PublishSetID = @publishSetId " + NewLine +
                   "    AND ModelID = @modelId";
        }

        /// <summary>
        /// A null list throws on Count. An empty list returns the plain CT_Price select. Otherwise
        /// extension columns are appended through a left join, so items without an extension row
        /// still come back, with null values.
        /// </summary>
        internal static string GetActualPriceListItems(int publishSetId, List<string> priceListSpecificPropNames)
        {
            // Nothing is replaced in this text, so the caller binds both @publishSetID and
            // @priceListID. publishSetId is used only to name the extension table.
            if (priceListSpecificPropNames.Count == 0)
                return "SELECT " + NewLine +
                       "    PriceListItemID, " + NewLine +
                       "    PublishSetID, " + NewLine +
                       "    PriceListID, " + NewLine +
                       "    SeriesID, " + NewLine +
                       "    ModelID, " + NewLine +
                       "    OptionID, " + NewLine +
                       "    CatID, " + NewLine +
                       "    EffectiveDate, " + NewLine +
                       "    Price, " + NewLine +
                       "    ModifiedBy, " + NewLine +
                       "    ModifiedOn, " + NewLine +
                       "    DiscountPct, " + NewLine +
                       "    MarkupPct " + NewLine +
                       "FROM CT_Price " + NewLine +
                       "WHERE PublishSetID = @publishSetID " + NewLine +
                       "    AND PriceListID = @priceListID";

            // Example: publish set 5 with Color gives "LEFT OUTER JOIN price0005_PriceExt x" and
            // ", x.[Color]" after p.MarkupPct. The names go in as a format argument, so they are
            // copied into the text as they stand.
            return string.Format(@"SELECT
    p.PriceListItemID,
    p.PublishSetID,
    p.PriceListID,
    p.SeriesID,
    p.ModelID,
    p.OptionID,
    p.CatID,
    p.EffectiveDate,
    p.Price,
    p.ModifiedBy,
    p.ModifiedOn,
    p.DiscountPct,
    p.MarkupPct
    {1}
FROM CT_Price p
     LEFT OUTER JOIN price{0:0000}_PriceExt x
     ON x.PriceListID = p.PriceListID AND x.PriceListItemID = p.PriceListItemID
WHERE p.PublishSetID = @publishSetID
    AND p.PriceListID = @priceListID", publishSetId, string.Concat(priceListSpecificPropNames.Select(p => $", x.[{p}]")));
        }

        /// <summary>
        /// A property counts as list-specific if the property itself is at level 'P' or any
        /// category assigns it 'P'. The left join keeps properties with no category rows.
        /// </summary>
        internal static string GetAllPriceListSpecificPropNames()
        {
            // A property at level 'P' is found through CT_Property.AssignLevel, and a
            // category-level 'P' through CT_CatProp.ModelSpecific. The ORDER BY on PropSeqNo and
            // then PropID gives the names a stable order.
            return @"
SELECT p.PropID
FROM   CT_Property p
       LEFT OUTER JOIN CT_CatProp cp
         ON  p.PublishSetID = cp.PublishSetID
         AND p.PropID = cp.PropID
WHERE p.PublishSetID = @publishSetID
  AND ( p.AssignLevel = 'P' OR cp.ModelSpecific = 'P' )
ORDER BY p.PropSeqNo, p.PropID";
        }

        /// <summary>
        /// DISTINCT collapses a property assigned 'P' in several categories into one row.
        /// </summary>
        internal static string GetAssignedPriceListSpecificProps()
        {
            // Unlike GetAllPriceListSpecificPropNames, a property that is 'P' only at property
            // level is not returned here, since the inner join and filter require a CT_CatProp row
            // set to 'P'. Label, type data, format and sequence number come along with each
            // property.
            return @"
SELECT DISTINCT
      cp.PropID, p.PropLabel, p.TypeData, p.Format, p.PropSeqNo
FROM  CT_CatProp cp
      INNER JOIN CT_Property p
         ON  p.PublishSetID = cp.PublishSetID
         AND p.PropID = cp.PropID
WHERE cp.PublishSetID = @publishSetID
  AND cp.ModelSpecific = 'P'
ORDER BY p.PropSeqNo, cp.PropID";
        }

        /// <summary>
        /// A non-zero result means the property is 'P' at property level, not only through
        /// categories.
        /// </summary>
        internal static string CountPriceListPropDefault()
        {
            return @"
SELECT COUNT(*)
FROM CT_Property
WHERE  PublishSetID = @publishSetID
  AND  PropID = @propID
  AND  AssignLevel = 'P'";
        }

        internal static string GetPriceListCatsForProp()
        {
            // Lists the categories that assign the property 'P'. Together with
            // CountPriceListPropDefault this shows whether the property is list-specific for any
            // reason.
            return @"
SELECT CatID
FROM CT_CatProp
WHERE  PublishSetID = @publishSetID
   AND PropID = @propID
   AND ModelSpecific = 'P'";
        }

        internal static string GetPriceListPropsForCat()
        {
            // The reverse lookup of GetPriceListCatsForProp: the properties that one category
            // assigns 'P'.
            return @"
SELECT PropID
FROM CT_CatProp
WHERE  PublishSetID = @publishSetID
   AND CatID = @catID
   AND ModelSpecific = 'P'";
        }

        /// <summary>
        /// Sets only the named columns to NULL for items in the category and keeps the rows. Run
        /// DeleteEmptyPriceListPropRows afterwards to drop rows left with no values.
        /// </summary>
        internal static string ClearPriceListPropDataForCategory(string tableName, IEnumerable<string> propNames)
        {
            // Example: Color and Size give "x.[Color] = NULL, x.[Size] = NULL".
            var clearList = string.Join(", ", propNames.Select(propName => $"x.[{propName}] = NULL"));
            // The Access form of UPDATE puts the join between UPDATE and SET. The category is read
            // from CT_Price because extension rows hold only list and item ids. tableName is
            // bracketed as given.
            return $@"
UPDATE [{tableName}] x
INNER JOIN CT_Price p ON x.PriceListID = p.PriceListID AND x.PriceListItemID = p.PriceListItemID
SET {clearList}
WHERE p.PublishSetID = @publishSetID
AND p.CatID = @catID";
        }

        /// <summary>
        /// Deletes rows where every named column is NULL. With no names there is no condition, so
        /// every row of the table is deleted.
        /// </summary>
        internal static string DeleteEmptyPriceListPropRows(string tableName, IEnumerable<string> propNames)
        {
            // Example: Color and Size give "[Color] IS NULL AND [Size] IS NULL". The delete covers
            // the whole table, not one category, so rows left empty by earlier clears are removed
            // too.
            var whereClause = string.Join(" AND ", propNames.Select(propName => $"[{propName}] IS NULL"));
            return string.IsNullOrEmpty(whereClause)
                ? $@"DELETE FROM [{tableName}]"
                : $@"DELETE FROM [{tableName}] WHERE {whereClause}";
        }

        /// <summary>
        /// Each row is keyed by list and item, and every property column is a nullable
        /// nvarchar(250). Each column fragment ends in a comma before the constraint, so the text
        /// also holds together with no property names.
        /// </summary>
        public static string GetDDL_CreatePriceListPropTable(string tableName, IEnumerable<string> propNames)
        {
            // Example: table price0003_PriceExt with Color gives a "[Color] nvarchar(250) NULL,"
            // line and the constraint pk_price0003_PriceExt. The table name is used both for the
            // table and inside the constraint name.
            return $@"
CREATE TABLE [{tableName}] (
   [PriceListID] int NOT NULL,
   [PriceListItemID] uniqueidentifier NOT NULL,
   {string.Concat(propNames.Select(p => $"[{p}] nvarchar(250) NULL,"))}
   CONSTRAINT [pk_{tableName}] PRIMARY KEY ([PriceListID], [PriceListItemID])
)";
        }

        public static string GetDDL_AddPriceListPropColumn(string tableName, string columnName)
        {
            // The new column is nullable, so existing extension rows hold NULL in it and the
            // table's key is unchanged.
            return $"ALTER TABLE [{tableName}] ADD COLUMN [{columnName}] nvarchar(250) NULL";
        }

        public static string GetPriceListItemsForCat()
        {
            // Returns only item ids, across every list of the publish set, for items whose CatID
            // matches @catID.
            return @"SELECT PriceListItemID
FROM CT_Price
WHERE  PublishSetID = @publishSetID
   AND CatID = @catID";
        }

        /// <summary>
        /// Model-level items are stored with real SeriesID and ModelID values. Rows with only one
        /// of the two set to 'All' match neither this count nor the 'S' count.
        /// </summary>
        public static string GetPriceListItemCountForCatAndAssignLevelM()
        {
            return @"SELECT COUNT(*)
FROM CT_Price
WHERE  PublishSetID = @publishSetID
   AND CatID = @catID
   AND SeriesID <> 'All'
   AND ModelID <> 'All'";
        }

        /// <summary>
        /// Items at the other levels are stored with both SeriesID and ModelID set to 'All'.
        /// </summary>
        public static string GetPriceListItemCountForCatAndAssignLevelS()
        {
            return @"SELECT COUNT(*)
FROM CT_Price
WHERE  PublishSetID = @publishSetID
   AND CatID = @catID
   AND SeriesID = 'All'
   AND ModelID = 'All'";
        }

        public static string RemovePriceListItemsForCatAndAssignLevelM()
        {
            // Deletes exactly the rows that GetPriceListItemCountForCatAndAssignLevelM counts, so
            // that count tells how many rows this removes. The items' extension rows are not
            // touched here.
            return @"DELETE
FROM CT_Price
WHERE  PublishSetID = @publishSetID
   AND CatID = @catID
   AND SeriesID <> 'All'
   AND ModelID <> 'All'";
        }

        public static string RemovePriceListItemsForCatAndAssignLevelS()
        {
            // Deletes exactly the rows that GetPriceListItemCountForCatAndAssignLevelS counts. The
            // items' extension rows are not touched here.
            return @"DELETE
FROM CT_Price
WHERE  PublishSetID = @publishSetID
   AND CatID = @catID
   AND SeriesID = 'All'
   AND ModelID = 'All'";
        }

        /// <summary>
        /// Removes per-model rows for categories whose Price property is at level 'S', where only
        /// 'All'/'All' rows belong.
        /// </summary>
        public static string RemovePriceListItemsInvalidForAssignLevelS()
        {
            // The categories come from this publish set's CT_CatProp rows whose Price property is
            // 'S'. A row with only one of SeriesID and ModelID set to 'All' fails the two <> 'All'
            // tests and is kept.
            return @"DELETE
FROM CT_Price
WHERE PriceListItemID IN 
   (SELECT PriceListItemID
    FROM CT_Price
    WHERE CatID IN
       (SELECT CatID
        FROM CT_CatProp
         WHERE ModelSpecific = 'S'
            AND PropID = 'Price'
            AND PublishSetID = @publishSetID)
       AND SeriesID <> 'All'
       AND ModelID <> 'All'
       AND PublishSetID = @publishSetID)";
        }

        /// <summary>
        /// Removes 'All'/'All' rows for categories whose Price property is model-specific, where
        /// only per-model rows belong.
        /// </summary>
        public static string RemovePriceListItemsInvalidForAssignLevelM()
        {
            // A row is removed only when both SeriesID and ModelID are 'All', so a row with just
            // one 'All' stays. Categories whose Price level is neither 'M' nor 'S' are touched by
            // neither this statement nor RemovePriceListItemsInvalidForAssignLevelS.
            return @"DELETE
FROM CT_Price
WHERE PriceListItemID IN 
   (SELECT PriceListItemID
    FROM CT_Price
    WHERE CatID IN 
      (SELECT CatID
       FROM CT_CatProp
       WHERE ModelSpecific = 'M'
         AND PropID = 'Price'
         AND PublishSetID = @publishSetID)
       AND SeriesID = 'All'
       AND ModelID = 'All'
       AND PublishSetID = @publishSetID)";
        }
    }
}
