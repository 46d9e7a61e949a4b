using System;
using System.Runtime.InteropServices;
using System.Text;


namespace IXDEFEN.Platforms.Windows
{
    /// <summary>
    /// This class provides interop access to native Windows functions
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Interoperability", "CA1401:P/Invokes should not be visible", Justification = "Needed.")]
    internal static class NativeMethods
    {                                
        /// <summary>
        /// Converts a uint64 bit 64 value to a formatted string.
        /// </summary>
        /// <param name="qdw">[in] long value</param>
        /// <param name="pszBuf">[out] pointer to a buffer that receives the result of the function</param>
        /// <param name="cchBuf">[in] size, in TCHARs, of the buffer pointed to by pszBuf</param>
        /// <returns>A pointer to the converted string pszBuf</returns>
        [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr StrFormatByteSize(long qdw, StringBuilder pszBuf, int cchBuf);

        /// <summary>
        /// Converts the long value to in kilobytes (KB).
        /// </summary>
        /// <param name="qdw">[in] long value</param>
        /// <param name="pszBuf">[out] pointer to a buffer that receives the result of the function</param>
        /// <param name="cchBuf">[in] size, in TCHARs, of the buffer pointed to by pszBuf</param>
        /// <returns>A pointer to the converted string pszBuf</returns>            
        [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr StrFormatKBSize(long qdw, StringBuilder pszBuf, int cchBuf);
    }
}
