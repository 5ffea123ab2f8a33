namespace Calrofen.OutlookPlugin.Views
{
    #region
    #endregion

    /// <summary>
    /// Interaction logic for PublicShareOptionView.xaml
    /// </summary>
    public partial class PublicShareOptionView : BaseScreen
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PublicShareOptionView"/> class.
        /// </summary>
        public PublicShareOptionView()
        {
            InitializeComponent();
        }

        // A PasswordBox has no bindable password, so no convention reaches the model's SharePassword.
        private void SharePassword_PasswordChanged(object sender, System.Windows.RoutedEventArgs e) =>
            ((ViewModels.PublicShareOptionViewModel)DataContext).SharePassword = ((System.Windows.Controls.PasswordBox)sender).Password;
    }
}
