/*
 * Holds values that components read and write through the instance they get from IoC. The login
 * provider stores the last login notice and the web-shares flag here, and the same class serves as
 * the plugin version info and configuration interfaces.
 */
using System.Globalization;
using Calrofen.OutlookPlugin.ClientApi;

namespace Calrofen.OutlookPlugin.Integration
{
    public class SharedData : IPluginVersionInfo, IPluginConfiguration
    {
        public string OutlookAppVersion { get; set; }
        public string ClientApiClientType { get; set; }
        public string ClientApiClientVersion { get; set; }
        public LoginNotificationMessage LoginNotificationMessage { get; set; }
        public CultureInfo UICultureInfo { get; set; }
        public bool IsOfficeWebshares { get; set; }
    }
}
