/*
 * Builds this view from its XAML; since the BaseScreen constructor always precedes the body here,
 * the localization provider and the converters registered under fixed keys are available when
 * InitializeComponent resolves them.
 */
using System.Diagnostics.CodeAnalysis;
#pragma warning disable SA1121
using System.Windows;
using System.Windows.Controls;

namespace Calrofen.OutlookPlugin.Views
{
    /// <summary>
    /// Interaction logic for PublicShareSettingsWrapView.xaml.
    /// </summary>
    [SuppressMessage(
        "StyleCop.CSharp.DocumentationRules",
        "SA1601:PartialElementsMustBeDocumented",
        Justification = "Reviewed")]
    public partial class PublicShareSettingsWrapView : BaseScreen
    {
        public PublicShareSettingsWrapView()
        {
            InitializeComponent();
        }
    }
}
