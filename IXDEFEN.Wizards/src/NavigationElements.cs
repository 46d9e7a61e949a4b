namespace IXDEFEN.Wizards
{
	public class NavigationElements
	{
		internal NavigationElements(Navigator navigator)
		{
			Back = new NavigationElement(navigator.GoBack);
			// Next has no default action, unlike Back, Finish and Cancel.
			Next = new NavigationElement(null);
			Finish = new NavigationElement(navigator.Close);
			Cancel = new NavigationElement(navigator.Close);
		}

		public NavigationElement Back { get; }
		public NavigationElement Next { get; }
		public NavigationElement Finish { get; }
		public NavigationElement Cancel { get; }
	}
}
