namespace Renlerio.Common.Utility
{
	/// <summary>
	/// A settings object that a <see cref="UserSettingsManagerBase"/> saves, loads and deletes as
	/// XML in the user's settings file.
	/// </summary>
	public interface IUserSettings
	{
		/// <summary> True when the instance holds the factory defaults rather than saved values. </summary>
		bool IsFactorySettings();
	}
}
