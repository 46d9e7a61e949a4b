namespace IXDEFEN.Wizards
{
	/// <summary>
	/// Enabled and Visible: shown and usable. Disabled: shown, not usable. Activated: shown as the
	/// page's next step but not usable yet. Hidden: not shown.
	/// </summary>
	public enum NavigationElementState
	{
		Enabled,
		Disabled,
		Activated,
		Visible,
		Hidden,
	}
}
