namespace IXDEFEN.Licenses.Flow
{
    public enum RequestResult
    {
        /// <summary>
        /// It is stored boxed as int under "requestResult", so the member order fixes the values.
        /// </summary>
        InvalidSerialNumber,
        SerialNumberNakNak,
        InvalidComputer,
        ExpiredSerialNumber,
    }
}
