/*
 * Describes a formula by id, result type and text, all fixed at construction. A string type code
 * is mapped to DiagFormulaType case-insensitively. ExtPriceFormula is a shared predefined numeric
 * formula that multiplies price by quantity.
 */
using System;
using System.Diagnostics;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common
{
    [DebuggerDisplay("DiagFormula - Id: {Id} - Type: {Type}")]
    public class DiagFormula
    {
        public const string ChildSeriesModelListFormulaId = "__ChildSeriesModelList__NotifyEvalFormula__";
        public const string TotalPriceFormulaId = "TotalPrice";

        public static readonly DiagFormula ExtPriceFormula = new DiagFormula("ExtPrice", DiagFormulaType.N, "[.Price] * [.Quantity]");

        public DiagFormula(string id, string typeCode, string text) : this(id, getFilterType(typeCode), text)
        {
        }

        public DiagFormula(string id, DiagFormulaType type, string text)
        {
            Id = id;
            Type = type;
            Text = text;
        }

        public string Id { get; }
        public DiagFormulaType Type { get; }
        public string Text { get; }

        private static DiagFormulaType getFilterType(string type)
        {
            // Null, blank or unrecognised codes give None. For example, "Bool" lowers to "bool"
            // and gives B, while "decimal" gives None.
            if (string.IsNullOrWhiteSpace(type)) return DiagFormulaType.None;
            switch (type.ToLower())
            {
                case "text":
                case "t":
                    return DiagFormulaType.T;
                case "number":
                case "n":
                    return DiagFormulaType.N;
                case "boolean":
                case "bool":
                case "b":
                    return DiagFormulaType.B;
            }

            return DiagFormulaType.None;
        }
    }
}
