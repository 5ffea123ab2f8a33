using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Caliburn.Micro;
using Calrofen.OutlookPlugin;
using Calrofen.OutlookPlugin.ClientApi;
using Calrofen.OutlookPlugin.Integration;
using Calrofen.OutlookPlugin.ViewModels;
using Xunit;

namespace WorkplaceClient.Tests
{
    /// <summary>The rules of the dialogs' view models that need no WPF type, built on the add-in's container.</summary>
    public class ViewModelRulesTests : IClassFixture<Workplace>
    {
        private readonly Workplace workplace;

        public ViewModelRulesTests(Workplace workplace) => this.workplace = workplace;

        private IViewModelComposite Composite() =>
            new ViewModelComposite(workplace.Container.Resolve<IBranding>(), workplace.Container.Resolve<IBrandingImages>(), workplace.Strings, null);

        /// <summary>
        /// Subscribes before any change is made, so the list keeps every name in the order raised,
        /// repeats included.
        /// </summary>
        private static List<string> Raised(PropertyChangedBase model)
        {
            var raised = new List<string>();
            model.PropertyChanged += (sender, args) => raised.Add(args.PropertyName);
            return raised;
        }

        [Fact]
        public void ProgressPercentHasNoDecimalsAndLeavesTheCulturesFormatAsItIs()
        {
            // Pins the UI culture so the rounding and the percent sign are fixed for the asserts
            // below.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            var format = typeof(DownloadFileProgressViewModel).GetMethod("FormatPercent", BindingFlags.NonPublic | BindingFlags.Static);
            // 42.6 with no decimals gives 43. Spaces are stripped so the check holds whatever
            // spacing the format puts before the sign.
            Assert.Equal("43%", ((string)format.Invoke(null, new object[] { 42.6 })).Replace(" ", ""));
            // en-US keeps two percent decimals, so FormatPercent must get its zero-decimal format
            // without changing the shared culture.
            Assert.Equal(2, CultureInfo.CurrentUICulture.NumberFormat.PercentDecimalDigits);
        }

        [Fact]
        public async Task AnItemWithoutFileInfoAsksForTheRootFolder()
        {
            // The stand-in keeps no folder 0, so its answer is an error handed to the service's callback.
            var service = new CalrofenClientApiService(workplace.Strings, new CancellationTokenSource());
            string error = null;
            // The cast expects the service to hand a ClientApiException to the callback.
            service.OnError((message, exception) => error = ((ClientApiException)exception).ErrorCode);
            Assert.Null(await new FileListItemViewModel(null).LoadChildrenAsync(service));
            Assert.Equal("folderNotFound", error);
        }

        [Fact]
        public void HelpPanelShowsThePartnersContactsAndEmptiesThemWithoutSupportInfo()
        {
            var help = new SettingsHelpViewModel(Composite(), new EventAggregator());
            var raised = Raised(help);
            var partner = typeof(SettingsHelpViewModel).GetProperty("PartnerSupportInfo", BindingFlags.NonPublic | BindingFlags.Instance);
            partner.SetValue(help, new SupportInfo { SupportPartnerPhone = "+1 555", SupportPartnerEmail = "help@example.com", SupportOwnerWebsite = "https://owner.example" });
            // Only the contact flags are compared, in the order raised: phone, mail, then URL.
            Assert.Equal(new[] { "IsContactUsPhoneVisible", "IsContactUsMailVisible", "IsContactUsUrlVisible" }, raised.Where(name => name.StartsWith("IsContactUs")));
            Assert.Equal("https://owner.example", help.ContactUsUrl);

            // Clearing the partner info must hide all three contacts again.
            partner.SetValue(help, null);
            Assert.False(help.IsContactUsPhoneVisible || help.IsContactUsMailVisible || help.IsContactUsUrlVisible);
        }

        [Fact]
        public void AutoUploadSetupSwitchesTheSettingsViewAndThePasswordCheck()
        {
            // The configuration is not a single instance, so each test gets a fresh one.
            var options = new PublicShareOptionViewModel(Composite(), workplace.Container.Resolve<OutlookPluginConfiguration>());
            var raised = Raised(options);
            options.IsAutoUploadSetupEnabled = true;
            Assert.Contains(nameof(PublicShareOptionViewModel.IsSettingsViewEnabled), raised);
            Assert.Contains(nameof(PublicShareOptionViewModel.IsPasswordValid), raised);
        }
    }
}
