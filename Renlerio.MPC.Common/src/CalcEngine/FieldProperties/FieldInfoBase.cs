/*
 * Models list-lookup fields, each of which fills a target property from one column of a source
 * list, and renders the formula that performs the lookup. The base type holds the target and
 * source coordinates and picks the lookup function from the target data type and date flag. Each
 * of the two subclasses builds its own formula text: one from a category id, the other from the
 * property the list is sourced by plus an optional dynamic-query key. Equality is by value and
 * includes the formula text, so subclass-specific data takes part in comparisons through that
 * string.
 */
using System;
using System.Collections.Generic;
using Renlerio.CalcEngine;
using Renlerio.Core.Utility.Diagnostics;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.CalcEngine.FieldProperties
{
    internal abstract class FieldInfoBase
    {
        public string TargetPropId { get; }
        public string TargetDataType { get; }
        public bool IsDateTime { get; }
        public string SourceListId { get; }
        public string SourceListColumn { get; }
        public int TargetRow { get; }

        /// <summary>
        /// Derived on each read from TargetDataType and IsDateTime, so it always agrees with the
        /// constructor arguments.
        /// </summary>
        public string FunctionName => getFieldFunctionName(TargetDataType, IsDateTime);

        protected FieldInfoBase(string targetPropId, string targetDataType, bool isDateTime, string sourceListId, string sourceListColumn, int targetRow)
        {
            TargetPropId = targetPropId;
            TargetDataType = targetDataType;
            IsDateTime = isDateTime;
            SourceListId = sourceListId;
            SourceListColumn = sourceListColumn;
            TargetRow = targetRow;
        }

        public override string ToString() => Diag.Props(this);

        /// <summary>
        /// Maps "Boolean" to LISTVALUEBOOL, and "Number" to LISTVALUEDATE when isDateTime is true
        /// or LISTVALUENUM when it is false; any other type, including null, falls back to
        /// LISTVALUE.
        /// </summary>
        private static string getFieldFunctionName(string dataType, bool isDateTime)
        {
            switch (dataType)
            {
                case nameof(Boolean): return "LISTVALUEBOOL";
                case "Number": return isDateTime ? "LISTVALUEDATE" : "LISTVALUENUM";
            }

            return "LISTVALUE";
        }

        public abstract string FieldFormulaText { get; }

        /// <summary>
        /// One shared instance; it compares field values rather than references.
        /// </summary>
        public static IEqualityComparer<FieldInfoBase> EqualityComparer { get; } = new FieldInfoBaseEqualityComparer();

        protected class FieldInfoBaseEqualityComparer : IEqualityComparer<FieldInfoBase>
        {
            public virtual bool Equals(FieldInfoBase x, FieldInfoBase y)
            {
                if (ReferenceEquals(x, y)) return true;
                // Two nulls were already caught by the reference check, so reaching here with one
                // null means the pair differs.
                if (ReferenceEquals(x, null)) return false;
                if (ReferenceEquals(y, null)) return false;
                // The runtime type must match, so a RuntimeCatFieldInfo never equals a
                // RuntimeListFieldInfo even when every base field matches.
                if (x.GetType() != y.GetType()) return false;
                // FieldFormulaText is compared last; it embeds subclass data such as CatId, so two
                // instances differing only there are still unequal.
                return x.TargetPropId == y.TargetPropId && x.TargetDataType == y.TargetDataType && x.IsDateTime == y.IsDateTime && x.SourceListId == y.SourceListId && x.SourceListColumn == y.SourceListColumn && x.TargetRow == y.TargetRow && x.FieldFormulaText == y.FieldFormulaText;
            }

            public virtual int GetHashCode(FieldInfoBase obj)
            {
                // Mixes the same fields that Equals compares, so equal instances produce equal
                // hashes; null strings contribute 0, and each step multiplies by 397 before
                // XOR-ing in the next field.
                var hashCode = obj.TargetPropId != null ? obj.TargetPropId.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (obj.TargetDataType != null ? obj.TargetDataType.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ obj.IsDateTime.GetHashCode();
                hashCode = (hashCode * 397) ^ (obj.SourceListId != null ? obj.SourceListId.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (obj.SourceListColumn != null ? obj.SourceListColumn.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ obj.TargetRow;
                hashCode = (hashCode * 397) ^ (obj.FieldFormulaText != null ? obj.FieldFormulaText.GetHashCode() : 0);
                return hashCode;
            }
        }
    }

    internal class RuntimeCatFieldInfo : FieldInfoBase
    {
        public RuntimeCatFieldInfo(string targetPropId, string targetDataType, bool isDateTime, string sourceListId, string sourceListColumn, int targetRow, string catId) :
            base(targetPropId, targetDataType, isDateTime, sourceListId, sourceListColumn, targetRow)
        {
            CatId = catId;
        }

        public string CatId { get; set; }

        /// <summary>
        /// Reference to the runtime formula property of this category, passed as the sixth argument
        /// of the lookup call.
        /// </summary>
        public string RuntimeCatFormulaPropRef => AdapterIds.MakeRuntimeCatFormulaPropRef(CatId).ToString();

        /// <summary>
        /// Property code for the category's SalesCode property, used as the lookup key argument.
        /// </summary>
        public string CatSalesCodePropCode => new PropertyReference(CatId, "SalesCode", false).ToPropCode();

        /// <summary>
        /// With FunctionName LISTVALUENUM, list "L1", column 3, row 12 and CatId "C7" this yields
        /// LISTVALUENUM("L1", &lt;sales code&gt;, "", 3, 12, &lt;formula ref&gt;, "C7").
        /// </summary>
        public override string FieldFormulaText => $"{FunctionName}(\"{SourceListId}\", {CatSalesCodePropCode}, \"\", {SourceListColumn}, {TargetRow}, {RuntimeCatFormulaPropRef}, \"{CatId}\")";
    }

    internal class RuntimeListFieldInfo : FieldInfoBase
    {
        public RuntimeListFieldInfo(PropertyReference propSourcedByThisList, string targetPropId, string targetDataType, bool isDateTime, string sourceListId, string sourceListColumn, int targetRow, FormulaTokenBase mappingTarget, int dqRow) :
            base(targetPropId, targetDataType, isDateTime, sourceListId, sourceListColumn, targetRow)
        {
            PropSourcedByThisList = propSourcedByThisList;
            MappingTarget = mappingTarget;
            DqRow = dqRow;

            // The runtime-list key becomes an extra trailing argument only when the source
            // property has a positive dynamic-query row; otherwise it is null and interpolates as
            // nothing.
            SourceRuntimeListKey = DqRow > 0
                ? $", {AdapterIds.MakeRuntimeListPropRef(propSourcedByThisList)}"
                : null;
        }

        public PropertyReference PropSourcedByThisList { get; }
        public FormulaTokenBase MappingTarget { get; }
        public int DqRow { get; }
        public string SourceRuntimeListKey { get; }

        /// <summary>
        /// A target row of 0 means no prop-sheet row was found for the target, and the formula then
        /// falls back to the mapping target itself.
        /// </summary>
        public const int DepRow = 0;
        /// <summary>
        /// Empty, so the third lookup argument renders as a blank slot between commas.
        /// </summary>
        public const string SourceDepValue = "";

        /// <summary>
        /// Example: list "L1", property key "P", column 3, row 12, DqRow 0 gives LISTVALUENUM("L1",
        /// [.P] , , 3, 12); with DqRow 5 the runtime-list reference is appended after 12. With row
        /// 0 the result is whatever MappingTarget renders, or null when it is absent.
        /// </summary>
        public override string FieldFormulaText => TargetRow == DepRow
            ? MappingTarget?.GetFormulaText()
            : $"{FunctionName}(\"{SourceListId}\", [.{PropSourcedByThisList.PropertyKey}] , {SourceDepValue}, {SourceListColumn}, {TargetRow}{SourceRuntimeListKey})";

        public static IEqualityComparer<RuntimeListFieldInfo> EqualityComparer { get; } = new RuntimeListFieldInfoEqualityComparer();

        private class RuntimeListFieldInfoEqualityComparer : FieldInfoBaseEqualityComparer
        {
            /// <summary>
            /// Requires the base comparison to succeed and then also compares the source property,
            /// mapping target, dynamic-query row and runtime-list key.
            /// </summary>
            public bool Equals(RuntimeListFieldInfo x, RuntimeListFieldInfo y)
            {
                return base.Equals(x, y) && Equals(x.PropSourcedByThisList, y.PropSourcedByThisList) && Equals(x.MappingTarget, y.MappingTarget) && Equals(x.DqRow, y.DqRow) && Equals(x.SourceRuntimeListKey, y.SourceRuntimeListKey);
            }

            /// <summary>
            /// Hashes only the list-specific fields, in the same order this Equals compares them.
            /// </summary>
            public int GetHashCode(RuntimeListFieldInfo obj)
            {
                unchecked
                {
                    var hashCode = obj.PropSourcedByThisList != null ? getPropertyReferenceHashCode(obj.PropSourcedByThisList) : 0;
                    hashCode = (hashCode * 397) ^ (obj.MappingTarget?.GetHashCode() ?? 0);
                    hashCode = (hashCode * 397) ^ obj.DqRow;
                    hashCode = (hashCode * 397) ^ (obj.SourceRuntimeListKey?.GetHashCode() ?? 0);
                    return hashCode;
                }
            }

            /// <summary>
            /// Hashes a PropertyReference by its category and property keys only, treating a null
            /// key as 0.
            /// </summary>
            private static int getPropertyReferenceHashCode(PropertyReference obj)
            {
                unchecked
                {
                    var hashCode = obj.CategoryKey?.GetHashCode() ?? 0;
                    hashCode = (hashCode * 397) ^ (obj.PropertyKey?.GetHashCode() ?? 0);
                    return hashCode;
                }
            }
        }
    }
}
