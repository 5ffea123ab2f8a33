namespace Calrofen.OutlookPlugin.Views
{
    #region

    #endregion

    /// <summary>
    /// Interaction logic for SettingsPublicLinkView.xaml
    /// </summary>
    public partial class SettingsPublicLinkView : BaseScreen
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsPublicLinkView"/> class.
        /// </summary>
        public SettingsPublicLinkView()
        {
            InitializeComponent();
        }
    }
}
