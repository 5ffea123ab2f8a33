/*
 * Builds this dialog view from XAML once the BaseScreen constructor has put the localization
 * provider and converters into Resources.
 */
using System.Diagnostics.CodeAnalysis;
#pragma warning disable SA1121
using System.Windows;
using System.Windows.Controls;

namespace Calrofen.OutlookPlugin.Views
{
    /// <summary>
    /// Interaction logic for CheckBoxDialogView.xaml.
    /// </summary>
    public partial class CheckBoxDialogView : BaseScreen
    {
        public CheckBoxDialogView()
        {
            InitializeComponent();
        }
    }
}
