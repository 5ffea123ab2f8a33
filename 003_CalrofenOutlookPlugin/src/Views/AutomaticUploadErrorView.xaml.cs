/*
 * Loads this view's XAML through InitializeComponent, which runs only after BaseScreen has added
 * its localization provider and converters, so resource lookups find them.
 */
using System.Diagnostics.CodeAnalysis;
#pragma warning disable SA1121
using System.Windows;
using System.Windows.Controls;

namespace Calrofen.OutlookPlugin.Views
{
    /// <summary>
    /// Interaction logic for AutomaticUploadErrorView.xaml.
    /// </summary>
    public partial class AutomaticUploadErrorView : BaseScreen
    {
        public AutomaticUploadErrorView()
        {
            InitializeComponent();
        }
    }
}
