using System.Windows.Controls;

namespace MainApp.Modules.MountSelector.Views
{
	public partial class ProgressView : UserControl
	{
		public ProgressView()
		{
			// Loads the XAML; named elements are null before this call.
			InitializeComponent();
		}
	}
}
