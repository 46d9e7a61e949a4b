/*
 * Success page whose heading and message the constructor picks from the flow type. For activation,
 * a valid license that has an expiration date gets a message with that date, worded one way when
 * the subscription renews automatically and another when it does not. Otherwise activation gets a
 * plain message. Reactivation and deactivation use their own texts, and any other flow type
 * throws.
 */
using System;
using IXDEFEN.RocketUI;

namespace IXDEFEN.Licenses.UI.ViewModels
{
	class ActivationSuccessViewModel : SuccessViewModel
	{
		public ActivationSuccessViewModel( LicenseWizard wizard )
		{
			switch( wizard.CurrentFlow.FlowType )
			{
				case Flow.FlowType.Activate:
					Title = string.Format( Properties.Resources.ActivationSuccessHeader, wizard.Parameters.LicenseName );
					// Both conditions must hold before .Value is read, so a license without an
					// expiration date, or one that is not Valid, gets the plain message.
					if( wizard.License.LicenseExpirationDate != null && wizard.License.State == LicenseState.Valid )
					{
						if( wizard.License.SubscriptionWillRenewAutomatically )
						{
							ContentText = string.Format( Properties.Resources.ActivationSuccessWithLicenseExpirationRenewsMessage, wizard.Parameters.LicenseName, wizard.License.LicenseExpirationDate.Value );
						}
						else
						{
							ContentText = string.Format( Properties.Resources.ActivationSuccessWithLicenseExpirationMessage, wizard.Parameters.LicenseName, wizard.License.LicenseExpirationDate.Value );
						}
					}
					else
					{
						ContentText = string.Format( Properties.Resources.ActivationSuccessMessage, wizard.Parameters.LicenseName );
					}
					break;

				case Flow.FlowType.Reactivate:
					Title = string.Format( Properties.Resources.ReactivationSuccessHeader, wizard.Parameters.LicenseName );
					// The nullable date goes straight into the format, and string.Format renders a
					// null argument as empty text.
					ContentText = string.Format( Properties.Resources.ReactivataionSuccessMessage, wizard.Parameters.LicenseName, wizard.License.LicenseExpirationDate );
					break;

				case Flow.FlowType.Deactivate:
					Title = Properties.Resources.DeactivationSuccessHeader;
					ContentText = Properties.Resources.DeactivationSuccessMessage;
					break;

				default:
					throw new InvalidOperationException();
			}
		}

		public SymbolType Symbol => SymbolType.CheckmarkCircleSolid;
	}
}
