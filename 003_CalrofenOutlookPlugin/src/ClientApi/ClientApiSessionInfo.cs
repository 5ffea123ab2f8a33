/*
 * Holds a session's server address, user id and name, session id and public link view URL; the
 * debugger display shows user, session and server.
 */
using System;
using System.Diagnostics;

namespace Calrofen.OutlookPlugin.ClientApi
{
    [DebuggerDisplay("UserId: {UserId}, SessionId: {SessionId}, Server: {ServerAddress}")]
    public class ClientApiSessionInfo
    {
        public Uri ServerAddress { get; set; }

        public int UserId { get; set; }

        public string UserName { get; set; }

        public string SessionId { get; set; }

        public string PublicLinkViewUrl { get; set; }

    }
}
