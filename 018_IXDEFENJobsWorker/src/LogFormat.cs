namespace IXDEFEN.Jobs.Worker
{
    /// <summary>
    /// Log format the job can use when logging through stdout
    /// </summary>
    internal enum LogFormat
    {
        /// <summary>
        /// Plain text log lines.
        /// </summary>
        Text,
        Json,
        Csv
    }
}
