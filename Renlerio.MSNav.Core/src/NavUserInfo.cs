/*
 * Holds a company name and user ID that only this assembly can set.
 */
namespace Renlerio.MSNav.Core
{

    public sealed class NavUserInfo
    {
        public string CompanyName { get; internal set; }
        public string UserId { get; internal set; }
    }

}
