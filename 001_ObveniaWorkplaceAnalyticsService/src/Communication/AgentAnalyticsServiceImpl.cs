using System;
using System.Threading.Tasks;
using AgentAnalyticsServer;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;

namespace Obvenia.Workplace.AnalyticsService.Communication
{
    /// <summary>
    /// Implementation of the Agent Analytics gRPC service.
    /// </summary>
    public class AgentAnalyticsServiceImpl : AgentAnalyticsService.AgentAnalyticsServiceBase
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetLogger("AgentAnalyticsServiceImpl");

        /// <summary>
        /// Start the Analytics Platform. Currently only starts analytics.
        /// </summary>
        /// <param name="request">Request containing the apps secret.</param>
        /// <param name="context">Remote procedure call context (unused).</param>
        /// <returns>Task containing the response.</returns>
        public override Task<StartResponse> Start(StartRequest request, ServerCallContext context)
        {
            // Only a placeholder is logged, so the app secret never reaches the log files.
            Log.Debug("AppCenter.Start(\"***\")");
            var responseObj = new StartResponse();

            // A second Start returns early with PlatformAlreadyConfigured set. The secret in that
            // later request is ignored.
            if (AppCenter.Configured)
            {
                Log.Info("AppCenter is already configured.");
                responseObj.PlatformAlreadyConfigured = true;
                return Task.FromResult(responseObj);
            }

            // Passing only the Analytics type means no other App Center service is started.
            AppCenter.Start(request.AppSecret, typeof(Analytics));

            Log.Info("AppCenter analytics started.");

            return Task.FromResult(responseObj);
        }

        /// <summary>
        /// Track a single analytics event.
        /// </summary>
        /// <param name="request">Request containing the event name and properties.</param>
        /// <param name="context">Remote procedure call context (unused).</param>
        /// <returns>The response which is an empty protobuf message.</returns>
        public override Task<Empty> TrackEvent(TrackEventRequest request, ServerCallContext context)
        {
            // Only the event name is logged, not its properties.
            Log.Debug($"Analytics.TrackEvent(\"{request?.EventName}\")");
            // Properties is a protobuf map, which implements IDictionary of string to string, so
            // it is passed through unchanged.
            Analytics.TrackEvent(request.EventName, request.Properties);
            return Task.FromResult(new Empty());
        }

        /// <summary>
        /// Sets the country code in App Center. The expected format is ISO 3166-1 alpha-2.
        /// </summary>
        /// <param name="request">Request containing the Country code</param>
        /// <param name="context">Remote procedure call context (unused).</param>
        /// <returns>The response which is an empty protobuf message.</returns>
        public override Task<Empty> SetCountryCode(SetCountryCodeRequest request, ServerCallContext context)
        {
            Log.Debug($"AppCenter.SetCountryCode(\"{request?.CountryCode}\")");
            AppCenter.SetCountryCode(request.CountryCode);
            return Task.FromResult(new Empty());
        }

        /// <summary>
        /// Enable/disable analytics.
        /// </summary>
        /// <param name="request">Request containing the enabled/disabled flag</param>
        /// <param name="context">Remote procedure call context (unused).</param>
        /// <returns>The response which is an empty protobuf message.</returns>
        public override async Task<Empty> SetEnabled(SetEnabledRequest request, ServerCallContext context)
        {
            Log.Debug($"AppCenter.SetEnabledAsync({request?.Enabled})");
            // Awaiting here makes the reply wait until the change has been applied.
            await AppCenter.SetEnabledAsync(request.Enabled);
            return new Empty();
        }

        /// <summary>
        /// Check if analytics is enabled.
        /// </summary>
        /// <param name="request">Unused.</param>
        /// <param name="context">Remote procedure call context (unused).</param>
        /// <returns>The response which contains the bool status.</returns>
        public override async Task<IsEnabledResponse> IsEnabled(Empty request, ServerCallContext context)
        {
            Log.Debug($"AppCenter.IsEnabledAsync()");
            // This reads the current App Center state on each call; nothing is cached.
            var isEnabled = await AppCenter.IsEnabledAsync();

            return new IsEnabledResponse
            {
                Enabled = isEnabled
            };
        }
    }
}
