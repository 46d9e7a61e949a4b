/*
 * Data-free message signalling a license state change; Instance is shared.
 */
namespace MainApp.Messages
{
	internal class LicenseStateChangedMessage
	{
		public LicenseStateChangedMessage() { }

		public static readonly LicenseStateChangedMessage Instance = new LicenseStateChangedMessage();
	}
}
