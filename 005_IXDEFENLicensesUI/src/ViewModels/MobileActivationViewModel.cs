/*
 * Page showing a QR code for activating on a mobile device. The code encodes a web address built
 * from the flow's serial number and computer ID plus this machine's name. Initialize wires Next to
 * the activation ID prompt, raises busy, and builds the code on a worker thread. The image is
 * handed to the UI thread, and after that busy is cleared and Back, Next and Cancel are enabled.
 */
using System;
using System.Windows.Media;
using Caliburn.Micro;
using IXDEFEN.Licenses.Flow;
using IXDEFEN.Licenses.UI.Properties;
using IXDEFEN.Wizards;
using QRCoder;

namespace IXDEFEN.Licenses.UI.ViewModels
{
	class MobileActivationViewModel : PropertyChangedBase, IPage
	{
		private readonly LicenseWizard _wizard;
		private ImageSource _qrCodeImage;

		public MobileActivationViewModel( LicenseWizard wizard )
		{
			_wizard = wizard;
		}

		public string Title => Resources.ActivateMobileWindowTitle;

		public void Initialize( IPageContext context )
		{
			context.Navigator.Elements.Next.State = NavigationElementState.Enabled;
			context.Navigator.Elements.Finish.State = NavigationElementState.Disabled;

			context.Navigator.Elements.Next.Invoked += ( s, e ) =>
			{
				context.Navigator.NavigateTo( new ActivationIDPromptViewModel( _wizard ), NavigateOptions.ClickForward );
			};

			_wizard.WindowViewModel.IsBusy = true;
			_ = System.Threading.Tasks.Task.Run( () =>
			  {
				  try
				  {
					  string serialNumber = (string)_wizard.CurrentFlow.GetProperty( "serialNumber" );
					  string computerID = (string)_wizard.CurrentFlow.GetProperty( "computerID" );
					  string computerName = Environment.MachineName;

					  string url = "https://go.vendor.example/software/activate?serialNumber=" + serialNumber + "&computerID=" + computerID + "&computerName=" + computerName;
					  using( QRCodeGenerator qrGenerator = new QRCodeGenerator() )
					  {
						  // ECC level Q is the QR standard's higher-middle error correction level,
						  // which lets the code be read even when part of it is damaged.
						  using( QRCodeData qrCodeData = qrGenerator.CreateQrCode( url, QRCodeGenerator.ECCLevel.Q ) )
						  {
							  using( XamlQRCode qrCode = new XamlQRCode( qrCodeData ) )
							  {
								  // GetGraphic takes the number of pixels per QR module, here 20.
								  // The image is assigned through OnUIThread, where the bound view
								  // reads it.
								  OnUIThread( () =>
								  {
									  QRCodeImage = qrCode.GetGraphic( 20 );
								  } );
							  }
						  }
					  }
				  }
				  finally
				  {
					  // Busy is cleared even when reading the properties or building the code
					  // throws. In that case the exception leaves the task, and the button update
					  // below does not run.
					  _wizard.WindowViewModel.IsBusy = false;
				  }

				  OnUIThread( () =>
				  {
					  context.Navigator.Elements.Back.State = NavigationElementState.Enabled;
					  context.Navigator.Elements.Next.State = NavigationElementState.Enabled;
					  context.Navigator.Elements.Cancel.State = NavigationElementState.Enabled;
				  } );
			  } );
		}

		public ImageSource QRCodeImage
		{
			get { return _qrCodeImage; }
			private set { Set( ref _qrCodeImage, value ); }
		}

		public string InstructionsText => Resources.MobileActivationInstructions;
	}
}
