// Stands for FarPoint.CalcEngine.FunctionInfo: the contract of a custom function that formulas call
// by name once it is registered with a sheet's data model (DefaultSheetDataModel.AddCustomFunction).
namespace FarPoint.CalcEngine
{
    public abstract class FunctionInfo
    {
        /// <summary>The name formulas call the function by (matched without regard to case).</summary>
        public abstract string Name { get; }
        public abstract int MinArgs { get; }
        public abstract int MaxArgs { get; }

        /// <summary>
        /// True when argument i may be passed as a CalcReference; otherwise a reference argument is
        /// replaced by the value of the cell it names.
        /// </summary>
        public virtual bool AcceptsReference(int i) => false;

        /// <summary>True when the function must be evaluated on every recalculation.</summary>
        public virtual bool IsVolatile() => false;

        /// <summary>
        /// Computes the result from the argument values: null for an empty cell, double, string,
        /// bool, CalcError, or a CalcReference where accepted. The result may be any of those.
        /// </summary>
        public abstract object Evaluate(object[] args);
    }
}
