using System.Globalization;
using System.Windows;
using WPFLocalizeExtension.Providers;

namespace Calrofen.OutlookPlugin.Localization
{
    /// <summary>
    /// Gives localized bindings of a view the plugin's texts, filled with the brand's values.
    /// </summary>
    public class LocalizationProvider : ILocalizationProvider
    {
        public LocalizationProvider(IBranding branding)
        {
            LocalizedStrings = new LocalizedStrings(branding);
        }

        public LocalizedStrings LocalizedStrings { get; }

        /// <summary>
        /// The branded text of the key in the given culture, or in LocalizedStrings'
        /// ResourceCulture when none is given.
        /// </summary>
        public object GetLocalizedObject(string key, DependencyObject target, CultureInfo culture)
        {
            return LocalizedStrings.GetBrandedLocalizationKey(key, culture ?? LocalizedStrings.ResourceCulture);
        }
    }
}
