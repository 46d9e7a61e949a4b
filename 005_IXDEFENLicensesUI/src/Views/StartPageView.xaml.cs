namespace IXDEFEN.Licenses.UI.Views
{
    using System.Windows.Controls;

    public partial class StartPageView : UserControl
    {
        public StartPageView()
        {
            // InitializeComponent builds the controls declared in the XAML. Nothing else is set up
            // here.
            InitializeComponent();
        }
    }
}
