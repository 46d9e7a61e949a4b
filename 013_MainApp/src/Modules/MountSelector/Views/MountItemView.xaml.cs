using System.Windows.Controls;

namespace MainApp.Modules.MountSelector.Views
{
	public partial class MountItemView : UserControl
	{
		public MountItemView()
		{
			// Loads the XAML; named elements are null before this call.
			InitializeComponent();
		}
	}
}
