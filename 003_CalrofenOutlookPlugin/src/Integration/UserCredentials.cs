/*
 * Holds one stored credential's server, user name, password and user id, as filled by
 * WindowsCredentialsManager.LoadCredentials.
 */
using System.Security;

namespace Calrofen.OutlookPlugin.Integration
{
    public class UserCredentials
    {
        public string ServerName { get; set; }
        public string UserName { get; set; }
        public SecureString Password { get; set; }
        public string UserId { get; set; }
    }
}
