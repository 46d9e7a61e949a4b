namespace IXDEFEN.Storage.Helpers
{
	internal static class VolumeNameHelper
	{
		/// <summary>
		/// "Label (E:)" as Explorer shows it; the label alone without a mount point, the mount point
		/// alone without a label.
		/// </summary>
		public static string GetFriendlyName(string label, string mountPoint)
		{
			string drive = mountPoint?.TrimEnd('\\');

			if (string.IsNullOrEmpty(drive))
			{
				return label;
			}

			if (string.IsNullOrEmpty(label))
			{
				return drive;
			}

			return $"{label} ({drive})";
		}
	}
}
