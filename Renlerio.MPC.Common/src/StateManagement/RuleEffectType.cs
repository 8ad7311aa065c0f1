/*
 * Fixes rule effect codes explicitly; an unset field defaults to 0, which is Excluded.
 */
namespace Renlerio.MPC.Common.StateManagement
{
    public enum RuleEffectType
    {
        Excluded = 0,
        Required = 1,
        Allowed = 2
    }
}
