/*
 * Abstract base for settings pages, each supplying its id, title and menu image name.
 * CanSaveSettings is true unless a page overrides it.
 */
using Caliburn.Micro;

namespace Calrofen.OutlookPlugin.ViewModels
{
    public abstract class SettingsBaseViewModel : BaseViewModel
    {
        public abstract string Name { get; }

        public abstract string TitleName { get; set; }

        public abstract string MenuImageName { get; set; }

        public bool ShouldSave { get; set; }

        public virtual bool CanSaveSettings => true;

        protected SettingsBaseViewModel()
        {
        }

        protected SettingsBaseViewModel(IViewModelComposite composite) : base(composite)
        {
        }
    }
}
