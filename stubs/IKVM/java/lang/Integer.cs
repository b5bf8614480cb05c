// Stand-in for java.lang.Integer (not the real thing): Java's formatting and parsing rules on .NET.
namespace java.lang
{
    public sealed class Integer : Object
    {
        private readonly int value;

        public Integer(int value) { this.value = value; }

        public byte byteValue() { return (byte)value; }

        /// <summary>Unsigned lowercase hex digits, no leading zeros (-1 gives "ffffffff").</summary>
        public static string toHexString(int i) { return ((uint)i).ToString("x"); }

        /// <summary>Signed digits in the radix (2..36, otherwise 10), lowercase, with '-' for negatives.</summary>
        public static string toString(int i, int radix)
        {
            if (radix < Character.MIN_RADIX || radix > Character.MAX_RADIX) radix = 10;
            long n = i;
            bool negative = n < 0;
            if (negative) n = -n;
            var chars = new global::System.Text.StringBuilder();
            do
            {
                chars.Insert(0, "0123456789abcdefghijklmnopqrstuvwxyz"[(int)(n % radix)]);
                n /= radix;
            } while (n > 0);
            if (negative) chars.Insert(0, '-');
            return chars.ToString();
        }

        public static int parseInt(string s) { return parseInt(s, 10); }

        /// <summary>Optional sign then digits of the radix; anything else, or an int overflow, throws NumberFormatException.</summary>
        public static int parseInt(string s, int radix)
        {
            if (s == null) throw new NumberFormatException("null");
            if (radix < Character.MIN_RADIX || radix > Character.MAX_RADIX)
                throw new NumberFormatException("radix " + radix + " out of range");
            int start = s.Length > 0 && (s[0] == '-' || s[0] == '+') ? 1 : 0;
            if (s.Length == start) throw new NumberFormatException("For input string: \"" + s + "\"");
            long result = 0;
            for (int i = start; i < s.Length; i++)
            {
                int digit = Character.digit(s[i], radix);
                result = result * radix + digit;
                if (digit < 0 || result > 1L + int.MaxValue)
                    throw new NumberFormatException("For input string: \"" + s + "\"");
            }
            if (s[0] == '-') result = -result;
            if (result > int.MaxValue) throw new NumberFormatException("For input string: \"" + s + "\"");
            return (int)result;
        }
    }
}
