namespace Calrofen.OutlookPlugin.Views
{
    #region

    #endregion

    /// <summary>
    /// Interaction logic for UploadFileDestinationView.xaml
    /// </summary>
    public partial class UploadFileDestinationView : BaseScreen
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UploadFileDestinationView"/> class.
        /// </summary>
        public UploadFileDestinationView()
        {
            InitializeComponent();
        }
    }
}
