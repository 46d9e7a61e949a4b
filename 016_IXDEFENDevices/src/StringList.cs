/*
 * Splits a Unicode multi-string, in which each string ends in NUL and an empty string ends the
 * list, into an array. The char[] overload pins the array and passes its address to the pointer
 * overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXDEFEN.Devices
{
    internal static class StringList
    {
        public static string[] ToArray(char[] list)
        {
            // Pinning keeps the collector from moving the array while its address is being read;
            // the finally block frees the pin even if reading throws.
            var gcHandle = System.Runtime.InteropServices.GCHandle.Alloc(list, System.Runtime.InteropServices.GCHandleType.Pinned);

            try
            {
                return StringList.ToArray(gcHandle.AddrOfPinnedObject());
            }
            finally
            {
                gcHandle.Free();
            }
        }

        public static string[] ToArray(IntPtr list)
        {
            var result = new List<string>();
            var currentPointer = list;

            while (true)
            {
                var currentString = System.Runtime.InteropServices.Marshal.PtrToStringUni(currentPointer);

                // An empty string ends the list, so a buffer that starts with NUL gives an empty
                // array.
                if (currentString.Length == 0)
                {
                    break;
                }

                result.Add(currentString);
                // Steps past the string and its NUL: "abc" advances 4 chars, or 8 bytes.
                currentPointer = IntPtr.Add(currentPointer, (currentString.Length + 1) * sizeof(char));
            }

            return result.ToArray();
        }
    }
}
