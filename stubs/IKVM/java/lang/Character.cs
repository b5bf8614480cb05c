// Stand-in for java.lang.Character (not the real thing): digit values of characters.
namespace java.lang
{
    public static class Character
    {
        public const int MIN_RADIX = 2;
        public const int MAX_RADIX = 36;

        /// <summary>Value of ch as a digit of the radix (decimal digits, then Latin letters for 10..35), or -1.</summary>
        public static int digit(char ch, int radix)
        {
            int value = -1;
            if (char.IsDigit(ch)) value = (int)char.GetNumericValue(ch);
            else if (ch >= 'a' && ch <= 'z') value = ch - 'a' + 10;
            else if (ch >= 'A' && ch <= 'Z') value = ch - 'A' + 10;
            return radix >= MIN_RADIX && radix <= MAX_RADIX && value < radix ? value : -1;
        }
    }
}
