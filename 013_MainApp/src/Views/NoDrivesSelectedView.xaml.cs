using System.Windows.Controls;

namespace MainApp.Views
{
    public partial class NoDrivesSelectedView : UserControl
    {
        public NoDrivesSelectedView()
        {
            // Loads the XAML markup; named controls exist only after this call.
            InitializeComponent();
        }
    }
}
