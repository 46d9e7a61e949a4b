namespace IXDEFEN.Wizards
{
	/// <summary>
	/// How a page joins the wizard's pages: None and ClickForward add it after the current page
	/// (Back returns), ReplaceSelf puts it in place of the current page, NewNavigation makes it
	/// the only page.
	/// </summary>
	public enum NavigateOptions
	{
		None,
		ClickForward,
		ReplaceSelf,
		NewNavigation,
	}
}
