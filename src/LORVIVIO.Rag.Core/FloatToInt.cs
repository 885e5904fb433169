using System.Runtime.InteropServices;

namespace LORVIVIO.Rag.Core
{
    /// <summary>
    /// Gives the bits of a float as a uint: both fields share the same 4 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct FloatToInt
    {
        [FieldOffset(0)]
        public uint u;

        [FieldOffset(0)]
        public float f;
    }
}
