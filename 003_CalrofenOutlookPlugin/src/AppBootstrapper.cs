/*
 * Wires Caliburn.Micro's view and view-model lookups to an Autofac container. Configure sets the
 * resource assembly, a MenuItem binding convention and debug logging, then registers services, any
 * brand assembly types, caches and view models before building the container. GetInstance,
 * GetAllInstances and BuildUp read the built container, so they rely on Configure having run
 * first. Subclasses add registrations through ConfigureContainer, which runs last before Build. On
 * startup the view for IShell becomes the root view.
 */
using Autofac;
using Caliburn.Micro;
using Calrofen.OutlookPlugin.Converters;
using Calrofen.OutlookPlugin.Integration;
using Calrofen.OutlookPlugin.ViewModels;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using SystemInterface.Microsoft.Win32;
using SystemWrapper.Microsoft.Win32;

namespace Calrofen.OutlookPlugin
{
    // Caliburn.Micro's own LogManager, which GlobalUsings.cs points at NLog's for the other files.
    using LogManager = Caliburn.Micro.LogManager;

    /// <summary>
    /// Configure BootstrapperBase from Caliburn.Micro
    /// </summary>
    public class AppBootstrapper : BootstrapperBase
    {
        private IContainer container;
        private Assembly brandAssembly;

        /// <summary>
        /// A null brandAssembly is accepted; Configure then skips the brand registrations.
        /// </summary>
        public AppBootstrapper(Assembly brandAssembly) : base(useApplication: false)
        {
            this.brandAssembly = brandAssembly;
        }

        protected override void Configure()
        {
            // Points WPF resource lookups at this assembly rather than whatever assembly started
            // the process.
            Application.ResourceAssembly = Assembly.GetExecutingAssembly();

            // Needed for mapping properties inside controls not to caliburn
            ConventionManager.AddElementConvention<MenuItem>(
                ItemsControl.ItemsSourceProperty, "DataContext", "Click");

            // Every type asking for a Caliburn log gets a fresh DebugLog.
            LogManager.GetLog = type =>

            {
                return new DebugLog(type);
            };

            ContainerBuilder builder = new ContainerBuilder();
            builder.RegisterType<AppWindowManager>().As<IWindowManager>().SingleInstance();
            builder.RegisterType<EventAggregator>().As<IEventAggregator>().SingleInstance();

            // to allow using Registry while writing unit tests
            builder.RegisterType<RegistryWrap>().As<IRegistry>();

            builder.RegisterType<ViewModelComposite>().As<IViewModelComposite>();

            builder.RegisterType<DeviceGraphics>().As<IDeviceGraphics>().SingleInstance();
            builder.RegisterType<OfficeRibbonImageSizes>().As<IOfficeRibbonImageSizes>().SingleInstance();

            builder.RegisterType<WindowsCredentialsManager>().As<ICredentialStore>();

            // ViewModels from Brand
            if (brandAssembly != null)
            {
                // Each brand type is registered as a singleton under all its interfaces. Autofac
                // uses the last registration as a service's default, so a brand type overrides the
                // registrations made above for the same interface, while later ones such as
                // IAutoLoginProvider override the brand's.
                builder.RegisterAssemblyTypes(brandAssembly).AsImplementedInterfaces().SingleInstance();
            }

            builder.RegisterType<LoginProviders>().AsSelf().SingleInstance();
            builder.RegisterType<SharedData>().AsSelf().As<IPluginVersionInfo>().SingleInstance();

            builder.RegisterType<DesktopAgentConfigurationIntegration>().AsSelf();

            builder.RegisterType<OutlookPluginConfiguration>().AsSelf();
            builder.RegisterType<DesktopAgentAutoLoginProvider>().AsSelf().As<IAutoLoginProvider>();

            builder.RegisterType<AddFolderViewModel>().AsSelf().AsImplementedInterfaces();
            builder.RegisterType<AttachFileViewModel>().AsSelf().AsImplementedInterfaces();
            builder.RegisterType<UploadFileDestinationViewModel>().AsSelf().AsImplementedInterfaces();
            builder.RegisterType<UploadFileProgressViewModel>().AsSelf().AsImplementedInterfaces();
            builder.RegisterType<UploadFileDoneViewModel>().AsSelf().AsImplementedInterfaces();
            builder.RegisterType<PublicLinkSettingsViewModel>().AsSelf();
            builder.RegisterType<PublicShareOptionViewModel>().AsSelf();
            builder.RegisterType<SettingsViewModel>().AsSelf();
            builder.RegisterType<PublicShareSettingsWrapViewModel>().AsSelf();
            builder.RegisterType<SettingsAboutViewModel>().AsSelf();
            builder.RegisterType<SettingsPublicLinkViewModel>().AsSelf();
            builder.RegisterType<SettingsHelpViewModel>().AsSelf();
            builder.RegisterType<SettingsPublicShareViewModel>().AsSelf();
            builder.RegisterType<CheckBoxDialogViewModel>().AsSelf();
            builder.RegisterType<AutomaticUploadViewModel>().AsSelf();
            builder.RegisterType<AutomaticUploadErrorViewModel>().AsSelf();
            builder.RegisterType<UploadConflictViewModel>().AsSelf();
            builder.RegisterType<FileInformationViewModel>().AsSelf();
            builder.RegisterType<FileListViewModel>().AsSelf();
            builder.RegisterType<UploadAttachmentsProgressViewModel>().AsSelf().AsImplementedInterfaces();
            builder.RegisterType<DownloadFileProgressViewModel>().AsSelf().AsImplementedInterfaces();

            // As IStartable singletons, Autofac creates these caches and calls their Start when
            // the container is built, not on first use.
            builder.RegisterType<ProjectListCache>().AsSelf().As<IStartable>().SingleInstance();
            builder.RegisterType<UserInfoCache>().AsSelf().As<IStartable>().SingleInstance();
            builder.RegisterType<SupportInfoCache>().AsSelf().As<IStartable>().SingleInstance();

            builder.RegisterType<LocalizedStrings>().AsSelf().SingleInstance();

            builder.RegisterModule(new ConvertersModule());

            // Runs after all base registrations, so a subclass registration for the same service
            // becomes the default.
            ConfigureContainer(builder);
            container = builder.Build();
        }

        protected virtual void ConfigureContainer(ContainerBuilder builder) { }

        protected override object GetInstance(Type service, string key)
        {
            // Caliburn passes a null key for type-only lookups; a non-null key resolves only a
            // registration named with that key.
            if (key == null)
                return container.Resolve(service);

            return container.ResolveNamed(key, service);
        }

        protected override IEnumerable<object> GetAllInstances(Type service)
        {
            // For a service such as IResult, this builds IEnumerable<IResult>, which Autofac fills
            // with every registration of that service, or an empty sequence if there are none.
            var enumerableType = typeof(IEnumerable<>).MakeGenericType(service);
            return (IEnumerable<object>)container.Resolve(enumerableType);
        }

        protected override void BuildUp(object instance)
        {
            // Sets properties on an object that Caliburn created outside the container, using
            // services the container can resolve.
            container.InjectProperties(instance);
        }

        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            // Resolves IShell through GetInstance with a null key, so it takes the default IShell
            // registration.
            DisplayRootViewFor<IShell>();
        }
    }
}
