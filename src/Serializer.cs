/*
 * Copies a packet struct to a new byte array of its marshalled size, or reads one from an array at
 * a given offset. In both directions the array is pinned while the marshaller works on its address
 * and is released in finally, even when marshalling throws.
 */
using System.Runtime.InteropServices;

namespace RalreNor
{
    /// <summary>
    /// Turns the packet structs into their wire bytes and back by marshalling their layout.
    /// </summary>
    public static class Serializer
    {
        public static byte[] RawSerialize<T>(T value) where T : struct
        {
            byte[] data = new byte[Marshal.SizeOf(value)];
            // Pinning keeps the garbage collector from moving the array while StructureToPtr
            // writes through its address.
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                // false, because the freshly allocated buffer holds no old structure to free
                // first.
                Marshal.StructureToPtr(value, handle.AddrOfPinnedObject(), false);
            }
            finally
            {
                handle.Free();
            }
            return data;
        }

        public static void DeserializeToStruct<T>(byte[] data, int offset, ref T value) where T : struct
        {
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                // Reading begins offset bytes into the array, for example 12 to skip a Header_t
                // and read the body that follows.
                value = Marshal.PtrToStructure<T>(handle.AddrOfPinnedObject() + offset);
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
