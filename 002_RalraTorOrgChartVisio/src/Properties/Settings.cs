using System.Configuration;

namespace RalraTor.OrgChart.Visio.Properties
{
    /// <summary>
    /// The add-in's settings. NodeLimit is the most data records a chart may hold; its default is the
    /// trial limit (0 or less would mean no limit). RefreshReportPageName names the refresh report's page.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LicenseKey
        {
            get { return (string)this["LicenseKey"]; }
            set { this["LicenseKey"] = value; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("Refresh Report")]
        public string RefreshReportPageName
        {
            get { return (string)this["RefreshReportPageName"]; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("50")]
        public int NodeLimit
        {
            get { return (int)this["NodeLimit"]; }
            set { this["NodeLimit"] = value; }
        }
    }
}
