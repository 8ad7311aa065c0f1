// Rows that the calc-engine data services (DAL/Services) read from a publish set's CT_* tables.
namespace Renlerio.MPC.Common.DAL.Models
{
    /// <summary> A category of a series and the prop-sheet rows that its properties and formulas occupy. </summary>
    public class CalcEngineCategoryPropSheetInfoDto
    {
        public string CatId { get; set; }
        public int? FirstPropRow { get; set; }
        public int? BotRow { get; set; }
        public int? CatRuntimeFormulaRow { get; set; }
        public int? CatStateFormulaRow { get; set; }
    }

    /// <summary> A formula and where it is used: the property (of a category) whose source it is, and the option. </summary>
    public class CalcEngineFormulaUsageDto
    {
        public string FormulaId { get; set; }
        public string FormulaType { get; set; }
        public string FormulaText { get; set; }
        public string OptionId { get; set; }
        public string PropId { get; set; }
        public string CategoryId { get; set; }
    }

    /// <summary> A category's state formula (CT_SeriesCat.CatStateFormula). </summary>
    public class CalcEngineCatStateFormulaUsageDto
    {
        public string FormulaId { get; set; }
        public string FormulaType { get; set; }
        public string FormulaText { get; set; }
        public string OptionId { get; set; }
        public string CategoryId { get; set; }
    }

    /// <summary> A property's state (hide) formula (CT_CatProp.HideFormula). </summary>
    public class CalcEnginePropStateFormulaUsageDto
    {
        public string FormulaId { get; set; }
        public string FormulaType { get; set; }
        public string FormulaText { get; set; }
        public string OptionId { get; set; }
        public string PropId { get; set; }
    }

    /// <summary> A property's error formula (CT_CatProp.ErrorFormula). </summary>
    public class CalcEngineErrorFormulaUsageDto
    {
        public string FormulaId { get; set; }
        public string FormulaType { get; set; }
        public string FormulaText { get; set; }
        public string OptionId { get; set; }
        public string PropId { get; set; }
    }

    /// <summary> A match property: its value is the property it references (MatchPropRef). </summary>
    public class CalcEngineMatchPropFormulaUsageDto
    {
        public string CategoryId { get; set; }
        public string PropId { get; set; }
        public string OptionId { get; set; }
        public string FormulaType { get; set; }
        public string MatchPropRef { get; set; }
    }

    /// <summary> A lookup property: the lookup table and the field of it that gives the value. </summary>
    public class CalcEngineLookupPropFormulaUsageDto
    {
        public string CategoryId { get; set; }
        public string PropId { get; set; }
        public string OptionId { get; set; }
        public string FormulaType { get; set; }
        public string LookupTableName { get; set; }
        public string LookupFieldName { get; set; }
    }

    /// <summary> A field property: its value is a field of the category's runtime list or runtime category row. </summary>
    public class CalcEngineFieldPropFormulaUsageDto
    {
        public string CategoryId { get; set; }
        public string PropId { get; set; }
        public string OptionId { get; set; }
        public string FormulaType { get; set; }
    }

    /// <summary> The runtime-list formula (RuntimeType 'L') of the list that a property draws from. </summary>
    public class CalcEngineRuntimeListFormulaUsageDto
    {
        public string FormulaId { get; set; }
        public string FormulaType { get; set; }
        public string FormulaText { get; set; }
        public string OptionId { get; set; }
        public string CatId { get; set; }
        public string PropId { get; set; }
    }

    /// <summary> The runtime-list formula of a runtime category's list. </summary>
    public class CalcEngineRuntimeCatFormulaUsageDto
    {
        public string FormulaId { get; set; }
        public string FormulaType { get; set; }
        public string FormulaText { get; set; }
        public string OptionId { get; set; }
        public string CategoryId { get; set; }
    }

    /// <summary> A runtime category of a series and the runtime list its options come from. </summary>
    public class CalcEngineRuntimeCatDto
    {
        public string CategoryId { get; set; }
        public string RuntimeListId { get; set; }
    }

    /// <summary> A runtime list that a property of a category draws from. </summary>
    public class CalcEngineCategoryRuntimeListIdDto
    {
        public string CategoryId { get; set; }
        public string PropertyId { get; set; }
        public string ListId { get; set; }
    }

    /// <summary> A runtime list's definition (CT_ListMaster). </summary>
    public class CalcEngineRuntimeListDto
    {
        public string ListId { get; set; }
        public string DependsOn { get; set; }
        public int Behavior { get; set; }
        public string ColumnMappings { get; set; }
    }
}
