namespace IXDEFEN.Wizards
{
	public interface IPageContext
	{
		Navigator Navigator { get; }
	}
}
