/*
 * Page offering three ways to continue activation: on this computer, on a different computer, or
 * with a mobile device. The caller supplies the title and text. Setting any option to true enables
 * Next. The Next handler cancels the default step and checks the options in the order this
 * computer, different computer, mobile device, acting on the first one that is true.
 */
using System;
using Caliburn.Micro;
using IXDEFEN.Licenses.Flow;
using IXDEFEN.Wizards;

namespace IXDEFEN.Licenses.UI.ViewModels
{
	class IndirectActivationPromptViewModel : PropertyChangedBase, IPage
	{
		private readonly LicenseWizard _wizard;
		private IPageContext _pageContext;
		private bool _useThisComputer;
		private bool _useMobileDevice;
		private bool _useDifferentComputer;

		public IndirectActivationPromptViewModel( LicenseWizard wizard, string title, string contentText )
		{
			_wizard = wizard;
			Title = title;
			ContentText = contentText;
		}

		public void Initialize( IPageContext context )
		{
			_pageContext = context;
			_pageContext.Navigator.Elements.Back.State = NavigationElementState.Enabled;
			// When the page is shown again, Next is Enabled if an option is already chosen, and
			// Activated otherwise.
			_pageContext.Navigator.Elements.Next.State = UseThisComputer || UseDifferentComputer || UseMobileDevice ? NavigationElementState.Enabled : NavigationElementState.Activated;
			_pageContext.Navigator.Elements.Finish.State = NavigationElementState.Disabled;
			_pageContext.Navigator.Elements.Next.Invoking += ( s, e ) =>
			{
				// The default navigation is cancelled because each branch below navigates, or
				// advances the flow, on its own.
				e.Cancel = true;
				if( UseThisComputer )
				{
					// The flow must answer with ActivateActivityRequest, and this page is then
					// replaced by the progress page. Any other result throws on the UI thread.
					_ = _wizard.CurrentFlow.NextElementAsync().ContinueWith( ( t ) =>
					 {
						 OnUIThread( () =>
						 {
							 if( t.Result == FlowElement.ActivateActivityRequest )
							 {
								 _pageContext.Navigator.NavigateTo( new ActivateProgressViewModel( _wizard ), NavigateOptions.ReplaceSelf );
							 }
							 else
							 {
								 throw new InvalidOperationException();
							 }
						 } );
					 } );
				}
				else if( UseDifferentComputer )
				{
					_pageContext.Navigator.NavigateTo( new OtherComputerActivationViewModel( _wizard ), NavigateOptions.ClickForward );
				}
				else if( UseMobileDevice )
				{
					_pageContext.Navigator.NavigateTo( new MobileActivationViewModel( _wizard ), NavigateOptions.ClickForward );
				}
				else
				{
					// Reached when no option is true.
					throw new InvalidOperationException();
				}
			};
		}

		public string Title { get; }

		public string ContentText { get; }

		public bool UseThisComputer
		{
			get { return _useThisComputer; }
			set
			{
				Set( ref _useThisComputer, value );
				// Setting an option to false leaves Next unchanged. Each setter uses _pageContext,
				// so it needs Initialize to have run first.
				if( value )
				{
					_pageContext.Navigator.Elements.Next.State = NavigationElementState.Enabled;
				}
			}
		}

		public bool UseMobileDevice
		{
			get { return _useMobileDevice; }
			set
			{
				Set( ref _useMobileDevice, value );
				if( value )
				{
					_pageContext.Navigator.Elements.Next.State = NavigationElementState.Enabled;
				}
			}
		}

		public bool UseDifferentComputer
		{
			get { return _useDifferentComputer; }
			set
			{
				Set( ref _useDifferentComputer, value );
				if( value )
				{
					_pageContext.Navigator.Elements.Next.State = NavigationElementState.Enabled;
				}
			}
		}
	}
}
