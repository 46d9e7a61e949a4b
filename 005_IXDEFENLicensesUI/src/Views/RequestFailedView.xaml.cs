namespace IXDEFEN.Licenses.UI.Views
{
    using System.Windows.Controls;

    public partial class RequestFailedView : UserControl
    {
        public RequestFailedView()
        {
            // InitializeComponent builds the controls declared in the XAML. Nothing else is set up
            // here.
            InitializeComponent();
        }
    }
}
