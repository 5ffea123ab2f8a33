using System.Threading;
using System.Threading.Tasks;
using Calrofen.OutlookPlugin.ClientApi;

namespace Calrofen.OutlookPlugin.Integration
{
    /// <summary>
    /// A source of sessions that needs no user input; LoginProviders tries them by ProviderOrder.
    /// </summary>
    public interface IAutoLoginProvider
    {
        string ProviderName { get; }

        int ProviderOrder { get; }

        bool CanLogout { get; }

        /// <summary>
        /// True when the provider found its agent credentials during the last login attempt; the
        /// search then stops at this provider even without a session.
        /// </summary>
        bool IsAgentInstalled { get; }

        /// <summary>
        /// Returns null when no session could be made.
        /// </summary>
        Task<ClientApiSessionInfo> GetSessionInfoAsync(CancellationToken token);

        Task<bool> LogoutAsync();

        Task<SupportInfo> GetOutlookSupportInfoAsync(ClientApiSessionInfo session, CancellationToken cancellationToken);
    }
}
