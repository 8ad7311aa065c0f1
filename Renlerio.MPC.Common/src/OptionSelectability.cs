/*
 * Levels of how an option may be selected, starting at None.
 */
namespace Renlerio.MPC.Common
{
    public enum OptionSelectability
    {
        None = 0,
        OneOption,
        SingleInstance,
        MultipleInstances,
    }
}
