/*
 * Page where the user enters an activation ID. Next normalises the ID with CodeFormatter, stores
 * it in the flow as "activationID" and advances the flow. An ActivateWebRequest result marks the
 * ID invalid and keeps the page. ActivateActivityRequest moves to the progress page.
 * ActivateCompleteRequest advances the flow once more, refreshes the license and then shows the
 * success page. Any other result throws.
 */
using System;
using System.ComponentModel;
using Caliburn.Micro;
using IXDEFEN.Licenses.Flow;
using IXDEFEN.Licenses.UI.Library;
using IXDEFEN.Licenses.UI.Properties;
using IXDEFEN.Wizards;

namespace IXDEFEN.Licenses.UI.ViewModels
{
	class ActivationIDPromptViewModel : PropertyChangedBase, IPage
	{
		private readonly LicenseWizard _wizard;
		private IPageContext _pageContext;
		private string _activationID;
		private bool _isActivationIDInvalid;

		public ActivationIDPromptViewModel( LicenseWizard wizard )
		{
			_wizard = wizard;
		}

		public void Initialize( IPageContext context )
		{
			_pageContext = context;
			_pageContext.Navigator.Elements.Next.State = NavigationElementState.Enabled;
			_pageContext.Navigator.Elements.Finish.State = NavigationElementState.Disabled;

			// Next is Enabled just above, but this call sets its real state from the current ID,
			// which is null on a new page.
			UpdateNextButton();

			_pageContext.Navigator.Elements.Next.Invoked += ( s, e ) =>
			{
				ActivationID = CodeFormatter.Format( ActivationID );
				// Busy is raised and the invalid flag cleared before the request, so an earlier
				// error does not stay visible while the flow works.
				_wizard.WindowViewModel.IsBusy = true;
				IsActivationIDInvalid = false;
				_wizard.CurrentFlow.SetProperty( "activationID", ActivationID );
				_ = _wizard.CurrentFlow.NextElementAsync().ContinueWith( ( t ) =>
				{
					OnUIThread( () =>
					   {
						   // Only this branch clears busy and re-enables Back and Cancel, leaving
						   // the user on the page to correct the ID.
						   if( t.Result == FlowElement.ActivateWebRequest )
						   {
							   IsActivationIDInvalid = true;
							   _wizard.WindowViewModel.IsBusy = false;
							   _pageContext.Navigator.Elements.Back.State = NavigationElementState.Enabled;
							   _pageContext.Navigator.Elements.Cancel.State = NavigationElementState.Enabled;
						   }
						   else if( t.Result == FlowElement.ActivateActivityRequest )
						   {
							   _pageContext.Navigator.NavigateTo( new ActivateProgressViewModel( _wizard ), NavigateOptions.ClickForward );
						   }
						   else if( t.Result == FlowElement.ActivateCompleteRequest )
						   {
							   // The completed request still needs one more flow step. The license
							   // is refreshed before the success page is built, so that page reads
							   // the updated license state.
							   _ = _wizard.CurrentFlow.NextElementAsync().ContinueWith( async ( t2 ) =>
								 {
									 await _wizard.License.RefreshAsync();
									 OnUIThread( () =>
									  {
										  _pageContext.Navigator.NavigateTo( new ActivationSuccessViewModel( _wizard ), NavigateOptions.ClickForward );
									  } );
								 } );
						   }
						   else
						   {
							   throw new InvalidOperationException();
						   }
					   } );
				} );
			};
		}

		private void UpdateNextButton()
		{
			// The length count includes dashes. For example, "ABCDE-FGHIJ-KLMNO" has 17
			// characters, so Next stays Activated, while 20 or more characters make it Enabled.
			_pageContext.Navigator.Elements.Next.State = ActivationID != null && ActivationID.Length >= 20 ? NavigationElementState.Enabled : NavigationElementState.Activated;
		}

		public string Title => string.Format( Resources.ActivationIDHeader, _wizard.Parameters.ProductName );

		public string ActivationID
		{
			get { return _activationID; }
			set
			{
				Set( ref _activationID, value );
				// Runs on every assignment, including the formatted value written back when Next
				// is invoked.
				UpdateNextButton();
			}
		}

		public bool IsActivationIDInvalid
		{
			get { return _isActivationIDInvalid; }
			private set { Set( ref _isActivationIDInvalid, value ); }
		}
	}
}
