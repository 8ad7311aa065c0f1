/*
 * Display states a client element can take, explicitly numbered from Enabled at zero through the
 * lock variants to Checked at 13.
 */
namespace Renlerio.MPC.Common
{
    public enum ClientDisplayState
    {
        Enabled = 0,
        Disabled = 1,
        Hidden = 2,
        Locked = 3,
        CategoryLocked = 4,
        CategoryOptionLocked = 5,
        CategoryPropertyLocked = 6,
        OptionFullyLocked = 7,
        OptionLocked = 8,
        OptionPropertyLocked = 9,
        PropertyLocked = 10,
        AllowIncompatOption = 11,
        HideIncompatOption = 12,
        Checked = 13
        
    }
}
