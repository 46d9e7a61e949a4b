namespace IXDEFEN.Licenses.UI.Views
{
    using System.Windows.Controls;

    public partial class ActivationSuccessView : UserControl
    {
        public ActivationSuccessView()
        {
            // InitializeComponent builds the controls declared in the XAML. Nothing else is set up
            // here.
            InitializeComponent();
        }
    }
}
