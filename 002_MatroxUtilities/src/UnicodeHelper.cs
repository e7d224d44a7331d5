using System;
using System.Text;

namespace Matrox.Utilities
{
    /// <summary>
    /// Converts strings to and from the fixed-size UTF-16 buffers of the binary records.
    /// </summary>
    static public class UnicodeHelper
    {
        /// <summary>
        /// Reads the text of a buffer up to its first null character.
        /// </summary>
        public static string GetString(byte[] buffer)
        {
            string text = Encoding.Unicode.GetString(buffer);
            int end = text.IndexOf('\0');
            return end < 0 ? text : text.Substring(0, end);
        }


        /// <summary>
        /// Writes the text into the existing buffer, cutting it to the buffer's length; the rest of the
        /// buffer is zeroed. A null text leaves the buffer empty.
        /// </summary>
        public static void GetBytes(string value, byte[] fixedBuffer)
        {
            Array.Clear(fixedBuffer, 0, fixedBuffer.Length);
            if (value != null)
            {
                int charCount = Math.Min(value.Length, fixedBuffer.Length / 2);
                Encoding.Unicode.GetBytes(value, 0, charCount, fixedBuffer, 0);
            }
        }
    }
}
