/*
 * Adds GetEnumDescription to any enum value. It returns the text of the member's Description
 * attribute when one is present and the member name otherwise; for example, a member marked
 * [Description("Text")] yields Text.
 */
using System;
using System.ComponentModel;

namespace Renlerio.TableDesigner.Support.PropertyDefaults.Model
{
    public static class Extensions
    {
        public static string GetEnumDescription(this Enum enumValue)
        {
            // The field is looked up by the value's ToString name, so the value must be a single
            // named member. Otherwise GetField returns null and this line throws
            // NullReferenceException.
            var descriptionAttributes = (DescriptionAttribute[])enumValue.GetType().GetField(enumValue.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);

            if ((descriptionAttributes != null) && (descriptionAttributes.Length > 0))
            {
                return descriptionAttributes[0].Description;
            }

            return enumValue.ToString();
        }
    }
}
