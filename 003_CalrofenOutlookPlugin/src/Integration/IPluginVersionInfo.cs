using System.Globalization;
using Calrofen.OutlookPlugin.ClientApi;

namespace Calrofen.OutlookPlugin.Integration
{
    /// <summary>
    /// Client identification sent with every login.
    /// </summary>
    public interface IPluginVersionInfo
    {
        string OutlookAppVersion { get; }

        /// <summary>
        /// For example "Outlook 16.0|Desktop|OutlookPlugin".
        /// </summary>
        string ClientApiClientType { get; }

        string ClientApiClientVersion { get; }
    }

    /// <summary>
    /// State of the running plugin shared between its parts.
    /// </summary>
    public interface IPluginConfiguration
    {
        /// <summary>
        /// Last login notice; error notices are shown by the dialogs that need a session.
        /// </summary>
        LoginNotificationMessage LoginNotificationMessage { get; set; }

        CultureInfo UICultureInfo { get; set; }

        /// <summary>
        /// True when the server offers Office web shares, which use the older link dialog.
        /// </summary>
        bool IsOfficeWebshares { get; set; }
    }
}
