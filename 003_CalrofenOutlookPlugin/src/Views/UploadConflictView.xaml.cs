namespace Calrofen.OutlookPlugin.Views
{
    #region

    #endregion

    /// <summary>
    /// Interaction logic for UploadConflictView.xaml
    /// </summary>
    public partial class UploadConflictView : BaseScreen
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UploadConflictView"/> class.
        /// </summary>
        public UploadConflictView()
        {
            InitializeComponent();
        }
    }
}
