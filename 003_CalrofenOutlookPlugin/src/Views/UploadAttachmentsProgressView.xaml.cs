namespace Calrofen.OutlookPlugin.Views
{
    #region

    #endregion

    /// <summary>
    /// Interaction logic for UploadAttachmentsProgressView.xaml
    /// </summary>
    public partial class UploadAttachmentsProgressView : BaseScreen
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UploadAttachmentsProgressView"/> class.
        /// </summary>
        public UploadAttachmentsProgressView()
        {
            InitializeComponent();
        }
    }
}
