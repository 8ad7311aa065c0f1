/*
 * An attribute placing a setting under a named favorites category. CommonFavoriteAttribute derives
 * from it with a fixed category name.
 */
namespace Renlerio.Common.Configuration.Settings
{
    public class SystemFavoriteSettingAttribute : MetadataAttributeBase
    {
        public SystemFavoriteSettingAttribute(string categoryName)
        {
            CategoryName = categoryName;
        }

        public string CategoryName { get; }
    }
}
