/*
 * Holds one constant, an upper-case, hyphenated role name string.
 */
namespace Renlerio.MSNav.Core
{
    public static class NavRoles
    {
        public const string RenlerioUser = "RENLERIO-USER";
    }
}
