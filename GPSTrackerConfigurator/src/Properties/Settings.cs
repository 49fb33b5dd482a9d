/*
 * Holds the user-scoped settings DevicePin, DeviceID and SimPin, reached through Default. Each
 * getter returns the attribute's default until a value is set. DataLoggerPage1 puts DevicePin into
 * its DLREC command.
 */
namespace GPSTrackerConfigurator.Properties
{
    /// <summary>
    /// The user settings, in the shape Visual Studio generates for Settings.settings.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that access to its values is locked across threads.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// A new user starts with the PIN "0000", the same PIN the tests send to the fake tracker.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0000")]
        public string DevicePin
        {
            get { return ((string)(this["DevicePin"])); }
            set { this["DevicePin"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DeviceID
        {
            get { return ((string)(this["DeviceID"])); }
            set { this["DeviceID"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SimPin
        {
            get { return ((string)(this["SimPin"])); }
            set { this["SimPin"] = value; }
        }
    }
}
