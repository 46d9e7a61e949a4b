using System.Windows.Controls;

namespace MainApp.Views
{
    public partial class NoDrivesView : UserControl
    {
        public NoDrivesView()
        {
            // Loads the XAML markup; named controls exist only after this call.
            InitializeComponent();
        }
    }
}
