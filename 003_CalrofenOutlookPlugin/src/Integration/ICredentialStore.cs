using System.Security;

namespace Calrofen.OutlookPlugin.Integration
{
    /// <summary>
    /// Stores one set of user credentials per application name.
    /// </summary>
    public interface ICredentialStore
    {
        void StoreCredential(string applicationName, string serverName, string username, SecureString password, string userId);

        /// <summary>
        /// Returns null when nothing is stored under the name.
        /// </summary>
        UserCredentials LoadCredentials(string applicationName);

        bool DeleteCredentials(string applicationName);
    }
}
