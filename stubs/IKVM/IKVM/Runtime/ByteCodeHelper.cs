// Stand-in for IKVM.Runtime.ByteCodeHelper (not the real thing): the JVM operations IKVM-compiled code calls.
namespace IKVM.Runtime
{
    public static class ByteCodeHelper
    {
        /// <summary>System.arraycopy for arrays of one-byte elements.</summary>
        public static void arraycopy_primitive_1(System.Array src, int srcPos, System.Array dest, int destPos, int length)
        {
            System.Buffer.BlockCopy(src, srcPos, dest, destPos, length);
        }

        /// <summary>JVM d2i: truncates toward zero, NaN gives 0, out-of-range values clamp to int.</summary>
        public static int d2i(double d)
        {
            if (double.IsNaN(d)) return 0;
            if (d >= int.MaxValue) return int.MaxValue;
            if (d <= int.MinValue) return int.MinValue;
            return (int)d;
        }
    }
}
