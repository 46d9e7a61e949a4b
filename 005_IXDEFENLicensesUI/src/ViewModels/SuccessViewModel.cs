/*
 * Base class for the final success pages. Derived constructors set Title and ContentText, and
 * Initialize leaves Finish as the only enabled navigation element.
 */
using IXDEFEN.Wizards;

namespace IXDEFEN.Licenses.UI.ViewModels
{
	abstract class SuccessViewModel : IPage
	{
		public string Title { get; protected set; }
		public string ContentText { get; protected set; }

		public void Initialize( IPageContext context )
		{
			context.Navigator.Elements.Back.State = NavigationElementState.Disabled;
			context.Navigator.Elements.Next.State = NavigationElementState.Disabled;
			context.Navigator.Elements.Finish.State = NavigationElementState.Enabled;
			context.Navigator.Elements.Cancel.State = NavigationElementState.Disabled;
		}
	}
}
