using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using WPFLocalizeExtension.Providers;

namespace Calrofen.OutlookPlugin.Localization
{
    /// <summary>
    /// Gives localized bindings of a view the plugin's texts, filled with the brand's values; as a
    /// converter it turns a bound localization key, such as an option's display name, into its text.
    /// </summary>
    public class LocalizationProvider : ILocalizationProvider, IValueConverter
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

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return GetLocalizedObject((string)value, null, null);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
