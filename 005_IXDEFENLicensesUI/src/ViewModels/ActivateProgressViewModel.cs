/*
 * Progress page shown while the current flow performs its activate, reactivate or deactivate step.
 * Initialize disables Back, Next and Finish, advances the flow, refreshes the license, and then on
 * the UI thread chooses the next page from the outcome and navigates to it with ReplaceSelf. A
 * faulted step leads to the indirect activation prompt for activate and reactivate flows, and to
 * the error page otherwise. A completed result maps to the success page, the indirect prompt, or
 * the request-failed page. Title gives a heading per flow type and throws for any other type.
 */
using System;
using System.Linq;
using IXDEFEN.Licenses.Flow;
using IXDEFEN.Licenses.UI.Properties;
using IXDEFEN.Wizards;

namespace IXDEFEN.Licenses.UI.ViewModels
{
	class ActivateProgressViewModel : ProgressViewModel
	{
		private readonly LicenseWizard _wizard;

		public ActivateProgressViewModel( LicenseWizard wizard )
		{
			_wizard = wizard;
		}

		public override void Initialize( IPageContext context )
		{
			context.Navigator.Elements.Back.State = NavigationElementState.Disabled;
			context.Navigator.Elements.Next.State = NavigationElementState.Disabled;
			context.Navigator.Elements.Finish.State = NavigationElementState.Disabled;
			context.Navigator.Elements.Cancel.State = NavigationElementState.Activated;

			// The license is refreshed before the outcome is examined, whether the flow step
			// failed or not.
			_ = _wizard.CurrentFlow.NextElementAsync().ContinueWith( async ( t ) =>
			 {
				 await _wizard.License.RefreshAsync();
				 OnUIThread( () =>
				  {
					  IPage nextPage = null;
					  bool checkOldActivationProblemChanged = false;
					  if( t.IsFaulted )
					  {
						  if( _wizard.CurrentFlow.FlowType == FlowType.Activate || _wizard.CurrentFlow.FlowType == FlowType.Reactivate )
						  {
							  Exception exception = t.Exception;
							  // When the aggregate holds exactly one inner exception, its message
							  // is shown instead of the aggregate's own message.
							  if( exception is AggregateException aggregateException && aggregateException.InnerExceptions.Count() == 1 )
							  {
								  exception = aggregateException.InnerExceptions.First();
							  }

							  string title = string.Format( Resources.CouldntActivateInstruction, _wizard.Parameters.ProductName );
							  string contentText = exception.Message;
							  nextPage = new IndirectActivationPromptViewModel( _wizard, title, contentText );
						  }
						  else
						  {
							  nextPage = new ErrorViewModel( string.Format( Resources.CouldntDeactivateInstruction, _wizard.Parameters.ProductName ), t.Exception );
						  }
					  }
					  else if( t.IsCompleted )
					  {
						  if( t.Result == FlowElement.ActivateCompleteRequest )
						  {
							  nextPage = new ActivationSuccessViewModel( _wizard );
						  }
						  else if( t.Result == FlowElement.ActivateWebRequest )
						  {
							  string title = Resources.NoInternetInstruction;
							  string contentText = string.Format( Resources.NoInternetMessage, _wizard.Parameters.ProductName );
							  nextPage = new IndirectActivationPromptViewModel( _wizard, title, contentText );
						  }
						  else if( t.Result == FlowElement.RequestFailed )
						  {
							  nextPage = new RequestFailedViewModel( _wizard );
							  checkOldActivationProblemChanged = true;
						  }
						  else
						  {
							  // Any other flow result is unexpected here and throws on the UI
							  // thread.
							  throw new InvalidOperationException();
						  }
					  }
					  else
					  {
						  throw new InvalidOperationException();
					  }

					  // The busy state is cleared before navigating, so the next page starts with
					  // the wizard idle.
					  _wizard.WindowViewModel.IsBusy = false;
					  context.Navigator.NavigateTo( nextPage, NavigateOptions.ReplaceSelf );
					  if( checkOldActivationProblemChanged )
					  {
						  SerialNumberPromptViewModel oldActivationProblemChanged = _wizard.WindowViewModel.Pages.OfType<SerialNumberPromptViewModel>().FirstOrDefault();
						  if( oldActivationProblemChanged != null )
						  {
							  // Removes every page between the serial number prompt and the last
							  // page, so that page ends up directly before the failure page. For
							  // example, [Start, Serial, X, RequestFailed] becomes [Start, Serial,
							  // RequestFailed]. The count check stops the loop when only one page
							  // remains.
							  while( _wizard.WindowViewModel.Pages.Count > 1 && !( _wizard.WindowViewModel.Pages[_wizard.WindowViewModel.Pages.Count - 2] is SerialNumberPromptViewModel ) )
							  {
								  _wizard.WindowViewModel.Pages.RemoveAt( _wizard.WindowViewModel.Pages.Count - 2 );
							  }
						  }
					  }
				  } );
			 } );
		}

		public string Title
		{
			get
			{
				switch( _wizard.CurrentFlow.FlowType )
				{
					case FlowType.Activate:
						return string.Format( Resources.ActivatingTitle, _wizard.Parameters.ProductName );

					case FlowType.Reactivate:
						return string.Format( Resources.ReactivatingTitle, _wizard.Parameters.ProductName );

					case FlowType.Deactivate:
						return Resources.DeactivateProgressTitle;

					default:
						throw new InvalidOperationException();
				}
			}
		}
	}
}
