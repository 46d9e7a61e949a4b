using System.Windows;

namespace IXDEFEN.Wizards.Views
{
	public partial class WizardWindowView : Window
	{
		public WizardWindowView()
		{
			InitializeComponent();
		}
	}
}
