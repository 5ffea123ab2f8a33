/*
 * Message that carries the session from a successful login to its subscribers.
 */
using Calrofen.OutlookPlugin.ClientApi;

namespace Calrofen.OutlookPlugin.Integration
{
    public class UserLoggedInEvent
    {
        public ClientApiSessionInfo SessionInfo { get; set; }
    }
}
