namespace IXDEFEN.NativeIO
{
    public static class NativeFileDeviceIoControlExtensions
    {
        /// <summary>
        /// A control code without input or output; throws when it fails.
        /// </summary>
        public static void DeviceIoControl(this NativeFile file, int controlCode)
        {
            file.DeviceIoControl(controlCode, null, null);
        }
    }
}
