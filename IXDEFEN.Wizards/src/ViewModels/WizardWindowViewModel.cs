using System.Collections.ObjectModel;
using System.Windows.Media;
using Caliburn.Micro;

namespace IXDEFEN.Wizards.ViewModels
{
	/// <summary>
	/// A window holding one wizard. The last of Pages is the page shown; IsBusy covers the wizard
	/// while a page waits for work it started.
	/// </summary>
	public class WizardWindowViewModel : Screen
	{
		private bool _isBusy;

		public string Title { get; set; }

		public ImageSource Icon { get; set; }

		public ObservableCollection<IPage> Pages { get; } = new ObservableCollection<IPage>();

		public bool IsBusy
		{
			get { return _isBusy; }
			set { Set(ref _isBusy, value); }
		}
	}
}
