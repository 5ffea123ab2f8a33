/*
 * Builds the view from its XAML; the implicit BaseScreen constructor runs first and fills
 * Resources with the converters and localization the markup needs.
 */
using System.Diagnostics.CodeAnalysis;
#pragma warning disable SA1121
using System.Windows;
using System.Windows.Controls;

namespace Calrofen.OutlookPlugin.Views
{
    /// <summary>
    /// Interaction logic for AutomaticUploadView.xaml.
    /// </summary>
    public partial class AutomaticUploadView : BaseScreen
    {
        public AutomaticUploadView()
        {
            InitializeComponent();
        }
    }
}
