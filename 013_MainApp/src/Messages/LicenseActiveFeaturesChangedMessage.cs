/*
 * Data-free message; publishers can reuse the shared Instance instead of allocating one.
 */
namespace MainApp.Messages
{
	internal class LicenseActiveFeaturesChangedMessage
	{
		public LicenseActiveFeaturesChangedMessage() { }

		public static readonly LicenseActiveFeaturesChangedMessage Instance = new LicenseActiveFeaturesChangedMessage();
	}
}
