using Caliburn.Micro;

namespace IntroWindow.ViewModels
{
	/// <summary>
	/// The intro window, titled by its display name, showing its pages in order.
	/// </summary>
	public class IntroWindowViewModel : Screen
	{
		public IntroWindowViewModel(string title, IntroPageViewModel[] pages)
		{
			DisplayName = title;
			Pages = pages;
		}

		public IntroPageViewModel[] Pages { get; }
	}
}
