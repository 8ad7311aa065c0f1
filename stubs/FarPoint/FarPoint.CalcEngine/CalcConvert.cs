// Stands for FarPoint.CalcEngine.CalcConvert: conversion of calc values the way formulas convert
// them (only ToBool is used by the product).
using System;
using System.Globalization;

namespace FarPoint.CalcEngine
{
    public static class CalcConvert
    {
        /// <summary>
        /// A bool is itself, a number is true when nonzero, "TRUE"/"FALSE" (any case) and numeric
        /// text convert like their values, null is false; anything else throws InvalidCastException.
        /// </summary>
        public static bool ToBool(object value)
        {
            switch (value)
            {
                case null: return false;
                case bool b: return b;
                case BooleanExpression be: return be.Value;
                case string s:
                    if (bool.TryParse(s.Trim(), out var parsed)) return parsed;
                    if (double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out var d)) return d != 0;
                    break;
                case IConvertible c when !(value is DateTime) && !(value is char):
                    return Convert.ToDouble(c, CultureInfo.InvariantCulture) != 0;
            }
            throw new InvalidCastException($"Cannot convert {value} to a boolean.");
        }
    }
}
