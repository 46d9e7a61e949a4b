using Caliburn.Micro;
using IXDEFEN.Wizards;

namespace IXDEFEN.Licenses.UI.ViewModels
{
	/// <summary>
	/// A page that shows its work running; the page starts the work in Initialize.
	/// </summary>
	abstract class ProgressViewModel : PropertyChangedBase, IPage
	{
		public abstract void Initialize( IPageContext context );
	}
}
