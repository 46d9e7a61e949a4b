namespace IXDEFEN.Licenses.UI.Views
{
    using System.Windows.Controls;

    public partial class SerialNumberPromptView : UserControl
    {
        public SerialNumberPromptView()
        {
            // InitializeComponent builds the controls declared in the XAML. Nothing else is set up
            // here.
            InitializeComponent();
        }
    }
}
