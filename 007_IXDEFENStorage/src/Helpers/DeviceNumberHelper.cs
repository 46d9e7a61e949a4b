using System;
using IXDEFEN.NativeIO;
using IXDEFEN.Storage.Native;

// ReSharper disable CheckNamespace
namespace IXDEFEN.Storage.Helpers
{
	internal static class DeviceNumberHelper
	{
		/// <summary>
		/// Returns the device number for the device at path. A null path throws
		/// ArgumentNullException, and opening or querying the device throws on failure.
		/// </summary>
		public static int FromPath(string path)
		{
			if (path == null)
			{
				throw new ArgumentNullException();
			}

			// ATENTION: Se non si usa il NativeFile.DeviceAccessFlags.None, il NativeFile.OpenDevice 
			//           fallisce per i device di tipo removebly. Es. Serial ATAPI MEDIA
			using (var file = NativeFile.OpenDevice(path, NativeFile.DeviceAccessFlags.None))
			{
				// It throws an exception if something is wrong.
				return STORAGE_DEVICE_NUMBER.FromDeviceFile(file).DeviceNumber;
			}
		}
	}
}
