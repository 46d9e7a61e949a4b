using Caliburn.Micro;
using IXDEFEN.Licenses.Flow;
using IXDEFEN.Licenses.UI.Properties;
using IXDEFEN.Wizards;

namespace IXDEFEN.Licenses.UI.ViewModels
{
	/// <summary>
	/// First page: the licence's state and the ways on from it. Next starts the flow of the chosen
	/// way: activating a serial number or reactivating with a different one at the serial number
	/// prompt, or moving the activated licence off this computer.
	/// </summary>
	class StartPageViewModel : PropertyChangedBase, IPage
	{
		private readonly LicenseWizard _wizard;
		private IPageContext _pageContext;
		private bool _useSerialNumber;
		private bool _useDifferentLicense;
		private bool _moveLicense;

		public StartPageViewModel( LicenseWizard wizard )
		{
			_wizard = wizard;
			// An upgrade wizard gets upgrade-specific texts and values.
			Values = wizard is UpgradeWizard ? (ILicenseUIValues)new UpgradeUIValues( wizard.License, wizard.Parameters ) : new LicenseUIValues( wizard.License, wizard.Parameters );
		}

		public ILicenseUIValues Values { get; }

		/// <summary>
		/// Moving is offered only for a licence that has already been activated.
		/// </summary>
		public bool CanMoveLicense => _wizard.License.HasBeenActivated;

		public void Initialize( IPageContext context )
		{
			_pageContext = context;
			// Next stays Activated, not Enabled, until one of the options is chosen.
			_pageContext.Navigator.Elements.Next.State = UseSerialNumber || UseDifferentLicense || MoveLicense ? NavigationElementState.Enabled : NavigationElementState.Activated;
			_pageContext.Navigator.Elements.Next.Invoking += ( s, e ) =>
			{
				// Cancels the default move forward. The handler navigates itself, to the page of
				// the chosen flow.
				e.Cancel = true;
				// If more than one option is set, moving the licence takes precedence.
				if( MoveLicense )
				{
					_wizard.CurrentFlow = new LicenseFlow( _wizard.License, FlowType.Deactivate );
					_pageContext.Navigator.NavigateTo( new ConfirmDeactivateViewModel( _wizard ), NavigateOptions.ClickForward );
					return;
				}

				// Reactivate and Activate both go on to the serial number prompt; only the flow
				// type differs.
				_wizard.CurrentFlow = new LicenseFlow( _wizard.License, UseDifferentLicense ? FlowType.Reactivate : FlowType.Activate );
				_pageContext.Navigator.NavigateTo( new SerialNumberPromptViewModel( _wizard ), NavigateOptions.ClickForward );
			};
		}

		public string SerialNumberOptionText => Resources.AlreadyHaveLicense;
		public string SerialNumberOptionDescription => string.Format( Resources.ActivateLicenseWithSerialNumber, _wizard.Parameters.ProductName );
		public string DifferentLicenseOptionText => Resources.RenewLicense;
		public string DifferentLicenseOptionDescription => Resources.HaveDifferentLicense;
		public string MoveLicenseOptionText => Resources.MoveLicenseTitle;
		public string MoveLicenseOptionDescription => Resources.MoveLicenseDescription;

		public bool UseSerialNumber
		{
			get { return _useSerialNumber; }
			set
			{
				Set( ref _useSerialNumber, value );
				// Clearing an option never sets Next back to Activated. Like the other setters,
				// this needs Initialize to have run.
				if( value )
				{
					_pageContext.Navigator.Elements.Next.State = NavigationElementState.Enabled;
				}
			}
		}

		public bool UseDifferentLicense
		{
			get { return _useDifferentLicense; }
			set
			{
				Set( ref _useDifferentLicense, value );
				if( value )
				{
					_pageContext.Navigator.Elements.Next.State = NavigationElementState.Enabled;
				}
			}
		}

		public bool MoveLicense
		{
			get { return _moveLicense; }
			set
			{
				Set( ref _moveLicense, value );
				if( value )
				{
					_pageContext.Navigator.Elements.Next.State = NavigationElementState.Enabled;
				}
			}
		}
	}
}
