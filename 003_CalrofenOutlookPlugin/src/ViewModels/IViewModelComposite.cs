using Caliburn.Micro;

namespace Calrofen.OutlookPlugin.ViewModels
{
    /// <summary>
    /// Core services every view model takes over in BaseViewModel's constructor.
    /// </summary>
    public interface IViewModelComposite
    {
        IBranding Branding { get; }
        IBrandingImages BrandingImages { get; }
        LocalizedStrings LocalizedStrings { get; }
        IWindowManager WindowManager { get; }
    }
}
