/*
 * Page that shows the serial number and computer ID so the user can activate this computer from
 * another one. Initialize enables Next, disables Back, Cancel and Finish, raises busy, and reads
 * both values from the flow on a worker thread. Next leads to the activation ID prompt.
 */
using Caliburn.Micro;
using IXDEFEN.Licenses.Flow;
using IXDEFEN.Licenses.UI.Properties;
using IXDEFEN.Wizards;

namespace IXDEFEN.Licenses.UI.ViewModels
{
	class OtherComputerActivationViewModel : PropertyChangedBase, IPage
	{
		private readonly LicenseWizard _wizard;
		private IPageContext _pageContext;
		private string _serialNumber;
		private string _computerID;

		public OtherComputerActivationViewModel( LicenseWizard wizard )
		{
			_wizard = wizard;
		}

		public string Title => Resources.ActivateOtherComputerHeader;

		public void Initialize( IPageContext context )
		{
			_pageContext = context;
			// Next is enabled right away, while Back and Cancel wait until the worker thread below
			// has finished reading.
			_pageContext.Navigator.Elements.Next.State = NavigationElementState.Enabled;
			_pageContext.Navigator.Elements.Back.State = NavigationElementState.Disabled;
			_pageContext.Navigator.Elements.Cancel.State = NavigationElementState.Disabled;
			_pageContext.Navigator.Elements.Finish.State = NavigationElementState.Disabled;

			_pageContext.Navigator.Elements.Next.Invoked += ( s, e ) =>
			{
				_pageContext.Navigator.NavigateTo( new ActivationIDPromptViewModel( _wizard ), NavigateOptions.ClickForward );
			};

			_wizard.WindowViewModel.IsBusy = true;
			_ = System.Threading.Tasks.Task.Run( () =>
			   {
				   try
				   {
					   // The explicit casts throw if the flow holds a value of another type, and a
					   // null value stays null.
					   SerialNumber = (string)_wizard.CurrentFlow.GetProperty( "serialNumber" );
					   ComputerID = (string)_wizard.CurrentFlow.GetProperty( "computerID" );
				   }
				   finally
				   {
					   // Also when a property read throws, the wizard stops being busy and the
					   // buttons are enabled again.
					   _wizard.WindowViewModel.IsBusy = false;
					   OnUIThread( () =>
					  {
						  _pageContext.Navigator.Elements.Back.State = NavigationElementState.Enabled;
						  _pageContext.Navigator.Elements.Next.State = NavigationElementState.Enabled;
						  _pageContext.Navigator.Elements.Cancel.State = NavigationElementState.Enabled;
					  } );
				   }
			   } );
		}

		public string InstructionsText => string.Format( Resources.OfflineActivationInstructions, _wizard.Parameters.ProductName );

		public string SerialNumber
		{
			get { return _serialNumber; }
			private set { Set( ref _serialNumber, value ); }
		}

		public string ComputerID
		{
			get { return _computerID; }
			private set { Set( ref _computerID, value ); }
		}
	}
}
