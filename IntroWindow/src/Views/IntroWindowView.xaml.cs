using System.Windows.Controls;

namespace IntroWindow.Views
{
	public partial class IntroWindowView : UserControl
	{
		public IntroWindowView()
		{
			InitializeComponent();
		}
	}
}
