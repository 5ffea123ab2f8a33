namespace Calrofen.OutlookPlugin.Views
{
    #region

    #endregion

    /// <summary>
    /// Interaction logic for SettingsPublicShareView.xaml
    /// </summary>
    public partial class SettingsPublicShareView : BaseScreen
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsPublicShareView"/> class.
        /// </summary>
        public SettingsPublicShareView()
        {
            InitializeComponent();
        }
    }
}
