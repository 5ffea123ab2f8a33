// Stand-in for WPFLocalizeExtension: LocalizeDictionary (the shared lookup culture and the localization
// provider attached to an element and inherited by its children) and the provider interface it looks keys up with.
using System.Globalization;
using System.Windows;
using WPFLocalizeExtension.Providers;

namespace WPFLocalizeExtension.Providers
{
    public interface ILocalizationProvider
    {
        object GetLocalizedObject(string key, DependencyObject target, CultureInfo culture);
    }
}

namespace WPFLocalizeExtension.Engine
{
    public sealed class LocalizeDictionary
    {
        private static readonly DependencyProperty ProviderProperty = DependencyProperty.RegisterAttached("Provider",
            typeof(ILocalizationProvider), typeof(LocalizeDictionary), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static LocalizeDictionary Instance { get; } = new LocalizeDictionary();

        public CultureInfo Culture { get; set; } = CultureInfo.CurrentUICulture;

        public static void SetProvider(DependencyObject target, ILocalizationProvider provider) => target.SetValue(ProviderProperty, provider);
    }
}
