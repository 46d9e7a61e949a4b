using System.Windows;
using System.Windows.Controls;
using IXDEFEN.RocketUI;
using IXDEFEN.RocketUI.Windows;

namespace ApfsPasswordLibrary.Views
{
	/// <summary>
	/// Interaction logic for PasswordRequestView.xaml
	/// </summary>
	public partial class PasswordRequestView : CustomWindow
	{
		/// <summary>
		/// Gives the password field keyboard focus as soon as the window is built, so the user can
		/// type right away.
		/// </summary>
		public PasswordRequestView()
		{
			InitializeComponent();
			PasswordBox.Focus();
		}
	}
}
