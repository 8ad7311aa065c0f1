/*
 * Builds a read-only model record (id, description and sequence number) from one database row,
 * finding each column's position by name in dbCols.
 */
using System.Collections.Generic;

using Renlerio.DesignCenter.Common.Data;

namespace Renlerio.TableDesigner.Support.PropertyDefaults.Model
{
    public class ConfigModel
    {
        public ConfigModel(object[] dbValues, Dictionary<string, int> dbCols)
        {
            // The direct casts require ModelID to hold a string and SeqNo a boxed int. Any other
            // type, including DBNull, throws InvalidCastException.
            Id = (string)dbValues[dbCols["ModelID"]];
            Description = dbValues[dbCols["Description"]].GetNullableString();
            SeqNo = (int)dbValues[dbCols["SeqNo"]];
        }

        public string Id
        {
            get;
        }

        public string Description
        {
            get;
        }

        public int SeqNo
        {
            get;
        }
    }
}
