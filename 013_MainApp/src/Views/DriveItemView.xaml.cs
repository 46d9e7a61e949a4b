using System.Windows.Controls;

namespace MainApp.Views
{
    public partial class DriveItemView : UserControl
    {
        public DriveItemView()
        {
            // Loads the XAML markup; named controls exist only after this call.
            InitializeComponent();
        }
    }
}
