namespace IXDEFEN.Storage.Helpers
{
	internal static class Conversions
	{
		/// <summary>
		/// 1,048,576 bytes. Dividing a byte count by it gives mebibytes.
		/// </summary>
		public const int OneMB = 1024 * 1024;
	}
}
