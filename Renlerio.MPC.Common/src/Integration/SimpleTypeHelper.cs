using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration;
using System;
using System.Xml.Serialization;


namespace Renlerio.MPC.Common.Integration
{
    /// <summary>
    /// Sorts property types into simple ones that map to a standard integration data type and
    /// complex ones that do not. The two methods test the same type lists in the same order and
    /// must be kept in step.
    /// </summary>
    public static class SimpleTypeHelper
    {
        /// <summary>
        /// Returns if the Type is not a simple data type.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool IsComplexType(Type type)
        {
            if (type == typeof(bool) || type == typeof(bool?))
                return false;
            // DateTime is grouped with the numeric types here and in the name lookup below.
            if (type == typeof(short) || type == typeof(short?) ||
                type == typeof(long) || type == typeof(long?) ||
                type == typeof(int) || type == typeof(int?) ||
                type == typeof(decimal) || type == typeof(decimal?) ||
                type == typeof(double) || type == typeof(double?) ||
                type == typeof(float) || type == typeof(float?) ||
                type == typeof(DateTime) || type == typeof(DateTime?))
                return false;
            // Only byte is listed, so sbyte, char, ushort, uint, ulong and Guid are treated as
            // complex.
            if (type == typeof(string) || type == typeof(byte))
                return false;
            var type2 = Nullable.GetUnderlyingType(type) ?? type;
            // Both nullable and plain enums pass here; GetUnderlyingType returns null for a
            // non-nullable type, so the type itself is tested then.
            if (type2 != null && type2.IsEnum)
                return false;

            return true;
        }

        /// <summary>
        /// Returns a standardized name for the simple integration data type
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetSimpleDataTypeName(Type type)
        {
            if (type == typeof(bool) || type == typeof(bool?))
                return "Boolean";
            if (type == typeof(short) || type == typeof(short?) ||
                type == typeof(long) || type == typeof(long?) ||
                type == typeof(int) || type == typeof(int?) ||
                type == typeof(decimal) || type == typeof(decimal?) ||
                type == typeof(double) || type == typeof(double?) ||
                type == typeof(float) || type == typeof(float?) ||
                type == typeof(DateTime) || type == typeof(DateTime?))
                return "Number";
            if (type == typeof(string) || type == typeof(byte))
                return "Text";
            var type2 = Nullable.GetUnderlyingType(type) ?? type;
            if (type2 != null && type2.IsEnum)
                return "Text";

            // Empty marks a complex type, matching IsComplexType returning true.
            return string.Empty;
        }
    }
}
