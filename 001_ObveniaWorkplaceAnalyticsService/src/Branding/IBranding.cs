namespace Obvenia.Workplace.AnalyticsService.Branding
{
  /// <summary>
  /// Interface to defined branding information.
  /// </summary>
  public interface IBranding
  {
    /// <summary>
    /// Gets the long company name (i.e "Obvenia, Inc.").
    /// </summary>
    string CompanyName { get; }

    /// <summary>
    /// Gets the short company name (i.e "Obvenia").
    /// </summary>
    string CompanyShortName { get; }

    /// <summary>
    /// Gets the product name (i.e "Windows Agent").
    /// </summary>
    string ProductName { get; }

    /// <summary>
    /// Gets the name of the analytics registry key under "SOFTWARE".
    /// </summary>
    string AnalyticsRegistryKeyName { get; }
  }
}
