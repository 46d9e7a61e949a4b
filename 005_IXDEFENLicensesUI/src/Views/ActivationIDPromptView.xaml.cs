namespace IXDEFEN.Licenses.UI.Views
{
    using System.Windows.Controls;

    public partial class ActivationIDPromptView : UserControl
    {
        public ActivationIDPromptView()
        {
            // InitializeComponent builds the controls declared in the XAML. Nothing else is set up
            // here.
            InitializeComponent();
        }
    }
}
