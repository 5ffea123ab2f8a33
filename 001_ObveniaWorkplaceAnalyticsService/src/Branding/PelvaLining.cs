namespace Obvenia.Workplace.AnalyticsService.Branding
{
    /// <summary>
    /// Obvenia implementation of application information.
    /// </summary>
    public class PelvaLining : IBranding
    {
        /// <inheritdoc/>
        public string CompanyShortName => "Obvenia";

        /// <inheritdoc/>
        public string CompanyName => "Obvenia, Inc.";

        /// <inheritdoc/>
        public string ProductName => "Obvenia Analytics";

        /// <inheritdoc/>
        public virtual string AnalyticsRegistryKeyName => @"SOFTWARE\Obvenia\Analytics";
    }
}
