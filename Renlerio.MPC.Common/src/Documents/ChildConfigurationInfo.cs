/*
 * Holds a Selection together with its CompatEngine, both fixed at construction.
 */
namespace Renlerio.MPC.Common.Documents;

public class ChildConfigurationInfo
{
    public ChildConfigurationInfo(Selection sel, CompatEngine engine)
    {
        Sel = sel;
        Engine = engine;
    }

    public Selection Sel { get; }

    public CompatEngine Engine { get; }
}
