using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Renlerio.Common.Utility;
using Renlerio.MPC.WinApps.Common.Configuration;
using Renlerio.MPC.WinApps.Common.Data;
using Renlerio.Core.Utility;

namespace Renlerio.TableDesigner.Support.PriceList.Providers
{
    internal static class SqlPriceListGenerator
    {
        /// <summary>
        /// Takes one value, the publish set id, and returns that set's DefaultPriceList column from
        /// CT_PublishSetInfo.
        /// </summary>
        public static string GetGlobalDefaultPriceListId()
        {
            return @"SELECT     DefaultPriceList FROM CT_PublishSetInfo WHERE PublishSetID = ? /*@publishSetId*/";
        }

        /// <summary>
        /// Binding order is publishSetId, then priceListId.
        /// </summary>
        public static string GetGlobalPriceListName()
        {
            return @"SELECT     Name FROM CT_PriceListMaster WHERE PublishSetID = ? /*@publishSetId*/     AND PriceListID = ? /*@priceListId*/";
        }

        /// <summary>
        /// Lists every price list of a publish set with a 0/1 HasAssociatedOption flag, which is 1
        /// when CT_Price holds any row for the given model and option on that list.
        /// </summary>
        public static string GetPriceListOptionAssociations()
        {
            // Four markers in order: modelId, optionId, publishSetId inside the subquery, then
            // publishSetId again for the outer WHERE. With model and option fixed, the DISTINCT
            // subquery yields at most one row per list, so the LEFT JOIN never repeats a master
            // row even when several effective dates exist.
            return @"SELECT " + "\r\n" +
                   @"    plm.PublishSetId  " + "\r\n" +
                   @"    ,plm.PriceListId  " + "\r\n" +
                   @"    ,Name  " + "\r\n" +
                   @"    ,HostPriceListID  " + "\r\n" +
                   @"    ,Description  " + "\r\n" +
                   @"    ,plm.EffectiveDate  " + "\r\n" +
                   @"    ,ExpirationDate  " + "\r\n" +
                   @"    ,Behavior  " + "\r\n" +
                   @"    ,IsEnabled " + "\r\n" +
                   @"    ,Format " + "\r\n" +
                   @"    ,FormatDescriptor " + "\r\n" +
                   @"    ,(CASE WHEN prc.OptionID IS NULL THEN 0 ELSE 1 END) AS HasAssociatedOption " + "\r\n" +
                   @"FROM CT_PriceListMaster plm " + "\r\n" +
                   @"	LEFT OUTER JOIN (SELECT DISTINCT PriceListID, ModelID, OptionID FROM CT_Price WHERE ModelID = ? /*@modelId*/ AND OptionID = ? /*@optionId*/ AND PublishSetID = ? /*@publishSetId*/) prc " + "\r\n" +
                   @"		ON plm.PriceListID = prc.PriceListID " + "\r\n" +
                   @"WHERE plm.PublishSetID = ? /*@publishSetId*/  " + "\r\n" +
                   @"ORDER BY plm.PriceListID";

        }

        /// <summary>
        /// Binding order is the new default list id first, then publishSetId.
        /// </summary>
        public static string UpdateDefaultPriceList()
        {
            return @"UPDATE CT_PublishSetInfo SET DefaultPriceList = ? /*@defaultPriceListId*/ WHERE PublishSetID = ? /*@publishSetId*/";
        }

        public static string RemoveListFromDefaults()
        {
            // Three UPDATE statements sent as one batch, separated only by line breaks, that clear
            // a list from the model, series and publish-set defaults. The six markers alternate
            // publishSetId, priceListId, so each pair is bound three times.
            return @"UPDATE CT_Model " + "\r\n" +
                   @"SET DefaultPriceList = NULL " + "\r\n" +
                   @"WHERE PublishSetID = ? /*@publishSetId*/ " + "\r\n" +
                   @"    AND DefaultPriceList = ? /*@priceListId*/ " + "\r\n" +
                   @"" + "\r\n" +
                   @"UPDATE CT_Series " + "\r\n" +
                   @"SET DefaultPriceList = NULL " + "\r\n" +
                   @"WHERE PublishSetID = ? /*@publishSetId*/ " + "\r\n" +
                   @"    AND DefaultPriceList = ? /*@priceListId*/ " + "\r\n" +
                   @"" + "\r\n" +
                   @"UPDATE CT_PublishSetInfo " + "\r\n" +
                   @"SET DefaultPriceList = NULL " + "\r\n" +
                   @"WHERE PublishSetID = ? /*@publishSetId*/ " + "\r\n" +
                   @"    AND DefaultPriceList = ? /*@priceListId*/";
        }

        /// <summary>
        /// When name is true the filter AND [Name] = ? is spliced in, giving two markers
        /// (publishSetId, name). When it is false only publishSetId is bound and every list of the
        /// set is returned.
        /// </summary>
        public static string GetPriceListMaster(bool name)
        {
            return string.Format("SELECT PublishSetId,  PriceListId, Name, HostPriceListID, Description, EffectiveDate, ExpirationDate, Behavior, IsEnabled, Format, FormatDescriptor, BaseCurrency, DiscountPct, MarkupPct FROM dbo.CT_PriceListMaster WHERE PublishSetID = ? /*@publishSetId*/{0} ORDER BY PriceListID", name ? " AND [Name] = ? /*@name*/" : string.Empty);
        }

        public static string InsertPriceList()
        {
            // The thirteen markers follow the column list order. PriceListID is absent, so the
            // database assigns it, and the trailing SELECT Scope_Identity() returns that new id as
            // the batch's scalar result.
            return "INSERT INTO dbo.CT_PriceListMaster ( PublishSetID, Name, HostPriceListID, Description, EffectiveDate, ExpirationDate, Behavior, IsEnabled, Format, FormatDescriptor, BaseCurrency, DiscountPct, MarkupPct) VALUES ( ? /*@publishSetId*/, ? /*@name*/, ? /*@hostPriceListId*/, ? /*@description*/, ? /*@effectiveDate*/, ? /*@expirationDate*/, ? /*@behavior*/, ? /*@isEnabled*/, ? /*@format*/, ? /*@formatDescriptor*/, ? /*@baseCurrency*/, ? /*@discountPct*/, ? /*@markupPct*/)SELECT Scope_Identity()";
        }

        public static string DeletePriceList()
        {
            // The order here is priceListId first, then publishSetId, the reverse of most other
            // statements in this class.
            return "DELETE FROM dbo.CT_PriceListMaster WHERE PriceListID = ? /*@priceListId*/ AND PublishSetID = ? /*@publishSetId*/";
        }

        public static string UpdatePriceList()
        {
            // Fifteen markers. publishSetId is bound twice, once in SET and once in WHERE, and
            // priceListId comes second to last.
            return "UPDATE dbo.CT_PriceListMaster SET PublishSetID = ? /*@publishSetId*/, Name = ? /*@name*/, HostPriceListID = ? /*@hostPriceListId*/, Description = ? /*@description*/, EffectiveDate = ? /*@effectiveDate*/, ExpirationDate = ? /*@expirationDate*/, Behavior = ? /*@behavior*/, IsEnabled = ? /*@isEnabled*/, Format = ? /*@format*/, FormatDescriptor = ? /*@formatDescriptor*/, BaseCurrency = ? /*@baseCurrency*/, DiscountPct = ? /*@discountPct*/, MarkupPct = ? /*@markupPct*/ WHERE PriceListID = ? /*@priceListId*/ AND PublishSetID = ? /*@publishSetId*/";
        }

        /// <summary>
        /// Generate the SQL to select all price list items for the specified price list.
        /// </summary>
        /// <param name="publishSetId">The publish set.</param>
        /// <param name="priceListSpecificPropNames">List of all price list properties.</param>
        /// <returns>String</returns>
        internal static string GetPriceListItems(int publishSetId, List<string> priceListSpecificPropNames)
        {
            // With no price-list-specific properties the query needs no extension table. It takes
            // both ids from the named parameters @priceListID and @publishSetID rather than from
            // the method argument.
            if (priceListSpecificPropNames.Count == 0)
            {
                // The UNION ALL halves split categories by the Price property's ModelSpecific
                // flag. For 'M' there is one row per model-option pair. Otherwise there is one row
                // per option, with SeriesID and ModelID reported as 'All', and the DISTINCT
                // derived table collapses the many model rows to one per option. The LEFT JOIN
                // keeps options that have no price yet, leaving their price columns NULL while
                // PriceListID still comes from the parameter.
                return @"SELECT " + "\r\n" +
                       @"    price.PriceListItemID, " + "\r\n" +
                       @"    opt.PublishSetID, " + "\r\n" +
                       @"    @priceListID AS PriceListID, " + "\r\n" +
                       @"    mdlOpt.SeriesID, " + "\r\n" +
                       @"    mdlOpt.ModelID, " + "\r\n" +
                       @"    mdlOpt.OptionID, " + "\r\n" +
                       @"    cProp.CatID, " + "\r\n" +
                       @"    price.EffectiveDate, " + "\r\n" +
                       @"    price.Price, " + "\r\n" +
                       @"    price.ModifiedBy, " + "\r\n" +
                       @"    price.ModifiedOn, " + "\r\n" +
                       @"    cProp.ModelSpecific AS AssignLevel, " + "\r\n" +
                       @"    opt.Description AS OptionDescription, " + "\r\n" +
                       @"    opt.OptSeqNo AS OptionSeqNo, " + "\r\n" +
                       @"    cProp.Source, " + "\r\n" +
                       @"    price.DiscountPct, " + "\r\n" +
                       @"    price.MarkupPct " + "\r\n" +
                       @"FROM CT_Option opt " + "\r\n" +
                       @"    INNER JOIN CT_CatProp cProp " + "\r\n" +
                       @"       ON opt.PublishSetID = cProp.PublishSetID " + "\r\n" +
                       @"          AND opt.CatID = cProp.CatID " + "\r\n" +
                       @"    INNER JOIN CT_ModelOption mdlOpt " + "\r\n" +
                       @"       ON mdlOpt.PublishSetID = opt.PublishSetID " + "\r\n" +
                       @"          AND mdlOpt.OptionID = opt.OptionID " + "\r\n" +
                       @"    LEFT OUTER JOIN CT_Price price " + "\r\n" +
                       @"       ON price.PublishSetID = opt.PublishSetID " + "\r\n" +
                       @"          AND price.PriceListID = @priceListID  " + "\r\n" +
                       @"          AND price.SeriesID = mdlOpt.SeriesID " + "\r\n" +
                       @"          AND price.ModelID = mdlOpt.ModelID  " + "\r\n" +
                       @"          AND price.OptionID = mdlOpt.OptionID " + "\r\n" +
                       @"WHERE opt.PublishSetID = @publishSetID " + "\r\n" +
                       @"    AND cProp.PropID = 'Price' " + "\r\n" +
                       @"    AND cProp.ModelSpecific = 'M' " + "\r\n" +
                       @"UNION ALL " + "\r\n" +
                       @"SELECT " + "\r\n" +
                       @"    price.PriceListItemID, " + "\r\n" +
                       @"    opt.PublishSetID, " + "\r\n" +
                       @"    @priceListID AS PriceListID, " + "\r\n" +
                       @"    'All' AS SeriesID, " + "\r\n" +
                       @"    'All' AS ModelID, " + "\r\n" +
                       @"    opt.OptionID, " + "\r\n" +
                       @"    cProp.CatID, " + "\r\n" +
                       @"    price.EffectiveDate, " + "\r\n" +
                       @"    price.Price, " + "\r\n" +
                       @"    price.ModifiedBy, " + "\r\n" +
                       @"    price.ModifiedOn, " + "\r\n" +
                       @"    cProp.ModelSpecific AS AssignLevel, " + "\r\n" +
                       @"    opt.Description AS OptionDescription, " + "\r\n" +
                       @"    opt.OptSeqNo AS OptionSeqNo, " + "\r\n" +
                       @"    cProp.Source, " + "\r\n" +
                       @"    price.DiscountPct, " + "\r\n" +
                       @"    price.MarkupPct " + "\r\n" +
                       @"FROM CT_Option opt " + "\r\n" +
                       @"    INNER JOIN CT_CatProp cProp " + "\r\n" +
                       @"       ON opt.PublishSetID = cProp.PublishSetID " + "\r\n" +
                       @"          AND opt.CatID = cProp.CatID " + "\r\n" +
                       @"    INNER JOIN (SELECT DISTINCT OptionID, PublishSetID FROM CT_ModelOption) mdlOpt " + "\r\n" +
                       @"       ON mdlOpt.PublishSetID = opt.PublishSetID " + "\r\n" +
                       @"          AND mdlOpt.OptionID = opt.OptionID " + "\r\n" +
                       @"    LEFT OUTER JOIN CT_Price price " + "\r\n" +
                       @"       ON price.PublishSetID = opt.PublishSetID " + "\r\n" +
                       @"          AND price.PriceListID = @priceListID  " + "\r\n" +
                       @"          AND price.SeriesID = 'All' " + "\r\n" +
                       @"          AND price.ModelID = 'All'  " + "\r\n" +
                       @"          AND price.OptionID = opt.OptionID " + "\r\n" +
                       @"WHERE opt.PublishSetID = @publishSetID " + "\r\n" +
                       @"    AND cProp.PropID = 'Price' " + "\r\n" +
                       @"    AND cProp.ModelSpecific != 'M'";
            }

            // Same shape as the branch above, plus the extension columns. {0:0000} pads the
            // publish set id into the table name, while the WHERE uses it unpadded. For id 7 and
            // props Color and Size, the join reads price0007_PriceExt, the WHERE reads 7, and {1}
            // becomes ", x.[Color], x.[Size]". Both halves receive the same {1}, so the UNION ALL
            // column counts still match.
            return string.Format(@"SELECT
    price.PriceListItemID,
    opt.PublishSetID,
    @priceListID AS PriceListID,
    mdlOpt.SeriesID,
    mdlOpt.ModelID,
    mdlOpt.OptionID,
    cProp.CatID,
    price.EffectiveDate,
    price.Price,
    price.ModifiedBy,
    price.ModifiedOn,
    cProp.ModelSpecific AS AssignLevel,
    opt.Description AS OptionDescription,
    opt.OptSeqNo AS OptionSeqNo,
    cProp.Source,
    price.DiscountPct,
    price.MarkupPct
    {1}
FROM CT_Option opt
    INNER JOIN CT_CatProp cProp
       ON opt.PublishSetID = cProp.PublishSetID
          AND opt.CatID = cProp.CatID
    INNER JOIN CT_ModelOption mdlOpt
       ON mdlOpt.PublishSetID = opt.PublishSetID
          AND mdlOpt.OptionID = opt.OptionID
    LEFT OUTER JOIN CT_Price price
       ON price.PublishSetID = opt.PublishSetID
          AND price.PriceListID = @priceListID
          AND price.SeriesID = mdlOpt.SeriesID
          AND price.ModelID = mdlOpt.ModelID 
          AND price.OptionID = mdlOpt.OptionID
    LEFT OUTER JOIN price{0:0000}_PriceExt x
       ON x.PriceListID = price.PriceListID
          AND x.PriceListItemID = price.PriceListItemID
WHERE opt.PublishSetID = {0}
    AND cProp.PropID = 'Price'
    AND cProp.ModelSpecific = 'M'
UNION ALL
SELECT
    price.PriceListItemID,
    opt.PublishSetID,
    @priceListID AS PriceListID,
    'All' AS SeriesID,
    'All' AS ModelID,
    opt.OptionID,
    cProp.CatID,
    price.EffectiveDate,
    price.Price,
    price.ModifiedBy,
    price.ModifiedOn,
    cProp.ModelSpecific AS AssignLevel,
    opt.Description AS OptionDescription,
    opt.OptSeqNo AS OptionSeqNo,
    cProp.Source,
    price.DiscountPct,
    price.MarkupPct
    {1}
FROM CT_Option opt
    INNER JOIN CT_CatProp cProp
       ON opt.PublishSetID = cProp.PublishSetID
          AND opt.CatID = cProp.CatID
    INNER JOIN (SELECT DISTINCT OptionID, PublishSetID FROM CT_ModelOption) mdlOpt
       ON mdlOpt.PublishSetID = opt.PublishSetID
          AND mdlOpt.OptionID = opt.OptionID
    LEFT OUTER JOIN CT_Price price
       ON price.PublishSetID = opt.PublishSetID
          AND price.PriceListID = @priceListID
          AND price.SeriesID = 'All'
          AND price.ModelID = 'All' 
          AND price.OptionID = opt.OptionID
    LEFT OUTER JOIN price{0:0000}_PriceExt x
       ON x.PriceListID = price.PriceListID
          AND x.PriceListItemID = price.PriceListItemID
WHERE opt.PublishSetID = {0}
    AND cProp.PropID = 'Price'
    AND cProp.ModelSpecific != 'M'", publishSetId, string.Concat(priceListSpecificPropNames.Select(p => { return ", x.[" + escapeIdentifier(p) + "]"; })) );
        }

        public static string InsertPriceListItem()
        {
            // Thirteen markers in column order. The caller supplies PriceListItemID here, whereas
            // CopyPriceListItems has the database generate it with NEWID().
            return "INSERT INTO dbo.CT_Price (" +
                   "    PriceListItemID, " +
                   "    PublishSetID, " +
                   "    PriceListID, " +
                   "    SeriesID, " +
                   "    ModelID, " +
                   "    OptionID, " +
                   "    CatID, " +
                   "    EffectiveDate, " +
                   "    Price, " +
                   "    ModifiedBy, " +
                   "    ModifiedOn, " +
                   "    DiscountPct, " +
                   "    MarkupPct" +
                   ") VALUES (" +
                   "    ? /*@priceListItemId*/, " +
                   "    ? /*@publishSetId*/, " +
                   "    ? /*@priceListId*/, " +
                   "    ? /*@seriesId*/," +
                   "    ? /*@modelId*/, " +
                   "    ? /*@optionId*/, " +
                   "    ? /*@catId*/, " +
                   "    ? /*@effectiveDate*/, " +
                   "    ? /*@price*/, " +
                   "    ? /*@modifiedBy*/, " +
                   "    ? /*@modifiedOn*/,"+
                   "    ? /*@discountPct*/, " +
                   "    ? /*@markupPct*/)";
        }

        public static string UpdatePriceListItem()
        {
            // Fourteen markers. publishSetId is bound twice, once in SET and again in WHERE after
            // priceListItemId.
            return "UPDATE dbo.CT_Price SET " +
                   "    PublishSetID = ? /*@publishSetId*/, " +
                   "    PriceListID = ? /*@priceListId*/, " +
                   "    SeriesID = ? /*@seriesId*/, " +
                   "    ModelID = ? /*@modelId*/, " +
                   "    OptionID = ? /*@optionId*/, " +
                   "    CatID = ? /*@catId*/, " +
                   "    EffectiveDate = ? /*@effectiveDate*/, " +
                   "    Price = ? /*@price*/, " +
                   "    ModifiedBy = ? /*@modifiedBy*/, " +
                   "    ModifiedOn = ? /*@modifiedOn*/, " +
                   "    DiscountPct = ? /*@discountPct*/, " +
                   "    MarkupPct = ? /*@markupPct*/ " +
                   "WHERE PriceListItemID = ? /*@priceListItemId*/ "+
                   "    AND PublishSetID = ? /*@publishSetId*/";
        }

        public static string DeletePriceListItem()
        {
            // Binding order is priceListItemId, then publishSetId.
            return "DELETE FROM dbo.CT_Price WHERE PriceListItemID = ? /*@priceListItemId*/ AND PublishSetID = ? /*@publishSetId*/";
        }

        public static string CopyPriceListItems()
        {
            // Copies every price row of a source list into another list in the same publish set,
            // giving each copy a fresh NEWID() item id and the caller's modification stamp. Marker
            // order: newPriceListId, modifiedOn, modifiedBy, publishSetId, srcPriceListId. Because
            // the item ids change, extension values cannot be copied by id, and CopyPriceListProps
            // pairs rows by key instead.
            return "INSERT INTO CT_Price( " + "\r\n" +
                   "\t   PublishSetID " + "\r\n" +
                   "\t   ,PriceListID " + "\r\n" +
                   "    ,SeriesID " + "\r\n" +
                   "    ,ModelID " + "\r\n" +
                   "    ,OptionID " + "\r\n" +
                   "    ,EffectiveDate " + "\r\n" +
                   "    ,PriceListItemID " + "\r\n" +
                   "    ,Price " + "\r\n" +
                   "    ,CatID " + "\r\n" +
                   "    ,ModifiedOn " + "\r\n" +
                   "    ,ModifiedBy " + "\r\n" +
                   "    ,DiscountPct " + "\r\n" +
                   "    ,MarkupPct) " + "\r\n" +
                   "SELECT  " + "\r\n" +
                   "    PublishSetID " + "\r\n" +
                   "\t   ,? /*@newPriceListId*/ " + "\r\n" +
                   "    ,SeriesID " + "\r\n" +
                   "    ,ModelID " + "\r\n" +
                   "    ,OptionID " + "\r\n" +
                   "    ,EffectiveDate " + "\r\n" +
                   "    ,NEWID() " + "\r\n" +
                   "    ,Price " + "\r\n" +
                   "    ,CatID " + "\r\n" +
                   "    ,? /*@modifiedOn*/ " + "\r\n" +
                   "    ,? /*@modifiedBy*/ " + "\r\n" +
                   "    ,DiscountPct " + "\r\n" +
                   "    ,MarkupPct " + "\r\n" +
                   "FROM CT_Price WHERE PublishSetId = ? /*@publishSetId*/ AND PriceListID = ? /*@srcPriceListId*/";
        }

        /// <summary>
        /// All values are formatted inline, so this statement has no markers. {4} and {5} list the
        /// same properties in the same order, so each target column receives its source column.
        /// </summary>
        public static string CopyPriceListProps(
            string schemaName,
            int publishSetId,
            int srcPriceListId,
            int dstPriceListId,
            List<string> priceListPropIds)
        {
            // Source and destination items are paired on SeriesID, ModelID, OptionID and
            // EffectiveDate, so the destination price rows must already exist, for example from
            // CopyPriceListItems. With schema dbo, publish set 12, source 3 and destination 5, it
            // inserts into dbo.price0012_PriceExt from rows of list 3 matched to rows of list 5.
            return string.Format(@"
INSERT {0}.price{1:0000}_PriceExt
       (PriceListID, PriceListItemID, {4})
SELECT {3} AS [dstPriceListID], p_dst.PriceListItemID AS [dstPriceListItemID], {5}
FROM   {0}.CT_Price p_src
       INNER JOIN {0}.price{1:0000}_PriceExt x_src
          ON p_src.PriceListItemID = x_src.PriceListItemID
       INNER JOIN {0}.CT_Price p_dst
          ON p_src.SeriesID = p_dst.SeriesID AND p_src.ModelID = p_dst.ModelID AND p_src.OptionID = p_dst.OptionID AND p_src.EffectiveDate = p_dst.EffectiveDate
WHERE  p_src.PublishSetID = {1}
  AND  p_dst.PublishSetID = {1}
  AND  p_src.PriceListID = {2}
  AND  x_src.PriceListID = {2}
  AND  p_dst.PriceListID = {3}",
                schemaName, publishSetId, srcPriceListId, dstPriceListId,
                DelimitedString.Build(priceListPropIds.Select(p => "[" + escapeIdentifier(p) + "]"), ", "),
                DelimitedString.Build(priceListPropIds.Select(p => "x_src.[" + escapeIdentifier(p) + "]"), ", "));
        }

        public static string InsertPriceListProps(string schemaName, int publishSetId, List<string> propNames)
        {
            return string.Format(
                "INSERT INTO {0}.price{1:0000}_PriceExt (" +
                "    PriceListItemID, " +
                "    PriceListID{2}" +
                "    ) VALUES (" +
                "    ? /*@priceListItemId*/, " +
                "    ? /*@priceListId*/{3})", schemaName, publishSetId,
                string.Concat(propNames.Select(p => ", [" + escapeIdentifier(p) + "]")),
                string.Concat(propNames.Select((p, i) => string.Format(", ? /*@prop{0}*/", i))));
        }

        public static string UpdatePriceListProps(string schemaName, int publishSetId, List<string> propNames)
        {
            // The property assignments come first, so all property values are bound before
            // priceListItemId and priceListId. The SET fragment is concatenated into the template
            // before string.Format runs, and only {0} and {1} are then filled.
            return string.Format("UPDATE {0}.price{1:0000}_PriceExt SET " +
                                 DelimitedString.Build(
                                     propNames.Select(
                                         (p, i) => string.Format("[{0}] = ? /*@prop{1}*/", escapeIdentifier(p), i)), ", ") +
                                 " WHERE PriceListItemID = ? /*@priceListItemId*/ " +
                                 " AND   PriceListID = ? /*@priceListId*/",
                                 schemaName,
                                 publishSetId);
        }

        public static string DeletePriceListProps(string schemaName, int publishSetId)
        {
            // Removes the extension row of one item. Binding order is priceListItemId, then
            // priceListId.
            return string.Format(
                "DELETE FROM {0}.price{1:0000}_PriceExt WHERE PriceListItemID = ? /*@priceListItemId*/ AND PriceListID = ? /*@priceListId*/",
                schemaName, publishSetId);
        }

        public static string GetActualEffectivePrice()
        {
            // Returns the price in force at asOfDate: the rows at or before that date, sorted
            // newest first, and TOP 1 keeps only the newest. With rows effective on days 10 and 20
            // and an as-of day of 15, the day-10 row is returned. If nothing is effective yet, the
            // result is empty. Marker order: publishSetId, priceListId, modelId, optionId,
            // asOfDate.
            return @"SELECT TOP 1 " + "\r\n" +
                   @"    prc.PriceListItemID, " + "\r\n" +
                   @"    opt.PublishSetID, " + "\r\n" +
                   @"    prc.PriceListID, " + "\r\n" +
                   @"    prc.SeriesID, " + "\r\n" +
                   @"    prc.ModelID, " + "\r\n" +
                   @"    opt.OptionID, " + "\r\n" +
                   @"    cProp.CatID, " + "\r\n" +
                   @"    prc.EffectiveDate, " + "\r\n" +
                   @"    prc.Price, " + "\r\n" +
                   @"    prc.ModifiedBy, " + "\r\n" +
                   @"    prc.ModifiedOn, " + "\r\n" +
                   @"    cProp.ModelSpecific AS AssignLevel, " + "\r\n" +
                   @"    opt.Description AS OptionDescription, " + "\r\n" +
                   @"    opt.OptSeqNo AS OptionSeqNo, " + "\r\n" +
                   @"    cProp.Source, " + "\r\n" +
                   @"    prc.DiscountPct, " + "\r\n" +
                   @"    prc.MarkupPct " + "\r\n" +
                   @"FROM CT_Price prc " + "\r\n" +
                   @"	   INNER JOIN CT_Option opt " + "\r\n" +
                   @"		   ON opt.OptionID = prc.OptionID " + "\r\n" +
                   @"			   AND opt.PublishSetID = prc.PublishSetID " + "\r\n" +
                   @"	   INNER JOIN CT_CatProp cProp " + "\r\n" +
                   @"		   ON cProp.PublishSetID = opt.PublishSetID " + "\r\n" +
                   @"          AND cProp.CatID = opt.CatID " + "\r\n" +
                   @"		      AND cProp.PropID = 'Price' " + "\r\n" +
                   @"WHERE prc.PublishSetID = ? /*@publishSetId*/ " + "\r\n" +
                   @"	   AND prc.PriceListID = ? /*@priceListId*/ " + "\r\n" +
                   @"    AND prc.ModelID = ? /*@modelId*/ " + "\r\n" +
                   @"    AND prc.OptionID = ? /*@optionId*/ " + "\r\n" +
                   @"	   AND prc.EffectiveDate <= ? /*@asOfDate*/ " + "\r\n" +
                   @"ORDER BY prc.EffectiveDate DESC";
        }

        public static string GetPriceListItemRecordCount()
        {
            // Counts rows matching the full key: publish set, list, series, model, option and
            // exact effective date. A result above zero means such a row already exists. There are
            // six markers in that order.
            return "SELECT COUNT(*) " + "\r\n" +
                   "FROM CT_Price prc " + "\r\n" +
                   "WHERE prc.PublishSetID = ? /*@publishSetId*/ " + "\r\n" +
                   "    AND prc.PriceListID = ? /*@priceListId*/ " + "\r\n" +
                   "    AND prc.SeriesID = ? /*@seriesId*/ " + "\r\n" +
                   "    AND prc.ModelID = ? /*@modelId*/ " + "\r\n" +
                   "    AND prc.OptionID = ? /*@optionId*/ " + "\r\n" +
                   "	   AND prc.EffectiveDate = ? /*@effectiveDate*/ ";
        }

        public static string GetVirtualEffectivePrice()
        {
            // Produces rows with the same seventeen columns, in the same order, as
            // GetActualEffectivePrice. The price fields are NULL and the requested list id is
            // echoed back, so both results can be read alike. Marker order: priceListId,
            // publishSetId, modelId, optionId. A model-option present in several series yields one
            // row per series.
            return @"SELECT " + "\r\n" +
                   @"	   NULL AS PriceListItemID, " + "\r\n" +
                   @"	   opt.PublishSetID, " + "\r\n" +
                   @"	   ? /*@priceListId*/ AS PriceListID, " + "\r\n" +
                   @"    mdlOpt.SeriesID, " + "\r\n" +
                   @"	   mdlOpt.ModelID,  " + "\r\n" +
                   @"    opt.OptionID,  " + "\r\n" +
                   @"    cProp.CatID, " + "\r\n" +
                   @"	   NULL AS EffectiveDate, " + "\r\n" +
                   @"	   NULL AS Price, " + "\r\n" +
                   @"	   NULL AS ModifiedBy, " + "\r\n" +
                   @"	   NULL AS ModifiedOn,  " + "\r\n" +
                   @"    cProp.ModelSpecific AS AssignLevel,  " + "\r\n" +
                   @"    opt.Description AS OptionDescription,  " + "\r\n" +
                   @"    opt.OptSeqNo AS OptionSeqNo,  " + "\r\n" +
                   @"    cProp.Source, " + "\r\n" +
                   @"    NULL AS DiscountPct, " + "\r\n" +
                   @"    NULL AS MarkupPct " + "\r\n" +
                   @"FROM CT_Option opt " + "\r\n" +
                   @"	   INNER JOIN CT_CatProp cProp " + "\r\n" +
                   @"		   ON cProp.PublishSetID = opt.PublishSetID  " + "\r\n" +
                   @"			   AND cProp.CatID = opt.CatID " + "\r\n" +
                   @"			   AND cProp.PropID = 'Price' " + "\r\n" +
                   @"	   INNER JOIN CT_ModelOption mdlOpt " + "\r\n" +
                   @"		   ON mdlOpt.PublishSetID = opt.PublishSetID " + "\r\n" +
                   @"			   AND mdlOpt.OptionID = opt.OptionID " + "\r\n" +
                   @"WHERE opt.PublishSetID = ? /*@publishSetId*/  " + "\r\n" +
                   @"    AND mdlOpt.ModelID = ? /*@modelId*/   " + "\r\n" +
                   @"    AND mdlOpt.OptionID = ? /*@optionId*/";
        }

        public static string GetModelDescription()
        {
            // Binding order is publishSetId, then modelId.
            return "SELECT " + "\r\n" +
                   "    Description " + "\r\n" +
                   "FROM CT_Model " + "\r\n" +
                   "WHERE PublishSetID = ? /*@publishSetId*/ " + "\r\n" +
                   "    AND ModelID = ? /*@modelId*/";
        }
        
        /// <summary>
        /// Generate the SQL to select all price list items for the specified price list.
        /// </summary>
        /// <param name="publishSetId">The publish set.</param>
        /// <param name="priceListSpecificPropNames">List all price list properties.</param>
        /// <returns>String</returns>
        internal static string GetActualPriceListItems(int publishSetId, List<string> priceListSpecificPropNames)
        {
            // Unlike GetPriceListItems, this reads only the price rows that actually exist, with
            // no option catalogue rows. Its bare markers take publishSetId, then priceListId.
            if (priceListSpecificPropNames.Count == 0)
            {
                return @"SELECT " + "\r\n" +
                       @"    PriceListItemID, " + "\r\n" +
                       @"    PublishSetID, " + "\r\n" +
                       @"    PriceListID, " + "\r\n" +
                       @"    SeriesID, " + "\r\n" +
                       @"    ModelID, " + "\r\n" +
                       @"    OptionID, " + "\r\n" +
                       @"    CatID, " + "\r\n" +
                       @"    EffectiveDate, " + "\r\n" +
                       @"    Price, " + "\r\n" +
                       @"    ModifiedBy, " + "\r\n" +
                       @"    ModifiedOn, " + "\r\n" +
                       @"    DiscountPct, " + "\r\n" +
                       @"    MarkupPct " + "\r\n" +
                       @"FROM CT_Price " + "\r\n" +
                       @"WHERE PublishSetID = ? " + "\r\n" +
                       @"AND PriceListID = ?";
            }

            // {0:0000} picks the publish set's extension table, and {1} appends one x.[name]
            // column per property. The LEFT JOIN keeps price rows that have no extension row,
            // leaving those columns NULL.
            return string.Format(@" SELECT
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
                                 WHERE p.PublishSetID = ? 
                                 AND p.PriceListID = ?",
                                 publishSetId,
                                 string.Concat(priceListSpecificPropNames.Select(p => { return ", x.[" + escapeIdentifier(p) + "]"; })));
        }

        internal static string GetAllPriceListSpecificPropNames(string schemaName)
        {
            // A property counts as price-list-specific when its own AssignLevel is 'P' or a
            // category assigns it with ModelSpecific 'P'. The schema is spliced in, and the
            // publish set comes from the named parameter @publishSetID.
            return string.Format(@"
SELECT p.PropID
FROM   {0}.CT_Property p
       LEFT OUTER JOIN {0}.CT_CatProp cp
         ON  p.PublishSetID = cp.PublishSetID
         AND p.PropID = cp.PropID
WHERE p.PublishSetID = @publishSetID
  AND ( p.AssignLevel = 'P' OR cp.ModelSpecific = 'P' )
ORDER BY p.PropSeqNo, p.PropID", schemaName);
        }

        public static string GetAssignedPriceListSpecificProps(string schemaName)
        {
            // Counts only category-level 'P' assignments, and DISTINCT folds categories that share
            // a property into one row per property definition. It takes one marker, the publish
            // set id.
            return string.Format(@"
SELECT DISTINCT
      cp.PropID, p.PropLabel, p.TypeData, p.Format, p.PropSeqNo
FROM  {0}.CT_CatProp cp
      INNER JOIN {0}.CT_Property p
         ON  p.PublishSetID = cp.PublishSetID
         AND p.PropID = cp.PropID
WHERE cp.PublishSetID = ? /*@publishSetID*/
  AND cp.ModelSpecific = 'P'
ORDER BY p.PropSeqNo, cp.PropID", schemaName);
        }

        public static string CountPriceListPropDefault(string schemaName)
        {
            // A count above zero means the property's default AssignLevel is 'P'. Binding order is
            // publishSetID, then propID.
            return string.Format(@"
SELECT COUNT(*)
FROM {0}.CT_Property
WHERE  PublishSetID = ? /*@publishSetID*/
   AND PropID = ? /*@propID*/
   AND AssignLevel = 'P'", schemaName);
        }

        public static string GetPriceListCatsForProp(string schemaName)
        {
            // Returns the categories that assign the given property at level 'P'. Binding order is
            // publishSetID, then propID.
            return string.Format(@"
SELECT CatID
FROM {0}.CT_CatProp
WHERE  PublishSetID = ? /*@publishSetID*/
   AND PropID = ? /*@propID*/
   AND ModelSpecific = 'P'", schemaName);
        }

        public static string GetPriceListPropsForCat(string schemaName)
        {
            // Returns the properties a category assigns at level 'P'. Binding order is
            // publishSetID, then catID.
            return string.Format(@"
SELECT PropID
FROM {0}.CT_CatProp
WHERE  PublishSetID = ? /*@publishSetID*/
   AND CatID = ? /*@catID*/
   AND ModelSpecific = 'P'", schemaName);
        }

        public static string GetPriceListItemsForCat()
        {
            // Unlike the neighbouring methods, this statement has no schema prefix. Binding order
            // is publishSetID, then catID.
            return @"SELECT PriceListItemID
FROM CT_Price
WHERE  PublishSetID = ? /*@publishSetID*/
   AND CatID = ? /*@catID*/";
        }

        public static string GetPriceListItemCountForCatAndAssignLevelM()
        {
            // Model-level rows are those whose SeriesID and ModelID both differ from 'All'. This
            // counts them for one category.
            return @"SELECT COUNT(*)
FROM CT_Price
WHERE  PublishSetID = ? /*@publishSetID*/
   AND CatID = ? /*@catID*/
   AND SeriesID <> 'All'
   AND ModelID <> 'All'";
        }

        public static string GetPriceListItemCountForCatAndAssignLevelS()
        {
            // Rows with both SeriesID and ModelID equal to 'All' are the option-wide prices. This
            // counts them for one category.
            return @"SELECT COUNT(*)
FROM CT_Price
WHERE  PublishSetID = ? /*@publishSetID*/
   AND CatID = ? /*@catID*/
   AND SeriesID = 'All'
   AND ModelID = 'All'";
        }

        public static string RemovePriceListItemsForCatAndAssignLevelM()
        {
            // Deletes the model-level rows (SeriesID and ModelID not 'All') of one category.
            // Binding order is publishSetID, then catID.
            return @"DELETE
FROM CT_Price
WHERE  PublishSetID = ? /*@publishSetID*/
   AND CatID = ? /*@catID*/
   AND SeriesID <> 'All'
   AND ModelID <> 'All'";
        }

        public static string RemovePriceListItemsForCatAndAssignLevelS()
        {
            // Deletes the 'All' rows of one category. Binding order is publishSetID, then catID.
            return @"DELETE
FROM CT_Price
WHERE  PublishSetID = ? /*@publishSetID*/
   AND CatID = ? /*@catID*/
   AND SeriesID = 'All'
   AND ModelID = 'All'";
        }

        /// <summary>
        /// Deletes model-specific rows from categories now marked 'S'. The CT_CatProp subquery is
        /// matched on the publish set of each price row.
        /// </summary>
        public static string RemovePriceListItemsInvalidForAssignLevelS()
        {
            // The innermost CT_Price reference resolves to the middle query's table, which makes
            // that subquery correlated per row. The outer DELETE then removes rows by their item
            // id. The single marker, the publish set id, is the only filter on which rows are
            // deleted.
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
             AND CT_CatProp.PublishSetID = CT_Price.PublishSetID)
      AND SeriesID <> 'All'
      AND ModelID <> 'All'
      AND PublishSetID = ? /*@publishSetID*/)";
        }

        public static string RemovePriceListItemsInvalidForAssignLevelM()
        {
            // Mirror of the method above: it removes 'All' rows from categories whose Price
            // property is now model-specific ('M'). It takes one marker, the publish set id.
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
            AND CT_CatProp.PublishSetID = CT_Price.PublishSetID)
      AND SeriesID = 'All'
      AND ModelID = 'All'
      AND PublishSetID = ? /*@publishSetID*/)";
        }

        public static string ClearPriceListPropDataForCategory(
            string schemaName,
            string tableName,
            IEnumerable<string> propNames)
        {
            // Builds the SET list, for example "[A] = NULL, [B] = NULL" for properties A and B.
            string setClause = string.Join(", ", propNames.Select(propName => "[" + escapeIdentifier(propName) + "] = NULL"));

            // Uses the UPDATE ... FROM join form so that only extension rows whose price item
            // belongs to the given category are cleared. Binding order is publishSetID, then
            // catID. The table name is escaped and bracketed, while the schema is spliced as
            // given.
            return string.Format(@"
UPDATE {0}.[{1}]
SET {2}
FROM {0}.[{1}] x
INNER JOIN {0}.CT_Price p ON x.PriceListID = p.PriceListID AND x.PriceListItemID = p.PriceListItemID
WHERE p.PublishSetID = ? /*@publishSetID*/
AND p.CatID = ? /*@catID*/", schemaName, escapeIdentifier(tableName), setClause);
        }

        public static string DeleteEmptyPriceListPropRows(
            string schemaName,
            string tableName,
            IEnumerable<string> propNames)
        {
            // Combines each property's IS NULL test with AND, so a row is deleted only when every
            // listed column is NULL.
            string whereClause = string.Join(" AND ", propNames.Select(propName => "[" + escapeIdentifier(propName) + "] IS NULL"));

            // With no property names the clause is empty, and the statement becomes an unfiltered
            // delete of every row in the table.
            if (string.IsNullOrEmpty(whereClause))
            {
                return string.Format("DELETE FROM {0}.[{1}]", schemaName, escapeIdentifier(tableName));
            }
            else
            {
                // Paired with ClearPriceListPropDataForCategory, this can remove the extension
                // rows left with all listed properties NULL.
                return string.Format(
                    "DELETE FROM {0}.[{1}] WHERE {2}",
                    schemaName,
                    escapeIdentifier(tableName),
                    whereClause);
            }
        }

        public static string CreatePriceListPropTable(
            string schemaName,
            string tableName,
            IEnumerable<string> propNames)
        {
            // Each property becomes an nvarchar(250) NULL column with a trailing comma, so the
            // constraint line always follows validly. With no properties, only the two key columns
            // remain. The primary key allows one row per list and item. The constraint name reuses
            // the escaped table name.
            return string.Format(@"
CREATE TABLE {0}.[{1}] (
   [PriceListID] int NOT NULL,
   [PriceListItemID] uniqueidentifier NOT NULL,
   {2}
   CONSTRAINT [pk_{1}] PRIMARY KEY ([PriceListID], [PriceListItemID])
)", schemaName, escapeIdentifier(tableName), string.Concat(propNames.Select(p => "[" + escapeIdentifier(p) + "] nvarchar(250) NULL,")));
        }

        /// <summary>
        /// Reads the CF_PriceListItems fragment, renames the function to price + token +
        /// _PriceListItems, and fills the four marker comments. The extension table here is named
        /// dbo.price + token + _PriceExt, so the token must match the four-digit form that the
        /// {0:0000} methods produce, for example 0012.
        /// </summary>
        public static string CreatePriceListFunc(string pubSetIdToken, IEnumerable<string> propNames)
        {
            // Materialised once because the sequence is enumerated twice below.
            var propNamesList = propNames.ToList();

            // If no fragment has this exact caption, the result is null, and the Replace chain
            // below then throws.
            string funcTemplate = extractDbScript(
                "CreateProcedures.sql",
                "Creating function CF_PriceListItems...");

            // Columns for the template's first SELECT, read through alias x. priceListPropCols2
            // exposes the same properties through the p3 subquery.
            string priceListPropCols = string.Concat(
                propNamesList.Select(p => ", x.[" + escapeIdentifier(p) + "]"));

            string priceListPropCols2 = string.Concat(
                propNamesList.Select(p => ", p3.[" + escapeIdentifier(p) + "]"));

            // Assumes the template aliases CT_Price as p where this join is inserted. It picks the
            // extension row for the function's @priceListID.
            string priceListPropJoin = "LEFT OUTER JOIN dbo.price" + pubSetIdToken
                + "_PriceExt x ON x.PriceListID = @priceListID AND x.PriceListItemID = p.PriceListItemID";

            // For each category and option this takes the newest price at or before
            // @effectiveDate. Model-specific rows and 'All' rows are both candidates. It then
            // joins back to CT_Price on option, date and list to reach the extension columns. That
            // join-back also matches CatID, publish set and the same series and model filter.
            string priceListPropJoin2 = @"
LEFT OUTER JOIN (
   SELECT p2.CatID, p2.OptionID
   " + priceListPropCols + @"
   FROM (
      SELECT ip.CatID, OptionID, MAX(EffectiveDate) AS EffectiveDate, PriceListID
      FROM dbo.CT_Price ip
      INNER JOIN CT_Category ic ON ic.PublishSetID = ip.PublishSetID AND ic.CatID = ip.CatID
      WHERE ip.PublishSetID = @publishSetID AND ip.PriceListID = @priceListID AND ip.EffectiveDate <= @effectiveDate
         AND (( ip.SeriesID = @seriesID AND ip.ModelID = @modelID ) OR ( ip.SeriesID = N'All' ))
         AND ( ic.PriceType <> 'S' AND ic.PriceType <> 'M' )
      GROUP BY ip.CatID, ip.OptionID, ip.PriceListID
   ) p2
   LEFT OUTER JOIN dbo.CT_Price p
      ON p2.OptionID = p.OptionID AND p2.EffectiveDate = p.EffectiveDate AND p2.PriceListID = p.PriceListID
         AND p.PublishSetID = @publishSetID AND p2.CatID = p.CatID
         AND (( p.SeriesID = @seriesID AND p.ModelID = @modelID ) OR ( p.SeriesID = N'All' ))
   LEFT OUTER JOIN dbo.price" + pubSetIdToken + @"_PriceExt x
   ON x.PriceListID = @priceListID AND x.PriceListItemID = p.PriceListItemID
) p3
ON p3.CatID = o.CatID AND p3.OptionID = o.OptionID";

            // Replace substitutes every occurrence, and a marker missing from the template simply
            // leaves the text unchanged.
            return funcTemplate
                .Replace("CREATE FUNCTION dbo.CF_PriceListItems(", "CREATE FUNCTION dbo.price" + pubSetIdToken + "_PriceListItems(")
                .Replace("-- ***PRICE_LIST_PROP_COLS***", priceListPropCols)
                .Replace("-- ***PRICE_LIST_PROP_JOIN***", priceListPropJoin)
                .Replace("-- ***PRICE_LIST_PROP_COLS_2***", priceListPropCols2)
                .Replace("-- ***PRICE_LIST_PROP_JOIN_2***", priceListPropJoin2);
        }

        /// <summary>
        /// Same construction as CreatePriceListFunc, but it uses the CF_PriceListItemsByCat
        /// fragment and renames the function to price + token + _PriceListItemsByCat.
        /// </summary>
        public static string CreatePriceListCatFunc(string pubSetIdToken, IEnumerable<string> propNames)
        {
            var propNamesList = propNames.ToList();

            string funcTemplate = extractDbScript(
                "CreateProcedures.sql",
                "Creating function CF_PriceListItemsByCat...");

            string priceListPropCols = string.Concat(
                propNamesList.Select(p => ", x.[" + escapeIdentifier(p) + "]"));

            string priceListPropCols2 = string.Concat(
                propNamesList.Select(p => ", p3.[" + escapeIdentifier(p) + "]"));

            string priceListPropJoin = "LEFT OUTER JOIN dbo.price" + pubSetIdToken
                + "_PriceExt x ON x.PriceListID = @priceListID AND x.PriceListItemID = p.PriceListItemID";

            // Identical to the join in CreatePriceListFunc except for HAVING ip.CatID = @catID,
            // which limits the newest-price groups to the requested category.
            string priceListPropJoin2 = @"
LEFT OUTER JOIN (
   SELECT p2.CatID, p2.OptionID
   " + priceListPropCols + @"
   FROM (
      SELECT ip.CatID, OptionID, MAX(EffectiveDate) AS EffectiveDate, PriceListID
      FROM dbo.CT_Price ip
      INNER JOIN CT_Category ic ON ic.PublishSetID = ip.PublishSetID AND ic.CatID = ip.CatID
      WHERE ip.PublishSetID = @publishSetID AND ip.PriceListID = @priceListID AND ip.EffectiveDate <= @effectiveDate
         AND (( ip.SeriesID = @seriesID AND ip.ModelID = @modelID ) OR ( ip.SeriesID = N'All' ))
         AND ( ic.PriceType <> 'S' AND ic.PriceType <> 'M' )
      GROUP BY ip.CatID, ip.OptionID, ip.PriceListID
      HAVING ip.CatID = @catID
   ) p2
   LEFT OUTER JOIN dbo.CT_Price p
      ON p2.OptionID = p.OptionID AND p2.EffectiveDate = p.EffectiveDate AND p2.PriceListID = p.PriceListID
         AND p.PublishSetID = @publishSetID AND p2.CatID = p.CatID
         AND (( p.SeriesID = @seriesID AND p.ModelID = @modelID ) OR ( p.SeriesID = N'All' ))
   LEFT OUTER JOIN dbo.price" + pubSetIdToken + @"_PriceExt x
   ON x.PriceListID = @priceListID AND x.PriceListItemID = p.PriceListItemID
) p3
ON p3.CatID = o.CatID AND p3.OptionID = o.OptionID";

            return funcTemplate
                .Replace("CREATE FUNCTION dbo.CF_PriceListItemsByCat(", "CREATE FUNCTION dbo.price" + pubSetIdToken + "_PriceListItemsByCat(")
                .Replace("-- ***PRICE_LIST_PROP_COLS***", priceListPropCols)
                .Replace("-- ***PRICE_LIST_PROP_JOIN***", priceListPropJoin)
                .Replace("-- ***PRICE_LIST_PROP_COLS_2***", priceListPropCols2)
                .Replace("-- ***PRICE_LIST_PROP_JOIN_2***", priceListPropJoin2);
        }

        /// <summary>
        /// Returns the first fragment of the named script whose caption equals scriptCaption
        /// exactly, or null when none does.
        /// </summary>
        private static string extractDbScript(string scriptFileName, string scriptCaption)
        {
            // The configured script path is used when that directory exists. Otherwise the method
            // falls back to the path built from the ExpDevPath environment variable.
            string scriptPath = DbAdminSettings.ScriptPath;

            if (!Directory.Exists(scriptPath))
            {
                scriptPath = Environment.ExpandEnvironmentVariables(@"%ExpDevPath%\Database Scripts");

                if (!Directory.Exists(scriptPath))
                {
                    // Raised only when neither directory exists, so a missing script folder stops
                    // function creation before any template is read.
                    throw new Exception("Unable to determine valid database script path.");
                }
            }

            return
                ScriptEngine.ReadScriptFragments(DatabaseType.Sql, scriptPath, scriptFileName, s => s.Caption == scriptCaption)
                    .FirstOrDefault();
        }

        /// <summary>
        /// Doubles each closing bracket so a name stays a single bracketed identifier: a]b becomes
        /// [a]]b] once wrapped. A null name becomes an empty string, giving [].
        /// </summary>
        private static string escapeIdentifier(string name)
        {
            return (name ?? string.Empty).Replace("]", "]]");
        }
    }
}
