namespace Calrofen.OutlookPlugin.Views
{
    #region

    #endregion

    /// <summary>
    /// Interaction logic for SettingsHelpView.xaml
    /// </summary>
    public partial class SettingsHelpView : BaseScreen
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsHelpView"/> class.
        /// </summary>
        public SettingsHelpView()
        {
            InitializeComponent();
        }
    }
}
