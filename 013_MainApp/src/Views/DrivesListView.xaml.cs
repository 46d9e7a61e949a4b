using System.Windows.Controls;

namespace MainApp.Views
{
    public partial class DrivesListView : UserControl
    {
        public DrivesListView()
        {
            // Loads the XAML markup; named controls exist only after this call.
            InitializeComponent();
        }
    }
}
