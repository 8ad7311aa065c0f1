namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Row positions of the standard properties in a category property sheet, with the block rows
    /// that mark its property range.
    /// </summary>
    public sealed class CategoryPropSheetInfo
    {
        /// <summary>
        /// The row in the Category propsheet dedicated to the Top BOM.
        /// </summary>
        public int TopRow;

        /// <summary>
        /// The row in the Category propsheet dedicated to the Bottom BOM.
        /// </summary>
        public int BottomRow;

        /// <summary>
        /// The row in the Category propsheet dedicated to the Option propName.
        /// </summary>
        public int OptionRow;

        /// <summary>
        /// The row in the Category propsheet dedicated to the Description propName.
        /// </summary>
        public int DescRow;

        /// <summary>
        /// The row in the Category propsheet dedicated to the Base Price propName.
        /// </summary>
        public int PriceRow;

        /// <summary>
        /// The row in the Category propsheet dedicated to the SavedPrice propName.
        /// </summary>
        public int SavedPriceRow;

        /// <summary>
        /// The row in the Category propsheet dedicated to the Quantity propName.
        /// </summary>
        public int QtyRow;

        /// <summary>
        /// The row in the Category propsheet dedicated to the Category ID propName.
        /// </summary>
        public int CatIdRow;

        /// <summary>
        /// The row in the Category propsheet dedicated to the Subcategory ID propName.
        /// </summary>
        public int SubCatIdRow;

        /// <summary>
        /// The row in the Category propsheet dedicated to the Supercategory ID propName.
        /// </summary>
        public int SuperCatIdRow;

        /// <summary>
        /// The row in the Category propsheet dedicated to the Category Description propName.
        /// </summary>
        public int CatDescRow;

        /// <summary>
        /// The row in the Category propsheet dedicated to the saved Category Sequence Number propName.
        /// </summary>
        public int CatSeqNoRow;

        /// <summary>
        /// The row in the Category propsheet dedicated to the Subcategory Description propName.
        /// </summary>
        public int SubCatDescRow;

        /// <summary>
        /// The row in the Category propsheet dedicated to the Supercategory Description propName.
        /// </summary>
        public int SuperCatDescRow;

        /// <summary>
        /// The row in the Category propsheet dedicated to the Record ID propName.
        /// </summary>
        public int RecordIdRow;

        /// <summary>
        /// The (Excel) offset to the rule flag.  This is not a standard Excel row number.
        /// </summary>
        public int RuleFlagOffset;

        /// <summary>
        /// The first propName or placeholder row.
        /// </summary>
        public int FirstPropRow;

        /// <summary>
        /// The row in the Category propsheet dedicated to the ExtractStateValue/ExtractStateExpression propName.
        /// </summary>
        public int CatStateFormulaRow;

        /// <summary>
        /// The row in the Category propsheet dedicated to the ExtractRuntimeValue/ExtractRuntimeExpression propName.
        /// </summary>
        /// <remarks>
        /// Weight cannot always be expressed by values that are computed, which is why this function is supplied.
        /// </remarks>
        public int CatRuntimeFormulaRow;

        /// <summary>
        /// The row in the Category propsheet dedicated to the HostOption ID propName.
        /// </summary>
        public int HostOptionIdRow;

        /// <summary>
        /// The first Catagory "static" (i.e. readOnly) propName.
        /// </summary>
        public int FirstStaticRow;

        /// <summary>
        /// The first row in the Category propsheet dedicated to the OptionState propName.
        /// </summary>
        public int OptionStateRow;

        /// <summary>The first Category propName that triggers a recalculation of the child configuration.</summary>
        public int ChildConfigTriggerRow;

        /// <summary>The first row dedicated to Category propNames that reflect the CalculationStatus of the child configuration.</summary>
        public int ChildControlStateRow;

        /// <summary>
        /// The propName in the Category propsheet dedicated to the HasErrors propName.
        /// </summary>
        public int HasErrorsRow;

        public bool ContainsRow(int r)
        {
            // The range is inclusive on both ends, from FirstPropRow up to BottomRow.
            return r >= FirstPropRow && r <= BottomRow;
        }

        public int LastPropRow
        {
            // Zero means no static rows, so properties run up to BottomRow; otherwise they end on
            // the row just before the first static row.
            get { return FirstStaticRow == 0 ? BottomRow : FirstStaticRow - 1; }
        }
    }
}
