/*
 * Code-behind for a WPF user control whose constructor only loads its XAML markup through
 * InitializeComponent.
 */
namespace IXDEFEN.Licenses.UI.Views
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class ConfirmDeactivateView : UserControl
    {
        public ConfirmDeactivateView()
        {
            InitializeComponent();
        }
    }
}
