using System.Windows.Controls;

namespace MainApp.Views
{
    public partial class DriveDetailsView : UserControl
    {
        public DriveDetailsView()
        {
            // Loads the XAML markup; named controls exist only after this call.
            InitializeComponent();
        }
    }
}
