/*
 * Holds one property defaults row for a series and model, optionally tied to an option, built from
 * a database row whose columns dbCols locates by name. PropertyEnumHelper turns the raw column
 * text into the source type, data type and assign level. The overridable flag and the nullability
 * are converted into typed values. Only Min, Max and InitialValue can change after construction;
 * every other value is fixed when the row is read.
 */
using System.Collections.Generic;

using Renlerio.DesignCenter.Common.Data;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.TableDesigner.Support.PropertyDefaults.Model
{
    public class ConfigPropertyDefaultsItem
    {
        public ConfigPropertyDefaultsItem(
            object[] dbValues, Dictionary<string, int> dbCols)
        {
            OptSeqNo = dbValues[dbCols["OptSeqNo"]].GetNullableInt();
            OptionId = dbValues[dbCols["OptionID"]].GetNullableString();
            OptionDesc = dbValues[dbCols["OptionDesc"]].GetNullableString();
            // SeriesID, ModelID, PropID and CatID are cast directly and must hold strings, and
            // PropSeqNo must hold a boxed int. The option columns go through the nullable readers
            // instead.
            SeriesId = (string)dbValues[dbCols["SeriesID"]];
            ModelId = (string)dbValues[dbCols["ModelID"]];
            PropSeqNo = (int)dbValues[dbCols["PropSeqNo"]];
            PropertyId = (string)dbValues[dbCols["PropID"]];
            Min = dbValues[dbCols["Min"]].GetNullableString();
            Max = dbValues[dbCols["Max"]].GetNullableString();
            InitialValue = dbValues[dbCols["InitValue"]].GetNullableString();
            CategoryId = (string)dbValues[dbCols["CatID"]];
            SourceType = PropertyEnumHelper.GetSourceType(dbValues[dbCols["Source"]].GetNullableString());
            DataType = PropertyEnumHelper.GetDataType(dbValues[dbCols["TypeData"]].GetNullableString());
            AssignLevel = PropertyEnumHelper.GetAssignLevel(dbValues[dbCols["ModelSpecific"]].GetNullableString());
            // SourceId is taken from the column named V1.
            SourceId = dbValues[dbCols["V1"]].GetNullableString();
            // Calculated must hold a boxed bool, or the cast throws InvalidCastException.
            Calculated = (bool)dbValues[dbCols["Calculated"]];
            // This is a lifted comparison. If the nullable read yields no value, null ==
            // (int)PropertyOverridable.Yes is false, so Overridable is false. Only an integer
            // equal to that member gives true.
            Overridable = (dbValues[dbCols["Overridable"]].GetNullableInt() == (int)PropertyOverridable.Yes);
            // The value is unboxed as short first, so the column must hold an Int16. A boxed Int32
            // would throw InvalidCastException even when its value is a valid member.
            Nullability = (PropertyNullability)(short)dbValues[dbCols["Nullability"]];
        }

        public int? OptSeqNo
        {
            get;
        }

        public string OptionId
        {
            get;
        }

        public string OptionDesc
        {
            get;
        }

        public string SeriesId
        {
            get;
        }

        public string ModelId
        {
            get;
        }

        public int PropSeqNo
        {
            get;
        }

        public string PropertyId
        {
            get;
        }

        /// <summary>
        /// Min, Max and InitialValue have setters, unlike the other properties, so callers can edit
        /// them after the row is read.
        /// </summary>
        public string Min
        {
            get;
            set;
        }

        public string Max
        {
            get;
            set;
        }

        public string InitialValue
        {
            get;
            set;
        }

        public string CategoryId
        {
            get;
        }

        public PropertySourceType SourceType
        {
            get;
        }

        public PropertyDataType DataType
        {
            get;
        }

        public PropertyAssignLevel AssignLevel
        {
            get;
        }

        public string SourceId
        {
            get;
        }

        public bool Calculated
        {
            get;
        }

        public bool Overridable
        {
            get;
        }

        public bool IsPriceListSpecific
        {
            // Derived from AssignLevel on every read, so it always agrees with it. It is true only
            // for PropertyAssignLevel.Pricelist.
            get
            {
                return (AssignLevel == PropertyAssignLevel.Pricelist);
            }
        }

        public PropertyNullability Nullability
        {
            get;
        }
    }
}
