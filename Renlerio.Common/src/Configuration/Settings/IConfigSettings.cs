/*
 * Declares a settings factory whose covariant T implements IConfigSettingsImpl and has a
 * parameterless constructor.
 */
namespace Renlerio.Common.Configuration.Settings
{
	internal interface IConfigSettings<out T> where T : IConfigSettingsImpl, new()
	{
		T CreateSettings(bool factorOverrides);
	}
}
