/*
 * Outcomes of a property display state formula; zero means Enabled.
 */
namespace Renlerio.MPC.Common
{
    public enum PropertyDisplayStateFormulaResult
    {
        Enabled = 0,
        Hidden,
        ReadOnly,
    }
}
