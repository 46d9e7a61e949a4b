/*
 * Shows the mount wizard's failure page. The constructor turns the caught exception into a title
 * and detail text. Initialize then sets up the navigator: an access-denied error offers a retry,
 * and any other error offers only closing. Retry, through the Next button, opens a new
 * ProgressViewModel for the same wizard.
 */
using System;
using System.Runtime.CompilerServices;

using Caliburn.Micro;
using MainApp.Library;
using IXDEFEN.Shell;
using IXDEFEN.Wizards;

namespace MainApp.Modules.MountSelector.ViewModels
{
	class ErrorViewModel : Screen, IPage
	{
		MountWizardViewModel _wizard;
		Exception _exception;

		public ErrorViewModel(MountWizardViewModel wizard, Exception exception)
		{
			_wizard = wizard;
			_exception = exception;

			// The display name is used only in the access-denied message, but it is looked up for
			// every error.
			var displayName = SHFileInfo.ForPath(wizard.ApfsVolume.MountPoint).DisplayName;

			this.Title = wizard.AsSnapshots ? MainApp.Properties.Resources.MountErrorTitleSnapshot : MainApp.Properties.Resources.MountErrorTitleVolume;
			// Access denial is reported as the volume being in use and names the volume. Other
			// errors show their own message unchanged.
			this.Details = (_exception is UnauthorizedAccessException) ?
				string.Format(MainApp.Properties.Resources.MountErrorInUseFormat, displayName) :
				_exception.Message;
		}

		public string Title { get; }
		public string Details { get; }

		public void Initialize(IPageContext context)
		{
			context.Navigator.Elements.Back.State = NavigationElementState.Disabled;

			if (_exception is UnauthorizedAccessException)
			{
				context.Navigator.Elements.Finish.State = NavigationElementState.Disabled;
				context.Navigator.Elements.Next.State = NavigationElementState.Visible;
				context.Navigator.Elements.Next.Text = MainApp.Properties.Resources.MountErrorRetryButton;
			}
			else
			{
				context.Navigator.Elements.Finish.State = NavigationElementState.Disabled;
				context.Navigator.Elements.Cancel.Text = MainApp.Properties.Resources.MountErrorCloseButton;
			}

			// Next opens a new progress page built from the same wizard, so a retry uses the
			// wizard's current volume, mode and selected ID.
			context.Navigator.Elements.Next.Invoked += (sender, e) =>
			{
				context.Navigator.NavigateTo(new ProgressViewModel(_wizard), NavigateOptions.None);
			};
		}
	}
}
