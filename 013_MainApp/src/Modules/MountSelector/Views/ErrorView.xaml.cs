using System.Windows.Controls;

namespace MainApp.Modules.MountSelector.Views
{
	public partial class ErrorView : UserControl
	{
		public ErrorView()
		{
			// Loads the XAML; named elements are null before this call.
			InitializeComponent();
		}
	}
}
