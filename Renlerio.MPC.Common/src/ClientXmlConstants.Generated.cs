/*
 * Reserved identifiers for the no-selection option and the uncategorized group.
 */
namespace Renlerio.MPC.Common
{
    public static class ClientXmlConstants
    {
        public const string NoneOptionId = "_NOSEL";
        public const string Group_Uncategorized = "_NOGROUP";
    }
}
