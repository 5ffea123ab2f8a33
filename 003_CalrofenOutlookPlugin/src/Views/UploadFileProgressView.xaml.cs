namespace Calrofen.OutlookPlugin.Views
{
    #region

    #endregion

    /// <summary>
    /// Interaction logic for UploadFileProgressView.xaml
    /// </summary>
    public partial class UploadFileProgressView : BaseScreen
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UploadFileProgressView"/> class.
        /// </summary>
        public UploadFileProgressView()
        {
            InitializeComponent();
        }
    }
}
