namespace IXDEFEN.Wizards
{
	/// <summary>
	/// A wizard page. Initialize runs each time the page becomes the current one, with the
	/// navigator's elements reset, so handlers attached there last until the next navigation.
	/// </summary>
	public interface IPage
	{
		void Initialize(IPageContext context);
	}
}
