using System.Windows.Controls;

namespace MainApp.Modules.MountSelector.Views
{
	public partial class SelectMountView : UserControl
	{
		public SelectMountView()
		{
			// Loads the XAML; named elements are null before this call.
			InitializeComponent();
		}
	}
}
