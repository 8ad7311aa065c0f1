using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.MPC.Common.CustomFunctions;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;
namespace Renlerio.MPC.Common.Picker
{
    /// <summary>
    /// Ordered set of picker columns. The constructors differ only in where the display settings
    /// come from, and all of them finish with reSequenceColumns, so the order and FinalSortOrder
    /// are always set.
    /// </summary>
    public sealed class PickerColumnSet
    {
        #region Construction

        List<PickerColumn> _cols = new List<PickerColumn>();

        // Constructor used for Picker requests (list.htm)
        internal PickerColumnSet(ListPickerParameters pickerParams,
            ListPickerConfigReader reader)
        {
            // Build master column list for this view model:
            foreach (var col in pickerParams.ColumnInformation)
            {
                string propName = col.Name;
                // The initial display position is 1-based, taken from the order in the request.
                var displaySettings = new PickerColumnDisplaySettings(_cols.Count + 1,
                    propName, reader.GetDisplayName(propName, col.DisplayName)
                    , getDataType(reader, col)
                    , col.IsTimeZoneIndependent || reader.GetIsTimeZoneIndependent(propName), reader.GetWidth(propName),
                    getAlignment(reader, col), reader.GetIsVisible(propName), col.IsVisual,
                    reader.GetColumnDisplayIndex(propName),
                    reader.GetWordWrap(propName));
                var addCol = new PickerColumn(col, getFormat(reader, col), displaySettings, getCulture(reader, col));
                _cols.Add(addCol);
            }

            // Resequence client column indexes so ALL are in order, based on display order:
            reSequenceColumns();
        }

        // Constructor used for Product Picker requests (catpropdlg.htm, ...):

        internal PickerColumnSet(OptionPickerParameters pickerParams,
            OptionPickerConfigReader reader)
        {
            // Build master column list for this view model:
            foreach (var col in pickerParams.ColumnInformation)
            {
                string propName = col.Name;

                ((FilterFormulaColumnInfo)(object)col).SetPreFilter(reader.GetPreFilter(propName));


                var displaySettings = new PickerColumnDisplaySettings(_cols.Count + 1,
                propName, reader.GetDisplayName(propName, col.DisplayName),
                col.DisplayDataType,
                    col.IsTimeZoneIndependent || reader.GetIsTimeZoneIndependent(propName),
                    reader.GetWidth(propName),
                    getAlignment(reader, col), reader.GetIsVisible(propName), col.IsVisual,
                    reader.GetColumnDisplayIndex(propName),
                    reader.GetWordWrap(propName));
                PickerColumn addCol;

                MasterProperty masterprop = pickerParams.GetCatPropRef(propName);
                // Columns that map to a master property take its formatting. Other columns use the
                // configured culture.
                if (masterprop != null)
                {
                    addCol = new PickerColumn(col, getFormat(reader, col), displaySettings, masterprop);
                }
                else
                {
                    addCol = new PickerColumn(col, getFormat(reader, col), displaySettings, getCulture(reader, col));
                }

                _cols.Add(addCol);
            }

            // Resequence client column indexes so ALL are in order, based on display order:
            reSequenceColumns();
        }
        internal PickerColumnSet(InputHelperPickerParameters pickerParams,
            InputHelperPickerConfigReader reader)
        {
            // Build master column list for this view model:
            foreach (var col in pickerParams.ColumnInformation)
            {
                string propName = col.Name;

                var displaySettings = new PickerColumnDisplaySettings(_cols.Count + 1,
                propName, reader.GetDisplayName(propName, col.DisplayName),
                col.DisplayDataType,
                    col.IsTimeZoneIndependent || reader.GetIsTimeZoneIndependent(propName),
                    reader.GetWidth(propName),
                    getAlignment(reader, col), reader.GetIsVisible(propName), col.IsVisual,
                    reader.GetColumnDisplayIndex(propName),
                    reader.GetWordWrap(propName));
                PickerColumn addCol;

                MasterProperty masterprop = pickerParams.GetCatPropRef(propName);
                if (masterprop != null)
                {
                    addCol = new PickerColumn(col, getFormat(reader, col), displaySettings, masterprop);
                }
                else
                {
                    addCol = new PickerColumn(col, getFormat(reader, col), displaySettings, getCulture(reader, col));
                }

                _cols.Add(addCol);
            }

            // Resequence client column indexes so ALL are in order, based on display order:
            reSequenceColumns();
        }

        internal PickerColumnSet(ConfigPickerParameters pickerParams,
            ConfigPickerConfigReader reader)
        {
            // Build master column list for this view model:
            foreach (var col in pickerParams.ColumnInformation)
            {
                string propName = col.Name;
                var displaySettings = new PickerColumnDisplaySettings(_cols.Count + 1,
                propName, reader.GetDisplayName(propName, col.DisplayName),
                col.DisplayDataType,
                    col.IsTimeZoneIndependent || reader.GetIsTimeZoneIndependent(propName),
                    reader.GetWidth(propName),
                    getAlignment(reader, col), reader.GetIsVisible(propName), col.IsVisual,
                    reader.GetColumnDisplayIndex(propName),
                    reader.GetWordWrap(propName));
                var addCol = new PickerColumn(col, getFormat(reader, col), displaySettings, getCulture(reader, col));
                _cols.Add(addCol);
            }

            // Resequence client column indexes so ALL are in order, based on display order:
            reSequenceColumns();
        }

        internal PickerColumnSet(List<PickerColumn> pickerColumns)
        {
            _cols.AddRange(pickerColumns);
            // Resequence client column indexes so ALL are in order, based on display order:
            reSequenceColumns();
        }

        /// <summary>
        /// For ObjectPicker.
        /// </summary>
        /// <param name="pickerParams"></param>
        internal PickerColumnSet(ConfigObjectPickerParameters pickerParams)
        {
            // Build master column list for this view model:
            foreach (var col in pickerParams.ColumnInformation)
            {
                string propName = col.Name;
                var displaySettings = new PickerColumnDisplaySettings(_cols.Count + 1,
                    propName, col.DisplayName, col.DisplayDataType,
                    col.IsTimeZoneIndependent, null, null, true, col.IsVisual, col.DisplayIndex);
                var addCol = new PickerColumn(col, null, displaySettings, cultureName: null);
                _cols.Add(addCol);
            }

            // Resequence client column indexes so ALL are in order, based on display order:
            reSequenceColumns();
        }

        // Constructor used for Product Query Picker requests (catpropquerydlg.htm, ...):
        internal PickerColumnSet(OptionQueryPickerParameters pickerParams, OptionQueryPickerConfigReader reader)
        {
            // Build master column list for this view model:
            foreach (var col in pickerParams.ColumnInformation)
            {
                string propName = col.Name;
                var displaySettings = new PickerColumnDisplaySettings(_cols.Count + 1,
                        propName, reader.GetDisplayName(propName, col.DisplayName),
                        col.DisplayDataType,
                        col.IsTimeZoneIndependent || reader.GetIsTimeZoneIndependent(propName),
                        reader.GetWidth(propName),
                        getAlignment(reader, col), reader.GetIsVisible(propName), col.IsVisual,
                        reader.GetColumnDisplayIndex(propName),
                        reader.GetWordWrap(propName), reader.GetSourceAttribute(propName));

                var addCol = new PickerColumn(col, getFormat(reader, col), displaySettings, getCulture(reader, col));
                _cols.Add(addCol);
            }

            // Resequence client column indexes so ALL are in order, based on display order:
            reSequenceColumns();
        }

        // Constructor used for Model Variant Picker requests (modelvarpicker.htm, ...):
        internal PickerColumnSet(ModelVariantPickerParameters pickerParameters, ModelVariantPickerConfigReader reader)
        {
            // Build master column list for this view model:
            foreach (var col in pickerParameters.ColumnInformation)
            {
                string propName = col.Name;
                var displaySettings = new PickerColumnDisplaySettings(_cols.Count + 1,
                        propName, reader.GetDisplayName(propName, col.DisplayName),
                        col.DisplayDataType,
                        col.IsTimeZoneIndependent || reader.GetIsTimeZoneIndependent(propName),
                        reader.GetWidth(propName),
                        getAlignment(reader, col), reader.GetIsVisible(propName), false,
                        reader.GetColumnDisplayIndex(propName),
                        reader.GetWordWrap(propName));

                var addCol = new PickerColumn(col, getFormat(reader, col), displaySettings, getCulture(reader, col));
                _cols.Add(addCol);
            }

            // Resequence client column indexes so ALL are in order, based on display order:
            reSequenceColumns();
        }

        /// <summary>
        /// Re-sequence columns defined by client requests so that ID column is always first,
        /// and visual columns are in order provided by client, filling in any missing
        /// sequences as normal. Calculate column indexes per client that keep this ordering
        /// intact (to avoid missing columns client-side).
        /// </summary>
        void reSequenceColumns()
        {
            // The first column in request order is flagged as the ID column before any reordering,
            // so after sorting it may no longer be first.
            if (_cols.Count > 0)
                _cols[0].IsIdColumn = true;   //The NAME convention will come later (ID[N] in client language), can't use it here!

            // Process displayIndex (NOTE: -1 is a special value that KEEPS the calculated column order) for display columns:
            if (!_cols.Any(item => item.DisplaySettings.DisplayIndex > 0)) //When display index values are not present then we use auto-mapping or pick the easy way out.
            {
                int ddx = 0;
                foreach (PickerColumn col in _cols)
                {
                    col.FinalSortOrder = ddx++;
                }
            }
            else //Display Index are present we need to sort properly as below.
            {
                int tempSortOrder = 0;
                //Step #1 we run through the check and see what our final seq is going to look in theory from what the user provides.
                foreach (PickerColumn col in _cols.OrderBy(item => item.DisplaySettings.DisplayIndex).ThenBy(item => item.DisplaySettings.DisplayName))
                {
                    // A negative index takes the next position in the running sequence.
                    if (col.DisplaySettings.DisplayIndex < 0) //Set to -1 means figure it out
                    {
                        col.FinalSortOrder = tempSortOrder;
                        tempSortOrder++;
                    }
                    else //Otherwise the index is tempIndex (remember this is calculated) + + Display Index Set by User / Sysadmin whatever.
                    {
                        // A positive index is added to the running position. For example, with two
                        // -1 columns before it, index 3 gives 5. Ties and gaps are resolved in the
                        // next steps.
                        col.FinalSortOrder = (col.DisplaySettings.DisplayIndex + tempSortOrder);
                    }
                }

                //Step #2 we get the new array of PickerColumns we sorted on the above
                PickerColumn[] tempArray = _cols.OrderBy(item => item.FinalSortOrder).ThenBy(item => item.DisplaySettings.DisplayName).ToArray<PickerColumn>();

                //Step #3 we whip though the recent array and fix our Sort order so that it has NO GAPS, in the new FinalSortOrder.
                int tempSortOrder2 = 0;
                // Renumbers from 0 with no gaps, so the client sees positions 0 to n-1. Equal sort
                // values are ordered by display name.
                foreach (PickerColumn temp in tempArray)
                {
                    temp.FinalSortOrder = tempSortOrder2++;
                }

                //Step #4 we return the array back to _cols after one more time through new FinalSortOrder with now (hole) filled sortseq.
                _cols = _cols.OrderBy(item => item.FinalSortOrder).ThenBy(item => item.DisplaySettings.DisplayName).ToList();

            }
        }
        #endregion //Construction

        #region Accessors

        /// <summary>
        /// Number of columns in this view model.
        /// </summary>
        public int Count
        {
            get
            {
                return _cols.Count;
            }
        }
        /// <summary>
        /// Get the column at a specified index.
        /// </summary>
        /// <param name="index"></param>
        public PickerColumn this[int index]
        {
            get
            {
                return _cols[index];
            }
        }

        /// <summary>
        /// List the columns in the column set.
        /// </summary>
        public IEnumerable<PickerColumn> EnumColumns()
        {
            return _cols;
        }
        /// <summary>
        /// Get the index of a column.
        /// </summary>
        /// <param name="column"></param>
        public int IndexOf(PickerColumn column)
        {
            return _cols.IndexOf(column);
        }
        #endregion //Accessors

        #region Utility

        /// <summary>
        /// An explicit config format wins. A column named "Price" with no format from either source
        /// defaults to "0.00".
        /// </summary>
        static string getFormat(PickerConfigReaderBase config, PickerColumnInfo col)
        {
            string propName = col.Name;
            string format = config.GetFormat(propName);
            if (string.IsNullOrEmpty(format) && col.RawFormat == null)
            {
                // Following are the defaults if none specified; this is defined here,
                // and is not in <Picker> of the client XML because these cannot be
                // modified by normal means anyway (see BuildPicker JS method):
                if ("Price" == propName) format = "0.00";
            }
            return format;
        }

        static string getCulture(PickerConfigReaderBase config, PickerColumnInfo col)
        {
            string propName = col.Name;
            string culture = config.GetCulture(propName);
            return culture;
        }

        static string getDataType(PickerConfigReaderBase config, PickerColumnInfo col)
        {
            string propName = col.Name;
            string datatype = config.GetDataType(propName);
            return datatype;
        }
        /// <summary>
        /// With no configured alignment, booleans are centred and plain numbers are right-aligned.
        /// Date-formatted numbers and other types get null, which leaves the client default.
        /// </summary>
        static string getAlignment(PickerConfigReaderBase config, PickerColumnInfo col)
        {
            string propName = col.Name;
            string alignment = config.GetAlignment(propName);
            if (string.IsNullOrEmpty(alignment))
            {
                if (col.IsBoolean)
                    alignment = "center";
                else if (col.IsNumeric && !col.IsDateTime)
                    alignment = "right";
            }
            return alignment;
        }

        #endregion //Utility
    }
}
