namespace Renlerio.Common.Configuration.Settings
{
    /// <summary>
    /// Marks setting as common to one or more Renlerio systems and able to be marked as "favorities" by the user.
    /// </summary>
    public sealed class CommonFavoriteAttribute : SystemFavoriteSettingAttribute
    {
        /// <summary>
        /// Sets a fixed category, so every common favorite is grouped under the same "Common
        /// Settings" heading.
        /// </summary>
        public CommonFavoriteAttribute() :
            base("Common Settings")
        {
            
        }
    }
}
