using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.Utility
{
    public static class PropertyValuesHelper
    {
        /// <summary>
        /// Get Property values for all user options given.
        /// </summary>
        /// <param name="catId">Category Id</param>
        /// <param name="propId">Property Id</param>
        /// <param name="option">Option to retrieve the property values for</param>
        /// <returns>Enumerable list of Selections and property values.</returns>
        public static IEnumerable<Pair<ISelection, string>> GetPropertyValues(string catId, string propId, UserOption option)
        {
            if (option == null) return null;

            // ToList evaluates every selection right away, not lazily; a null option gives null,
            // not an empty list.
            return option.EnumSelections().Select(selection => new Pair<ISelection, string>(selection, GetPropertyValue(catId, propId, null, selection))).ToList();
        }

        /// <summary>
        /// Get the value of a property in a category sheet row given a value in the form category.property
        /// The selection arguement can be provided if the category option is unconfigured and you wish t use a specific selection.  
        /// Otherwise, the first matching selection will be used.
        /// </summary>
        /// <param name="catId">The category ID.</param>
        /// <param name="propId">The property ID.</param>
        /// <param name="engine">The compat engine.</param>
        /// <param name="selection">The optional selection to use, can be null.</param>
        /// <param name="wrapInQuotes">Optionally wrap text values in quotes.</param>
        /// <returns>Property value from the option</returns>
        public static string GetPropertyValue(string catId, string propId, CompatEngine engine = null, ISelection selection = null, bool wrapInQuotes = false)
        {
            if (engine == null)
            {
                // The engine comes from the selection's category first and from the current user
                // state otherwise.
                engine = (selection != null ? selection.Category.CompatEngine : null) ?? UserState.Util.GetEngineDirect(UserState.Get(true));
            }

            Debug.Assert(engine != null);
            return getPropertyValueImpl(catId, propId, engine, selection, wrapInQuotes);
        }

        /// <summary>
        /// Get the value of a property in a category sheet row given a value in the form category.property
        /// The first category configuration found is used.  
        /// </summary>
        /// <param name="engine">The compat engine.</param>
        /// <param name="comboValue">The category.property value.</param>
        /// <param name="defaultValue">The value to use in the event the value cannot be determined.</param>
        public static T GetCategoryPropertyValueFromCombo<T>(CompatEngine engine, string comboValue, T defaultValue = default(T))
        {
            Debug.Assert(engine != null);
            // Values need brackets and a dot, as in "[cat.prop]"; anything else returns
            // defaultValue.
            if (comboValue.Contains("[") && comboValue.Contains("]") && comboValue.Contains("."))
            {
                string plainValue = comboValue.Replace("[", string.Empty).Replace("]", string.Empty);
                // The split is at the first dot, so the property id keeps any later dots.
                int index = StringExt.IndexOf(plainValue, ".");
                string categoryId = plainValue.Substring(0, index);
                string propertyId = plainValue.Substring(index + 1);
                return getCategoryPropertyValue(engine, categoryId, propertyId, defaultValue);
            }
            else
            {
                return defaultValue;
            }
        }

        private static T getPropValue<T>(UserProperty prop, CompatEngine engine, Selection sel, T defaultValue = default(T))
        {
            try
            {
                if (sel == null)
                {
                    return defaultValue;
                }

                if (prop == null)
                {
                    return defaultValue;
                }

                var value = engine.GetPropValue(sel, prop.Row);
                if (value != null)
                {
                    try
                    {
                        // A failed conversion is logged and rethrown, then wrapped again by the
                        // outer catch below.
                        return (T)Convert.ChangeType(value, typeof(T));
                    }
                    catch (Exception e)
                    {
                        string message = string.Format("Error converting Property Value of '{0}' for property '{1}' to type of '{2}'.", value, prop.Id, typeof(T).Name);
                        Renlerio.Common.Utility.Log.WriteException(e, message);
                        throw new Exception(message, e);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(prop != null ? "Error retrieving Property Value for property '" + prop.Id + "'." : "Error retrieving Property Value for property.", e);
            }
            // A null property value from the engine ends up here and returns defaultValue.
            return defaultValue;
        }

        private static T getCategoryPropertyValue<T>(CompatEngine engine, string categoryId, string propId, T defaultValue = default(T))
        {
            var cat = engine.CategoryOptionInfo;

            Selection selection = cat.EnumSelections().FirstOrDefault(x => x.Category.Id.AreEqual(categoryId));

            if (categoryId.IsEqualTo("MPC"))
            {
                // MPC values are converted to T; a value that cannot be converted gives defaultValue.
                string mpcValue = getPropertyValueImpl(categoryId, propId, engine, null);
                try
                {
                    return (T)Convert.ChangeType(mpcValue, typeof(T));
                }
                catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
                {
                    return defaultValue;
                }
            }
            else if (selection == null)
            {
                return defaultValue;
            }
            var prop = selection.Category.GetProperty(propId);
            return getPropValue<T>(prop, engine, selection, defaultValue);
        }

        private static string getPropertyValueImpl(string catId, string propId, CompatEngine engine, ISelection selection = null, bool wrapInQuotes = false)
        {
            string notAvailable = PropSheetCalcError.NotAvailable.ToString();
            var cat = engine.CategoryOptionInfo;

            if (catId.IsEqualTo("MPC"))
            {
                // ToEnumValue falls back to totalprice for unknown ids, so the id is compared as
                // well to tell a real totalprice from an unknown name.
                var sysProp = propId.ToLowerInvariant().ToEnumValue(SystemProperty.totalprice);
                if (sysProp != SystemProperty.totalprice || propId.IsEqualTo("totalprice"))
                {
                    return wrapInQuotes ? "\"" + cat.PropSheet.GetSystemProperty(sysProp) + "\"" : cat.PropSheet.GetSystemProperty(sysProp);
                }
                else if (engine.UserState.ConfigContext.TryGetContextVariable(propId, out var x))
                {
                    return wrapInQuotes ? "\"" + x.Value + "\"" : x.Value;
                }
                else return notAvailable;
            }
            else if (catId.IsEqualTo("ALL_CATEGORIES"))
            {
                return "Not yet implemented.";
            }

            UserProperty prop = !string.IsNullOrWhiteSpace(catId) ? cat.GetProperty(catId, propId) : null;

            var selectionMatchingCat = selection;
            // The given selection is used only when its category matches; otherwise the first
            // selection in that category is taken.
            if (selectionMatchingCat == null || !selection.Category.Id.IsEqualTo(catId))
            {
                selectionMatchingCat = cat.EnumSelections().FirstOrDefault(s => catId.IsEqualTo(s.Category.Id));
            }

            // A missing property or selection gives the NotAvailable marker instead of null.
            object prop_value = (selectionMatchingCat != null) && (prop != null) ? engine.GetPropValue(selectionMatchingCat, prop.Row) : notAvailable;

            var propValueText = prop_value?.ToString() ?? notAvailable;
            // Quotes are added only around Text properties; other types come back unquoted even
            // when wrapInQuotes is set.
            return (prop != null && prop.DataType == PropertyDataType.Text) && wrapInQuotes ? "\"" + propValueText + "\"" : propValueText;
        }
    }
}
