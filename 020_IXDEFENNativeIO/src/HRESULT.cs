namespace IXDEFEN.NativeIO
{
    /// <summary>
    /// Win32 error codes callers turn into HRESULTs.
    /// </summary>
    public enum ERROR
    {
        ERROR_SUCCESS = 0,
        ERROR_FILE_NOT_FOUND = 2,
        ERROR_DRIVE_LOCKED = 108,
        ERROR_DEVICE_IN_USE = 2404,
    }

    public struct HRESULT
    {
        public HRESULT(int value)
        {
            Value = value;
        }

        public int Value { get; }

        /// <summary>
        /// HRESULT_FROM_WIN32: success and values already negative stay, others get the Win32
        /// facility and the failure bit.
        /// </summary>
        public static HRESULT FromWin32(ERROR error)
        {
            var code = (int)error;
            return new HRESULT(code <= 0 ? code : (int)(((uint)code & 0xFFFF) | 0x80070000));
        }
    }
}
