namespace MainApp.Library
{
	/// <summary>
	/// A volume mounted from a disk image by the image mounter.
	/// </summary>
	internal interface IImagedVolumeInfo
	{
		string Source { get; }
		int ProcessID { get; }
	}
}
