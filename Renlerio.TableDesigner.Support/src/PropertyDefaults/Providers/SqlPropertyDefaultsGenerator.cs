using System;
using Renlerio.DesignCenter.Common.Data;
using Renlerio.TableDesigner.Support.PropertyDefaults.Model;

namespace Renlerio.TableDesigner.Support.PropertyDefaults.Providers
{
    internal static class SqlPropertyDefaultsGenerator
    {
        public static string UpdatePropertyDefaultsItem()
        {
            // Binding order is initialValue, min, max, modifiedBy, modifiedOn and isCalcDefault,
            // followed by the six key values from publishSetId through catId.
            return "UPDATE CT_OptionProp " + Environment.NewLine +
                "SET InitValue = ? /*@initialValue*/, " + Environment.NewLine +
                "    Min = ? /*@min*/, " + Environment.NewLine +
                "    Max = ? /*@max*/, " + Environment.NewLine +
                "    ModifiedBy = ? /*@modifiedBy*/, " + Environment.NewLine +
                "    ModifiedOn = ? /*@modifiedOn*/, " + Environment.NewLine +
                "    IsCalcDefault = ? /*@isCalcDefault*/ " + Environment.NewLine +
                "WHERE PublishSetID = ? /*@publishSetId*/ " + Environment.NewLine +
                "    AND SeriesID = ? /*@seriesId*/ " + Environment.NewLine +
                "    AND ModelID = ? /*@modelId*/ " + Environment.NewLine +
                "    AND OptionID = ? /*@optionId*/ " + Environment.NewLine +
                "    AND PropID = ? /*@propId*/ " + Environment.NewLine +
                "    AND CatID = ? /*@catId*/";
        }

        internal static string GetPropertyDefaultsItems(bool useCategoryFilter)
        {
            // Placeholders bind as publishSetId (subquery), publishSetId, assignLevel, assignLevel
            // and, when filtered, categoryId. A row matches when its own ModelSpecific equals the
            // level, or when it is 'P' and the category's Price property has that level. For
            // example, with level 'M', a 'P' row in a category whose Price row is 'M' is kept. The
            // LEFT join leaves PriceAssignLevel null for categories without a Price row, so only
            // the first test can match there. The INNER join on cp drops assignments that have no
            // CT_CatProp row.
            return @"
SELECT a.*, cp.Nullability
FROM   ( DV_PropDefAssign a 
          INNER JOIN CT_Property p
              ON a.PropID = p.PropID ) 
          LEFT OUTER JOIN ( SELECT CatID, ModelSpecific AS PriceAssignLevel FROM CT_CatProp WHERE PublishSetID = ? /*@publishSetId*/ AND PropID = 'Price' ) catprice 
              ON a.CatID = catprice.CatID 
          INNER JOIN CT_CatProp cp
              ON a.CatID = cp.CatID AND a.PropID = cp.PropID
WHERE p.PublishSetID = ? /*@publishSetId*/
  AND ( a.ModelSpecific = ? /*@assignLevel*/ OR ( a.ModelSpecific = 'P' AND catprice.PriceAssignLevel = ? /*@assignLevel*/ ) ) 
  " + (useCategoryFilter ?  "AND a.CatID = ? /*@categoryId*/ " : "")   + @"
ORDER BY a.OptSeqNo, a.OptionID, a.SeriesID, a.ModelID, a.PropSeqNo, a.PropID";
        }

        internal static string GetCategories()
        {
            // The selected column names match the keys read by the ConfigCategory constructor.
            return "SELECT " + Environment.NewLine +
                "    CatID, " + Environment.NewLine +
                "    Description, " + Environment.NewLine +
                "    CatSeqNo " + Environment.NewLine +
                "FROM CT_Category " + Environment.NewLine +
                "WHERE PublishSetID = ? /*@publishSetId*/ ORDER BY CatSeqNo";
        }

        internal static string GetModels()
        {
            // Rows are ordered by ModelID, not by SeqNo.
            return "SELECT " + Environment.NewLine +
                "    ModelID, " + Environment.NewLine +
                "    Description, " + Environment.NewLine +
                "    SeqNo " + Environment.NewLine +
                "FROM CT_Model " + Environment.NewLine +
                "WHERE PublishSetID = ? /*@publishSetId*/" + Environment.NewLine +
                "ORDER BY ModelID";
        }

        internal static string GetOptions(bool useCategoryFilter)
        {
            // When unfiltered, only the newline is added, and the single placeholder is
            // publishSetId.
            return "SELECT " + Environment.NewLine +
                "    OptionID, " + Environment.NewLine +
                "    CatID, " + Environment.NewLine +
                "    Description, " + Environment.NewLine +
                "    OptSeqNo, " + Environment.NewLine +
                "    StartDate, " + Environment.NewLine +
                "    EndDate " + Environment.NewLine +
                "FROM CT_Option" + Environment.NewLine +
                "WHERE PublishSetID = ? /*@publishSetId*/ " + Environment.NewLine +
                (useCategoryFilter ? "    AND CatID = ? /*@categoryId*/ " : "") + Environment.NewLine +
                "ORDER BY OptionID";
        }
    }
}
