/*
 * Declares typed access to named properties; the getter also takes a default of type T.
 */
namespace Renlerio.Common.Configuration.Settings
{
	internal interface IConfigElement
	{
		T GetPropertyValue<T>(string propertyName, T defaultValue);

		void SetPropertyValue<T>(string name, T value);
	}
}
