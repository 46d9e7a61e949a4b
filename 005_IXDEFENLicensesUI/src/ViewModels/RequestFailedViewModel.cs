/*
 * Page explaining why a license request failed. The constructor reads the flow's "requestResult"
 * once, as a boxed int converted to RequestResult. ContentText maps InvalidSerialNumber and
 * SerialNumberNakNak, InvalidComputer, and ExpiredSerialNumber to their messages, several of them
 * with an embedded link. Any other value gets the unknown error message with its number.
 */
using System;
using System.Linq;
using IXDEFEN.Licenses.Flow;
using IXDEFEN.Licenses.UI.Properties;
using IXDEFEN.Wizards;

namespace IXDEFEN.Licenses.UI.ViewModels
{
	class RequestFailedViewModel : IPage
	{
		private readonly LicenseWizard _wizard;
		private readonly RequestResult _requestResult;

		public RequestFailedViewModel( LicenseWizard wizard )
		{
			_wizard = wizard;
			// The (int) unboxing only succeeds when the stored object is exactly a boxed int.
			_requestResult = (RequestResult)(int)_wizard.CurrentFlow.GetProperty( "requestResult" );
		}

		public void Initialize( IPageContext context )
		{
			context.Navigator.Elements.Next.State = NavigationElementState.Disabled;
			context.Navigator.Elements.Finish.State = NavigationElementState.Disabled;
		}

		public string Title => string.Format( Resources.CouldntActivateHeader, _wizard.Parameters.ProductName );

		/// <summary>
		/// Builds a short label from a full address: the host followed by the path, with any query
		/// cut off. For example, host h, path /a/b and query ?x=1 give "h/a/b".
		/// </summary>
		private string GetDisplayStringFromURL( string url )
		{
			Uri uri = new Uri( url );
			if( !string.IsNullOrEmpty( uri.PathAndQuery ) )
			{
				if( uri.PathAndQuery.Contains( '?' ) )
				{
					return uri.Host + uri.PathAndQuery.Split( '?' )[0];
				}
				else
				{
					return uri.Host + uri.PathAndQuery;
				}
			}
			else
			{
				return uri.Host;
			}
		}

		public string ContentText
		{
			get
			{
				switch( _requestResult )
				{
					case RequestResult.InvalidSerialNumber:
					case RequestResult.SerialNumberNakNak:
						return string.Format( Properties.Resources.InvalidLicenseMessage, _wizard.Parameters.ProductName, "<a href=\"https://vendor.example/support\">vendor.example/support</a>" );

					case RequestResult.InvalidComputer:
						// The license's serial number goes into the management link's query, while
						// the visible link text is a fixed host name.
						string url = string.Format( "https://go.vendor.example/software/licenses/manage?serialNumber={0}", _wizard.License.SerialNumber );
						string displayURL = "software.vendor.example";
						return string.Format( Resources.NoSeatsMessage, _wizard.Parameters.ProductName, string.Format( "<a href=\"{0}\">{1}</a>", url, displayURL ) );

					case RequestResult.ExpiredSerialNumber:
						return string.Format( Properties.Resources.LicenseAlreadyExpiredMessage, _wizard.Parameters.ProductName );
				}

				// Reached for every value not handled above. The numeric value is shown so an
				// unlisted result can still be told apart.
				return string.Format( Properties.Resources.UnknownErrorMessage, (int)_requestResult );
			}
		}
	}
}
