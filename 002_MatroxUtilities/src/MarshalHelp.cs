using System;
using System.Runtime.InteropServices;

namespace Matrox.Utilities
{
    /// <summary>
    /// Copies the packed [StructLayout(Sequential, Pack = 1)] record classes to and from their binary form.
    /// </summary>
    static public class MarshalHelp
    {
        /// <summary>
        /// Rebuilds a record from its binary form. Returns null when the data is missing or shorter than
        /// the record's marshalled size.
        /// </summary>
        public static T ToManaged<T>(byte[] data) where T : class
        {
            if (data == null || data.Length < Marshal.SizeOf(typeof(T)))
            {
                return null;
            }

            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                return (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            }
            finally
            {
                handle.Free();
            }
        }


        /// <summary>
        /// Returns the binary form of a record, exactly its marshalled size long.
        /// </summary>
        public static byte[] FromManaged(object value)
        {
            byte[] data = new byte[Marshal.SizeOf(value)];

            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                Marshal.StructureToPtr(value, handle.AddrOfPinnedObject(), false);
            }
            finally
            {
                handle.Free();
            }
            return data;
        }
    }
}
