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
    }
}
