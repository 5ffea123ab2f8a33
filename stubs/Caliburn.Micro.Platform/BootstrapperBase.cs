// Stand-in for Caliburn.Micro's WPF platform part: BootstrapperBase sets the WPF platform provider, runs
// Configure and points IoC at the bootstrapper.
using System;
using System.Collections.Generic;
using System.Windows;

namespace Caliburn.Micro
{
    public abstract class BootstrapperBase
    {
        protected BootstrapperBase(bool useApplication = true)
        {
        }

        public void Initialize()
        {
            PlatformProvider.Current = new XamlPlatformProvider();
            Configure();
            IoC.GetInstance = GetInstance;
            IoC.GetAllInstances = GetAllInstances;
            IoC.BuildUp = BuildUp;
        }

        protected abstract void Configure();

        protected abstract object GetInstance(Type service, string key);

        protected abstract IEnumerable<object> GetAllInstances(Type service);

        protected abstract void BuildUp(object instance);

        protected abstract void OnStartup(object sender, StartupEventArgs e);

        /// <summary>Shows the view of the model registered for TViewModel in a window.</summary>
        protected void DisplayRootViewFor<TViewModel>() => IoC.Get<IWindowManager>().ShowWindowAsync(IoC.GetInstance(typeof(TViewModel), null));
    }
}
