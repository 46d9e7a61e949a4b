using System;
using System.IO;
using IXDEFEN.Licenses;

namespace Licenses
{
    /// <summary>
    /// Opens the product licence from its record under the machine's common application data.
    /// </summary>
    public static class LicenseProvider
    {
        internal static string RecordPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "IXDEFEN", "MacDrive", "License.txt");

        /// <summary>
        /// Throws when the record can't be read.
        /// </summary>
        public static ILicense Open()
        {
            return new License(RecordPath);
        }

        /// <summary>
        /// Null when the record can't be read.
        /// </summary>
        public static ILicense TryOpen()
        {
            try
            {
                return Open();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
