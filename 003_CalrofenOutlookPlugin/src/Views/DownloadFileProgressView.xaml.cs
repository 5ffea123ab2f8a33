/*
 * Creates the view from its XAML; because the BaseScreen constructor runs before this body, the
 * converters and localization provider are in Resources before InitializeComponent parses markup
 * referencing them.
 */
using System.Diagnostics.CodeAnalysis;
#pragma warning disable SA1121

using System.Windows;
using System.Windows.Controls;

namespace Calrofen.OutlookPlugin.Views
{
    /// <summary>
    /// Interaction logic for DownloadFileProgressView.xaml.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "Reviewed.")]
    public partial class DownloadFileProgressView : BaseScreen
    {
        public DownloadFileProgressView()
        {
            InitializeComponent();
        }
    }
}
