/*
 * An attribute flagging a setting as web only. The flag defaults to true.
 */
namespace Renlerio.Common.Configuration.Settings
{
	public class WebOnlySettingAttribute : MetadataAttributeBase
	{
		public WebOnlySettingAttribute(bool webOnly = true)
		{
            WebOnly = webOnly;
        }

		public bool WebOnly { get; }

	}
}
