using System.Windows.Media;

namespace IntroWindow.ViewModels
{
	/// <summary>
	/// One page of the intro: a title, a picture and a text.
	/// </summary>
	public class IntroPageViewModel
	{
		public IntroPageViewModel(string title, ImageSource image, string body)
		{
			Title = title;
			Image = image;
			Body = body;
		}

		public string Title { get; }
		public ImageSource Image { get; }
		public string Body { get; }
	}
}
