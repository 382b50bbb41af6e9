namespace Fdi.Frame
{
    /// <summary>
    /// Interface to support the persistence facility for user settings.
    /// </summary>
	public interface IUserSettings
	{
        /// <summary>
        /// Loads user settings.
        /// </summary>
        /// <returns>User settings from specified file.</returns>
        FdiList<UserSetting> LoadUserSettings();

        /// <summary>
        /// Saves user settings.
        /// </summary>
        /// <param name="settings">User settings to be stored.</param>
        void SaveUserSettings(FdiList<UserSetting> settings);
	}
}
