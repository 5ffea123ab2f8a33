using System.Security;
using System.Security.Cryptography;
using System.Text;
using Calrofen.OutlookPlugin.Integration;

namespace Calrofen.OutlookPlugin.ClientApi
{
    /// <summary>
    /// Device credentials of the desktop agent: the client id (UserName), the login (UserId), the
    /// server and the authorization key, which never leaves the machine itself.
    /// </summary>
    public class ClientApiCredentials
    {
        public string UserName { get; set; }

        public string UserId { get; set; }

        public string ServerName { get; set; }

        public SecureString AuthorizationKey { get; set; }

        /// <summary>
        /// The passhash of device:login for a token from device:getlogintoken: HMAC-SHA256 of the
        /// token's UTF-8 bytes keyed with the authorization key's UTF-8 bytes, as lowercase hex.
        /// Each token is used once, so the hash cannot be replayed.
        /// </summary>
        public string ComputeAuthorizationKeyHash(string loginToken)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(AuthorizationKey.ToUnsecureString())))
            {
                var hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(loginToken));
                var hex = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    hex.Append(b.ToString("x2"));
                }

                return hex.ToString();
            }
        }
    }
}
