using System.Windows;
using System.Windows.Controls;

namespace MainApp.Modules.MountSelector.Views
{
	/// <summary>
	/// Interaction logic for MountWizardView.xaml
	/// </summary>
	public partial class MountWizardView
	{
		/// <summary>
		/// Window that hosts the wizard control named "wizard".
		/// </summary>
		public MountWizardView()
		{
			InitializeComponent();
		}
	}
}
