/*
 * Empty message that tells subscribers such as UserInfoCache to clear their data.
 */
namespace Calrofen.OutlookPlugin.Integration
{
    public class UserLoggedOutEvent
    {
    }
}
