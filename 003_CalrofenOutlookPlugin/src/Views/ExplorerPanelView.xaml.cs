/*
 * Loads this view's XAML; the BaseScreen constructor runs first, so the localization provider and
 * every converter key the markup may reference are already registered.
 */
using System.Diagnostics.CodeAnalysis;
#pragma warning disable SA1121
using System.Windows;
using System.Windows.Controls;
using Calrofen.OutlookPlugin.Integration;

using Calrofen.OutlookPlugin.Localization;

namespace Calrofen.OutlookPlugin.Views
{
    /// <summary>
    /// Interaction logic for ExplorerPanelView.xaml.
    /// </summary>
    public partial class ExplorerPanelView : BaseScreen
    {
        public ExplorerPanelView()
        {
            InitializeComponent();
        }
    }
}
