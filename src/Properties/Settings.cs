using System.Configuration;

namespace MPenChartEditor.Properties
{
    /// <summary>
    /// Application settings, read from MPenChartEditor.exe.config (App.config); the defaults are
    /// the values of the stand-in set-up (stubs/), as there.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Opens the editor page at TestURL instead of the public address, and logs each save.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("True")]
        public bool TestMode => (bool)this[nameof(TestMode)];

        [ApplicationScopedSetting]
        [DefaultSettingValue("http://127.0.0.1:8090/mpenchart/")]
        public string TestURL => (string)this[nameof(TestURL)];

        /// <summary>
        /// The database and account of the clinic database; DBServer.ini names only the server.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("mpenchart")]
        public string DatabaseName => (string)this[nameof(DatabaseName)];

        [ApplicationScopedSetting]
        [DefaultSettingValue("mpenchart")]
        public string DatabaseUser => (string)this[nameof(DatabaseUser)];

        [ApplicationScopedSetting]
        [DefaultSettingValue("mpenchart")]
        public string DatabasePassword => (string)this[nameof(DatabasePassword)];
    }
}
