namespace Calrofen.OutlookPlugin.Views
{
    #region

    #endregion

    /// <summary>
    /// Interaction logic for SettingsAboutView.xaml
    /// </summary>
    public partial class SettingsAboutView : BaseScreen
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsAboutView"/> class.
        /// </summary>
        public SettingsAboutView()
        {
            InitializeComponent();
        }
    }
}
