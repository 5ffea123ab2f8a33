/*
 * Bundles branding, branding images, localized strings and the window manager, so view models
 * receive them as one constructor argument. All four stay settable after construction.
 */
using Autofac;
using Caliburn.Micro;

namespace Calrofen.OutlookPlugin.ViewModels
{
    /// <summary>
    /// Composition of core view-model services.
    /// </summary>
    public class ViewModelComposite : IViewModelComposite
    {
        /// <summary>
        /// Shared instance whose four services are null; its public setters make any change visible
        /// to every holder.
        /// </summary>
        public static readonly ViewModelComposite Empty = new ViewModelComposite(null, null, null, null);

        public ViewModelComposite(IBranding branding, IBrandingImages brandingImages, LocalizedStrings localizedStrings, IWindowManager windowManager)
        {
            Branding = branding;
            BrandingImages = brandingImages;
            LocalizedStrings = localizedStrings;
            WindowManager = windowManager;
        }

        public IBranding Branding { get; set; }
        public IBrandingImages BrandingImages { get; set; }
        public LocalizedStrings LocalizedStrings { get; set; }
        public IWindowManager WindowManager { get; set; }
    }
}
