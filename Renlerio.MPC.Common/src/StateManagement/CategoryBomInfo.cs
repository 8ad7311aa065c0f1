namespace Renlerio.MPC.Common.StateManagement
{
    /*
      BOM flags and describe the BOM rows in the file are:
   
      L = LineItem BOM
          When L is defined, all following properties are ignored.
          Column 3 is not used.
          
      N = Non-saveable information BOM
          This is typically used when merely displaying information that is 
          stored in another BOM or when there is no assembly. Column 3 is not used.
          
      A = Category of truly nested assembly
      M = Category of assembly with buildable children
      O = Nested options, the category does not build an assembly
      
      NOTES
      -----
      
      All L, N, M, A and O rows must be in continuous order within the propsheet. Properties 
      that are not BOM-related can appear anywhere in the propsheet. 
      Each set of BOM rows will describe a unique component or logical 
      grouping of options.
      
      There can be only one  L row, but there can be multiple N rows (which form a self-contained
      block of N rows). The BOM layout is defined as
      
      
      
      Row stack----------------
          Optional L row
          Optional N row(s)
          Optional A, M or O rows
      ---------------------------
      
      The column layout within the BOM row describes the properties that are 
      printed on the row. The columns are as follows:
      
      Column 0: Separator, unused
      Column 1: BOM Code (L, N, A, M, O)
      Column 2: Assembly or Option (Printed on an as-needed basis to keep the BOM rows as narrow as possible)
      Column 3: BOM Sequence, ZERO-BASED, for selecting options from a category 
                Note that this column is required within the engine, but is not output because the LineItem.BOM only shows validated options, so the position in the file
                is always synchronized
                REQUIRED FOR THE A ROW ONLY
      Column 4: Name
      Column 5: Description
      Column 6: Reserved for future Level       
      Column 7: Quantity
      Column 8: Price
      Column 9: Weight
      Column 10: Accounting Field
      Column 11: Bundle Specification (LineItem only)
    */
    public sealed class CategoryBomInfo
    {
        /// <summary>
        /// Null and LineItem are shared instances, so callers can compare them by reference.
        /// </summary>
        public static CategoryBomInfo Null { get; } = new CategoryBomInfo('\0', null!, 0, false);

        public static CategoryBomInfo LineItem { get; } = new CategoryBomInfo('L', null!, 0, false);

        public CategoryUsage Usage { get; }

        public string Assy { get; }

        public int BomSeq { get; }

        public bool AllowLinkToParent { get; }

        private CategoryBomInfo(char usage, string assy, int bomSeq, bool allowLinkToParent)
        {
            // The character code is cast straight to the enum, so the enum values have to match
            // the BOM flag letters.
            Usage = (CategoryUsage) usage;
            Assy = assy;
            BomSeq = bomSeq;
            AllowLinkToParent = allowLinkToParent;
        }

        internal static CategoryBomInfo Create(char usage, string assy, int bomSeq, bool allowLinkToParent = false)
        {
            switch (usage)
            {
                // Only A rows keep the parent-link flag; M and O always set it to false.
                case 'A': return new CategoryBomInfo(usage, assy, bomSeq, allowLinkToParent);
                case 'M':
                case 'O': return new CategoryBomInfo(usage, assy, bomSeq, false);
                // Every L row returns the single shared LineItem instance and ignores the assembly
                // and sequence, because an L row overrides every later property.
                case 'L': return LineItem;
            }

            // Letters not handled here, N included, return Null.
            return Null;
        }

    }
}
