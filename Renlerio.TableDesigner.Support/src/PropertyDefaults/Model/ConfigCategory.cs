/*
 * Holds one category, either read from a query row or built as the synthetic "All Categories"
 * entry with Id "All" and SeqNo -1.
 */
using System.Collections.Generic;
using Renlerio.DesignCenter.Common.Data;

namespace Renlerio.TableDesigner.Support.PropertyDefaults.Model
{
    public class ConfigCategory
    {
        /// <summary>
        /// dbCols maps a column name to its index in dbValues, so a missing name throws
        /// KeyNotFoundException; the casts throw when CatID is not a string or CatSeqNo is not an
        /// int.
        /// </summary>
        public ConfigCategory(object[] dbValues, Dictionary<string, int> dbCols)
        {
            this.Id = (string)dbValues[dbCols["CatID"]];
            this.Description = dbValues[dbCols["Description"]].GetNullableString();
            this.SeqNo = (int)dbValues[dbCols["CatSeqNo"]];
        }

        private ConfigCategory()
        {
            this.Id = "All";
            this.Description = "All Categories";
            this.SeqNo = -1;
        }

        public string Id { get;  }

        public string Description { get; }

        public int SeqNo { get; }

        public string DisplayName
        {
            get
            {
                // For Id "A1" and Description "Roof" this gives "A1 - Roof"; with a null or empty
                // Description it gives just "A1".
                string id = this.Id;
                if (!string.IsNullOrEmpty(this.Description))
                {
                    id += " - " + this.Description;
                }
                return id;
            }
        }

        public static ConfigCategory CreateAllCategory()
        {
            return new ConfigCategory();
        }
    }
}
