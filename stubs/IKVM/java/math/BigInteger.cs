// Stand-in for java.math.BigInteger (not the real thing): hands on to System.Numerics.BigInteger and keeps
// Java's big-endian two's-complement byte arrays.
namespace java.math
{
    public class BigInteger : java.lang.Object
    {
        private readonly global::System.Numerics.BigInteger value;

        /// <summary>Reads a big-endian two's-complement array (a set top bit of the first byte is negative).</summary>
        public BigInteger(byte[] val)
        {
            if (val.Length == 0) throw new java.lang.NumberFormatException("Zero length BigInteger");
            var little = (byte[])val.Clone();
            global::System.Array.Reverse(little);
            value = new global::System.Numerics.BigInteger(little);
        }

        /// <summary>Shortest big-endian two's-complement array holding the value and its sign.</summary>
        public byte[] toByteArray()
        {
            byte[] bytes = value.ToByteArray();
            global::System.Array.Reverse(bytes);
            return bytes;
        }
    }
}
