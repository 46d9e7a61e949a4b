using System.Windows.Controls;

namespace MainApp.Views
{
    public partial class MainContentView : UserControl
    {
        public MainContentView()
        {
            // Loads the XAML markup; named controls exist only after this call.
            InitializeComponent();
        }
    }
}
