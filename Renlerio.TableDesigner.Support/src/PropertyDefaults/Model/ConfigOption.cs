/*
 * Builds a read-only option record from one database row, using dbCols to find each named column's
 * index in dbValues. A column name that is absent from dbCols throws KeyNotFoundException.
 */
using System;
using System.Collections.Generic;

using Renlerio.DesignCenter.Common.Data;

namespace Renlerio.TableDesigner.Support.PropertyDefaults.Model
{
    public class ConfigOption
    {
        public ConfigOption(object[] dbValues, Dictionary<string, int> dbCols)
        {
            // OptionID and OptSeqNo are cast directly and must hold a string and a boxed int. The
            // category, the description and the start and end dates go through the nullable
            // readers instead.
            Id = (string)dbValues[dbCols["OptionID"]];
            CategoryId = dbValues[dbCols["CatID"]].GetNullableString();
            Description = dbValues[dbCols["Description"]].GetNullableString();
            SeqNo = (int)dbValues[dbCols["OptSeqNo"]];
            StartDate = dbValues[dbCols["StartDate"]].GetNullableDateTime();
            EndDate = dbValues[dbCols["EndDate"]].GetNullableDateTime();
        }

        public string Id
        {
            get;
        }

        public string CategoryId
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

        public DateTime? StartDate
        {
            get;
        }

        public DateTime? EndDate
        {
            get;
        }
    }
}
