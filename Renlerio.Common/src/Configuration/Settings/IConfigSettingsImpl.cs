namespace Renlerio.Common.Configuration.Settings
{
	/// <summary>
	/// Marks a class that holds one group of settings read from the settings file, so that
	/// <see cref="IConfigSettings{T}"/> can create it.
	/// </summary>
	public interface IConfigSettingsImpl
	{
	}
}
