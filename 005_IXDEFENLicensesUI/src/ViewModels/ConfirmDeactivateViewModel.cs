using Caliburn.Micro;
using IXDEFEN.Licenses.UI.Properties;
using IXDEFEN.Wizards;

namespace IXDEFEN.Licenses.UI.ViewModels
{
	/// <summary>
	/// Asks to confirm moving the licence off this computer; Deactivate (Next) is usable only once
	/// confirmed and runs the deactivation flow on the progress page.
	/// </summary>
	class ConfirmDeactivateViewModel : PropertyChangedBase, IPage
	{
		private readonly LicenseWizard _wizard;
		private IPageContext _pageContext;
		private bool _isDeactivateConfirmed;

		public ConfirmDeactivateViewModel( LicenseWizard wizard )
		{
			_wizard = wizard;
		}

		public string Title => Resources.DeactivateWindowTitle;
		public string SubTitle => Resources.DeactivateWindowSubTitle;
		public string SerialNumber => _wizard.License.SerialNumber;

		public void Initialize( IPageContext context )
		{
			_pageContext = context;
			_pageContext.Navigator.Elements.Next.Text = Resources.DeactivateCommand;
			// Next stays Activated rather than Enabled until confirmed. After that, the setter
			// keeps it in step.
			_pageContext.Navigator.Elements.Next.State = IsDeactivateConfirmed ? NavigationElementState.Enabled : NavigationElementState.Activated;
			// Navigates with whatever flow the start page put on the wizard.
			_pageContext.Navigator.Elements.Next.Invoked += ( s, e ) =>
			{
				_pageContext.Navigator.NavigateTo( new ActivateProgressViewModel( _wizard ), NavigateOptions.ClickForward );
			};
		}

		public bool IsDeactivateConfirmed
		{
			get { return _isDeactivateConfirmed; }
			set
			{
				Set( ref _isDeactivateConfirmed, value );
				// Initialize must run first, or _pageContext is null and this line throws.
				_pageContext.Navigator.Elements.Next.State = value ? NavigationElementState.Enabled : NavigationElementState.Activated;
			}
		}
	}
}
