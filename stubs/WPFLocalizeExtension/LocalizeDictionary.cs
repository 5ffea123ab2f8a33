// Stand-in for WPFLocalizeExtension: LocalizeDictionary (the shared lookup culture and the localization
// provider attached to an element and inherited by its children), the provider interface it looks keys up with,
// and the {lex:Loc Key} markup extension that gives a view's property the text of a key.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Markup;
using System.Xaml;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Providers;

[assembly: XmlnsDefinition("http://wpflocalizeextension.codeplex.com", "WPFLocalizeExtension.Extensions")]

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

        public static ILocalizationProvider GetProvider(DependencyObject target) => (ILocalizationProvider)target.GetValue(ProviderProperty);
    }
}

namespace WPFLocalizeExtension.Extensions
{
    /// <summary>
    /// {lex:Loc Key}: the key's text in LocalizeDictionary's culture, from the provider set on the XAML's root
    /// object, the view being loaded (its controls are not yet in the tree when their properties are set).
    /// </summary>
    public class LocExtension : MarkupExtension
    {
        public LocExtension(string key)
        {
            Key = key;
        }

        public string Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var root = (DependencyObject)((IRootObjectProvider)serviceProvider.GetService(typeof(IRootObjectProvider))).RootObject;
            return LocalizeDictionary.GetProvider(root)?.GetLocalizedObject(Key, root, LocalizeDictionary.Instance.Culture);
        }
    }
}
