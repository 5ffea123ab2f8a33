namespace Calrofen.OutlookPlugin.Views
{
    /// <summary>
    /// Interaction logic for AttachFileView.xaml
    /// </summary>
    public partial class AttachFileView : BaseScreen
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AttachFileView"/> class.
        /// </summary>
        public AttachFileView()
        {
            InitializeComponent();
        }
    }
}
