using System.Diagnostics.CodeAnalysis;
#pragma warning disable SA1121
using System.Windows;

using WPFLocalizeExtension.Engine;

namespace Calrofen.OutlookPlugin.Views
{
    /// <summary>
    /// Interaction logic for App.xaml.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "Reviewed.")]
    public partial class App : Application
    {
    }
}
