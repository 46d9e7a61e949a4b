/*
 * Page where the user enters a serial number. Initialize prefills the number from the flow's
 * "serialNumber" and wires Next. Next cancels the default step, normalises the text with
 * CodeFormatter, writes it back to the flow and advances it. SerialNumberNotFoundRequest marks the
 * number invalid and keeps the page, ActivateActivityRequest moves to the progress page, and any
 * other result throws. The progress page may later trim the page history back to this prompt.
 */
using System;
using Caliburn.Micro;
using IXDEFEN.Licenses.Flow;
using IXDEFEN.Licenses.UI.Library;
using IXDEFEN.Licenses.UI.Properties;
using IXDEFEN.Wizards;

namespace IXDEFEN.Licenses.UI.ViewModels
{
	class SerialNumberPromptViewModel : PropertyChangedBase, IPage
	{
		private readonly LicenseWizard _wizard;
		private IPageContext _pageContext;
		private bool _isSerialNumberInvalid;
		private string _serialNumberText;

		public SerialNumberPromptViewModel( LicenseWizard wizard )
		{
			_wizard = wizard;
		}

		public string Title => string.Format( Resources.SerialNumberHeader, _wizard.Parameters.ProductName );

		public void Initialize( IPageContext context )
		{
			_pageContext = context;
			_pageContext.Navigator.Elements.Next.State = NavigationElementState.Enabled;
			_pageContext.Navigator.Elements.Finish.State = NavigationElementState.Disabled;

			// This must follow the _pageContext assignment, because the setter's UpdateNextButton
			// uses it.
			SerialNumberText = (string)_wizard.CurrentFlow.GetProperty( "serialNumber" );
			// It is called directly because the setter only updates Next when the value changes. A
			// prefilled null, for example, equals the initial field and triggers no update.
			UpdateNextButton();

			_pageContext.Navigator.Elements.Next.Invoking += ( s, e ) =>
			{
				// Format serial number.
				e.Cancel = true;
				// The formatted value, for example "abcde fghij" becoming "abcde-fghij", is shown
				// in the box and also sent to the flow.
				SerialNumberText = CodeFormatter.Format( SerialNumberText );

				_wizard.WindowViewModel.IsBusy = true;
				IsSerialNumberInvalid = false;
				_wizard.CurrentFlow.SetProperty( "serialNumber", SerialNumberText );
				_ = _wizard.CurrentFlow.NextElementAsync().ContinueWith( ( t ) =>
				   {
					   OnUIThread( () =>
					  {
						  // Only the not-found branch re-enables Back and Cancel and keeps the
						  // page open for correction.
						  if( t.Result == FlowElement.SerialNumberNotFoundRequest )
						  {
							  IsSerialNumberInvalid = true;
							  _wizard.WindowViewModel.IsBusy = false;
							  _pageContext.Navigator.Elements.Back.State = NavigationElementState.Enabled;
							  _pageContext.Navigator.Elements.Cancel.State = NavigationElementState.Enabled;
						  }
						  else if( t.Result == FlowElement.ActivateActivityRequest )
						  {
							  _wizard.WindowViewModel.IsBusy = false;
							  _pageContext.Navigator.NavigateTo( new ActivateProgressViewModel( _wizard ), NavigateOptions.ClickForward );
						  }
						  else
						  {
							  throw new InvalidOperationException();
						  }
					  } );
				   } );
			};
		}

		public string SerialLocationText => string.Format( Resources.SerialNumberLocation, _wizard.Parameters.ProductName );
		public string SerialLocation1Title => string.Format( Resources.SerialNumberLocationDeviceTitle, _wizard.Parameters.ProductName );
		public string SerialLocation1Text => Resources.SerialNumberLocationDeviceMessage;
		public string SerialLocation2Title => string.Format( Resources.SerialNumberLocationOnlineTitle, _wizard.Parameters.ProductName );
		public string SerialLocation2Text => Resources.SerialNumberLocationOnlineMessage;

		public bool IsSerialNumberInvalid
		{
			get { return _isSerialNumberInvalid; }
			private set { Set( ref _isSerialNumberInvalid, value ); }
		}

		public string SerialNumberText
		{
			get { return _serialNumberText; }
			set
			{
				// Set reports true only when the value actually changed.
				if( Set( ref _serialNumberText, value ) )
				{
					UpdateNextButton();
				}
			}
		}

		private void UpdateNextButton()
		{
			// The length count includes dashes, so a formatted "ABCDE-FGHIJ-KLMNO-PQ" is exactly
			// 20 characters and enables Next.
			_pageContext.Navigator.Elements.Next.State = ( SerialNumberText != null && SerialNumberText.Length >= 20 ) ? NavigationElementState.Enabled : NavigationElementState.Activated;
		}
	}
}
