/*
 * Gives every derived view its own resource set: it takes branding, images and a culture either
 * from Caliburn.Micro's IoC container or from the internal constructor, sets up localization for
 * that culture, then registers converters under fixed keys. Because base constructors run before a
 * derived view's InitializeComponent, those keys already exist when its XAML resolves them.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Caliburn.Micro;
using Calrofen.OutlookPlugin.Converters;
using Calrofen.OutlookPlugin.Integration;
using Calrofen.OutlookPlugin.Localization;
using WPFLocalizeExtension.Engine;
using DateTimeConverter = Calrofen.OutlookPlugin.Converters.DateTimeConverter;

namespace Calrofen.OutlookPlugin.Views
{
    public class BaseScreen : UserControl
    {
        /// <summary>
        /// Both public constructors end in the container-based Initialize, so the IoC container
        /// must already hold IBranding, IBrandingImages and SharedData.
        /// </summary>
        public BaseScreen()
        {
            bool isInDesignMode = DesignerProperties.GetIsInDesignMode(this);

            Initialize(isInDesignMode);
        }

        public BaseScreen(bool isInDesignMode)
        {
            Initialize(isInDesignMode);
        }

        /// <summary>
        /// Bypasses the container so callers pass branding, images and culture directly.
        /// </summary>
        internal BaseScreen(IBranding branding, IBrandingImages brandingImages, System.Globalization.CultureInfo cultureInfo)
        {
            Initialize(branding, brandingImages, cultureInfo);
        }

        internal LocalizationProvider InitializeLocalizationFromCultureInfo(IBranding branding, System.Globalization.CultureInfo cultureInfo)
        {
            var localizationProvider = new LocalizationProvider(branding);
            localizationProvider.LocalizedStrings.ResourceCulture = cultureInfo;
            LocalizeDictionary.SetProvider(this, localizationProvider);
            // LocalizeDictionary.Instance is shared, so this sets the culture for every view, not
            // only this one.
            LocalizeDictionary.Instance.Culture = cultureInfo;
            
            // Gives WPF the same culture for formatting bound values, e.g. a de-DE culture yields
            // language de-DE.
            Language = XmlLanguage.GetLanguage(cultureInfo.IetfLanguageTag);

            return localizationProvider;
        }

        private void Initialize(bool isInDesignMode)
        {
            var branding = IoC.Get<IBranding>();
            var brandingImages = IoC.Get<IBrandingImages>();
            var cultureInfo = IoC.Get<SharedData>().UICultureInfo;

            Initialize(branding, brandingImages, cultureInfo);
        }

        private void Initialize(IBranding branding, IBrandingImages brandingImages, System.Globalization.CultureInfo cultureInfo)
        {
            // Localization comes first because the link-status and changed-by-user converters take
            // its LocalizedStrings.
            var localizationProvider = InitializeLocalizationFromCultureInfo(branding, cultureInfo);
            // Resources.Add throws on an existing key, so each key must be added once per control.
            Resources.Add("LocalizationProvider", localizationProvider);

            var fileLinkStatusConverter = new FileLinkStatusConverter(localizationProvider.LocalizedStrings);
            Resources.Add("FileLinkStatusConverter", fileLinkStatusConverter);

            var fileIconConverter = new FileIconConverter(brandingImages);
            Resources.Add("FileIconConverter", fileIconConverter);

            var fileSizeConverter = new FileSizeConverter();
            Resources.Add("FileSizeConverter", fileSizeConverter);

            var brandImageConverter = new BrandImageConverter(brandingImages);
            Resources.Add("BrandImageConverter", brandImageConverter);

            // Each screen gets a new UserInfoCache of its own.
            var changedByUserConverter = new ChangedByUserConverter(localizationProvider.LocalizedStrings, new UserInfoCache());
            Resources.Add("ChangedByUserConverter", changedByUserConverter);

            var dateTimeConverter = new DateTimeConverter();
            Resources.Add("DateTimeConverter", dateTimeConverter);

            var boolToVisibilityConverter = new BooleanToVisibilityConverter();
            Resources.Add("BooleanToVisibilityConverter", boolToVisibilityConverter);

            var fileThumbnailConverter = new FileThumbnailConverter(brandingImages);
            Resources.Add("FileThumbnailConverter", fileThumbnailConverter);
        }
    }
}
