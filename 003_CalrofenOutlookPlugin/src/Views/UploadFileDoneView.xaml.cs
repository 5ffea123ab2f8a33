namespace Calrofen.OutlookPlugin.Views
{
    #region

    #endregion

    /// <summary>
    /// Interaction logic for UploadFileDoneView.xaml
    /// </summary>
    public partial class UploadFileDoneView : BaseScreen
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UploadFileDoneView"/> class.
        /// </summary>
        public UploadFileDoneView()
        {
            InitializeComponent();
        }
    }
}
