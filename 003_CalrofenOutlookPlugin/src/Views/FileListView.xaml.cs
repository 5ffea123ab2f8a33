using System.Diagnostics.CodeAnalysis;
#pragma warning disable SA1121
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Calrofen.OutlookPlugin.ViewModels;

namespace Calrofen.OutlookPlugin.Views
{
    /// <summary>
    /// Interaction logic for FileListView.xaml.
    /// </summary>
    public partial class FileListView : BaseScreen
    {
        public FileListView()
        {
            InitializeComponent();
        }

        // No convention reaches these two model methods: a double-clicked row opens its folder, a chosen crumb goes back up to it.
        private void FileList_MouseDoubleClick(object sender, MouseButtonEventArgs e) => (DataContext as FileListViewModel)?.RowDoubleClick();

        private void BreadCrumbList_SelectionChanged(object sender, SelectionChangedEventArgs e) =>
            (DataContext as FileListViewModel)?.BreadCrumbItemClick(((ListView)sender).SelectedItem as FileListItemViewModel);
    }
}
