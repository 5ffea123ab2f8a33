namespace Calrofen.OutlookPlugin.Views
{
    /// <summary>
    /// Interaction logic for PublicLinkSettingsView.xaml
    /// </summary>
    public partial class PublicLinkSettingsView : BaseScreen
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PublicLinkSettingsView"/> class.
        /// </summary>
        public PublicLinkSettingsView()
        {
            InitializeComponent();
        }
    }
}
