/*
 * Static helpers that convert between byte arrays, BigInteger values, hex text, binary-digit text
 * and little-endian integers. Several families overlap: getHexString, byteToHex and printHexString
 * build two-digit hex per byte by hand, while encodeHex and encodeHexString index into the two
 * digit tables. Hex decoding comes in three forms: hexStringToBytes uses charToByte, hexToByte
 * uses Integer.parseInt, and decodeHex uses toDigit. No mutable state is shared, and calls may
 * come in any order.
 */
using System.Runtime.CompilerServices;
using IKVM.Attributes;
using IKVM.Runtime;
using java.lang;
using java.math;
using java.util;

namespace com.sm2
{
	/// <summary>
	/// Holds only static members; the public constructor makes an instance with no state.
	/// </summary>
	public class Util : Object
	{
		/// <summary>
		/// Lookup table used by encodeHex when lower-case output is asked for; entry n is the hex
		/// digit for nibble value n.
		/// </summary>
		[Modifiers(Modifiers.Private | Modifiers.Static | Modifiers.Final)]
		private static char[]
			DIGITS_LOWER = new char[16]
			               	{
			               		'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e',
			               		'f'
			               	 };

		/// <summary>
		/// Upper-case counterpart of DIGITS_LOWER, picked when the caller passes toLowerCase =
		/// false.
		/// </summary>
		[Modifiers(Modifiers.Private | Modifiers.Static | Modifiers.Final)]
		private static char[]
			DIGITS_UPPER = new char[16]
			               	{
			               		'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E',
			               		'F'
			               	 };

		[LineNumberTable(new byte[] {159, 152, 104}), MethodImpl(MethodImplOptions.NoInlining)]
		public Util()
		{
		}

		/// <summary>
		/// Reads the bytes as an unsigned big-endian magnitude, so a leading byte with its top bit
		/// set never yields a negative BigInteger.
		/// </summary>
		[LineNumberTable(new byte[] {24, 102, 106, 100, 107, 137}), MethodImpl(MethodImplOptions.NoInlining)]
		public static BigInteger byteConvertInteger(byte[] b)
		{
			// BigInteger(byte[]) reads two's complement, so a zero sign byte is prepended: {0x80}
			// becomes {0x00, 0x80}, giving 128 rather than -128.
			if ((sbyte)b[0] < 0)
			{
				byte[] array = new byte[b.Length + 1];
				array[0] = 0;
				ByteCodeHelper.arraycopy_primitive_1(b, 0, array, 1, b.Length);
				return new BigInteger(array);
			}
			return new BigInteger(b);
		}

		/// <summary>
		/// Produces a fixed 32-byte big-endian form of n, or null when n is null.
		/// </summary>
		[LineNumberTable(new byte[]
			{
				0, 103, 99, 130, 107, 104, 114, 107, 137, 136, 111,
				36, 198, 190
			}), MethodImpl(MethodImplOptions.NoInlining)]
		public static byte[] byteConvert32Bytes(BigInteger n)
		{
			byte[] result;
			if (n == null)
			{
				result = null;
			}
			else
			{
				byte[] bytes;
				// toByteArray gives 33 bytes when a 256-bit value has its top bit set, because it
				// adds a zero sign byte; that first byte is dropped here.
				if (n.toByteArray().Length == 33)
				{
					bytes = new byte[32];
					ByteCodeHelper.arraycopy_primitive_1(n.toByteArray(), 1, bytes, 0, 32);
				}
				else if (n.toByteArray().Length == 32)
				{
					bytes = n.toByteArray();
				}
				else
				{
					// Shorter values are left-padded with zeros: the value 1 gives {0x01} from
					// toByteArray, so 31 zero bytes are followed by 0x01.
					bytes = new byte[32];
					for (int i = 0; i < 32 - n.toByteArray().Length; i++)
					{
						bytes[i] = 0;
					}
					ByteCodeHelper.arraycopy_primitive_1(n.toByteArray(), 0, bytes, 32 - n.toByteArray().Length,
					                                     n.toByteArray().Length);
				}
				result = bytes;
			}
			return result;
		}

		[LineNumberTable(85), MethodImpl(MethodImplOptions.NoInlining)]
		public static string getHexString(byte[] bytes)
		{
			return getHexString(bytes, true);
		}

		/// <summary>
		/// Prints each byte as "0x" plus two upper-case hex digits and a comma, then ends the line.
		/// </summary>
		[LineNumberTable(new byte[]
			{
				49, 106, 105, 105, 184, 255, 20, 58, 233, 73,
				113
			}), MethodImpl(MethodImplOptions.NoInlining)]
		public static void printHexString(byte[] bytes)
		{
			for (int i = 0; i < bytes.Length; i++)
			{
				// The C# byte widens to 0..255, so toHexString gives one or two digits, and a
				// single digit is padded with '0'.
				string text = Integer.toHexString(bytes[i]);
				if (text.Length == 1)
				{
					text = new StringBuilder().append('0').append(text).toString();
				}
				java.lang.System.@out.print(
				          new StringBuilder().append("0x").append(text.ToUpper()).append(",").toString());
			}
			java.lang.System.@out.println("");
		}

		/// <summary>
		/// Parses pairs of hex digits into bytes; null or empty input returns null, and with an odd
		/// length the final character is not read.
		/// </summary>
		[LineNumberTable(new byte[]
			{
				62, 118, 104, 105, 103, 135, 102, 101, 29, 230,
				69, 130
			}), MethodImpl(MethodImplOptions.NoInlining)]
		public static byte[] hexStringToBytes(string hexString)
		{
			byte[] result;
			if (hexString != null && !hexString.Equals(""))
			{
				// Upper-casing is needed because charToByte only searches the upper-case digit
				// string.
				string text = hexString.ToUpper();
				int num = text.Length / 2;
				char[] array = text.ToCharArray();
				byte[] bytes = new byte[num];
				for (int i = 0; i < num; i++)
				{
					int pos = i * 2;
					// The first character of a pair is the high nibble: "1F" gives (1 << 4) | 15 =
					// 31.
					bytes[i] = (byte)(charToByte(array[pos]) << 4 | charToByte(array[pos + 1]));
				}
				result = bytes;
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Builds upper-case hex with two digits per byte, and throws IllegalArgumentException when
		/// the array is null.
		/// </summary>
		[LineNumberTable(new byte[] {161, 59, 99, 144, 102, 134, 103, 105, 105, 159, 4, 247, 59, 233, 73}),
		 MethodImpl(MethodImplOptions.NoInlining)]
		public static string byteToHex(byte[] b)
		{
			if (b == null)
			{
				throw new IllegalArgumentException("Argument b ( byte array ) is null! ");
			}
			string text = "";
			for (int i = 0; i < b.Length; i++)
			{
				string hex = Integer.toHexString(b[i]);
				if (hex.Length == 1)
				{
					text = new StringBuilder().append(text).append("0").append(hex).toString();
				}
				else
				{
					text = new StringBuilder().append(text).append(hex).toString();
				}
			}
			return text.ToUpper();
		}

		/// <summary>
		/// Decodes hex two characters at a time through Integer.parseInt, so digits of either case
		/// are accepted; an odd length throws IllegalArgumentException before any parsing.
		/// </summary>
		[LineNumberTable(new byte[]
			{
				161, 39, 115, 139, 103, 110, 98, 130, 112, 127,
				11, 113, 112, 228, 60, 233, 71
			}), MethodImpl(MethodImplOptions.NoInlining)]
		[Throws(new string[]
			{
				"java.lang.IllegalArgumentException"
			})]
		public static byte[] hexToByte(string hex)
		{
			int num = hex.Length;
			if (num % 2 != 0)
			{
				throw new IllegalArgumentException();
			}
			char[] array = hex.ToCharArray();
			byte[] bytes = new byte[hex.Length / 2];
			int j = 0;
			for (int i = 0; i < hex.Length; i++)
			{
				int value =
					Integer.parseInt(new StringBuilder().append("").append(array[i]).append(array[i + 1]).toString(),
					                16) & 255;
				bytes[j] = (byte)new Integer(value).byteValue();
				// Together with the loop's own increment this steps i by two per byte, while j
				// steps by one.
				i++;
				j++;
			}
			return bytes;
		}

		/// <summary>
		/// Copies length bytes from input starting at startIndex into a new array; an index past
		/// the end of input throws.
		/// </summary>
		[LineNumberTable(new byte[]
			{
				161, 79, 135, 102, 40, 198
			})]
		public static byte[] subByte(byte[] input, int startIndex, int length)
		{
			byte[] array = new byte[length];
			for (int i = 0; i < length; i++)
			{
				array[i] = input[i + startIndex];
			}
			return array;
		}

		/// <summary>
		/// Little-endian layout: 0x01020304 becomes {0x04, 0x03, 0x02, 0x01}.
		/// </summary>
		[LineNumberTable(new byte[]
			{
				159, 156, 127, 30
			})]
		public static byte[] intToBytes(int num)
		{
			return new byte[]
			       	{
			       		(byte) (255 & num >> 0), (byte) (255 & num >> 8), (byte) (255 & num >> 16),
			       		(byte) (255 & num >> 24)
			       	};
		}

		/// <summary>
		/// Inverse of intToBytes, reading bytes[0] as the lowest byte; only the first four bytes
		/// are read.
		/// </summary>
		[LineNumberTable(new byte[]
			{
				159, 168, 130, 108, 100, 108, 100, 109, 100, 109,
				100
			})]
		public static int byteToInt(byte[] bytes)
		{
			int num = 0;
			int num2 = (255 & bytes[0]) << 0;
			num |= num2;
			num2 = (255 & bytes[1]) << 8;
			num |= num2;
			num2 = (255 & bytes[2]) << 16;
			num |= num2;
			num2 = (255 & bytes[3]) << 24;
			num |= num2;
			return num;
		}

		/// <summary>
		/// Little-endian like intToBytes: byte i holds bits 8*i through 8*i+7 of num.
		/// </summary>
		[LineNumberTable(new byte[]
			{
				159, 182, 135, 102, 52, 198
			})]
		public static byte[] longToBytes(long num)
		{
			byte[] array = new byte[8];
			for (int i = 0; i < 8; i++)
			{
				array[i] = (byte)(255L & num >> i * 8);
			}
			return array;
		}

		/// <summary>
		/// Adding 256 to a byte (0..255) gives 256..511, which always prints as three hex digits;
		/// dropping the leading '1' leaves exactly two, e.g. 0x0A gives 266, "10a" and then "0a".
		/// </summary>
		[LineNumberTable(new byte[]
			{
				159, 120, 98, 134, 103, 63, 13, 198
			}), MethodImpl(MethodImplOptions.NoInlining)]
		public static string getHexString(byte[] bytes, bool upperCase)
		{
			string text = "";
			for (int i = 0; i < bytes.Length; i++)
			{
				text = new StringBuilder().append(text).append(Integer.toString(bytes[i] + 256, 16).Substring(1)).
					toString();
			}
			return upperCase ? text.ToUpper() : text;
		}

		/// <summary>
		/// Returns the position of c in the upper-case digit string; callers upper-case their input
		/// first.
		/// </summary>
		[LineNumberTable(130), MethodImpl(MethodImplOptions.NoInlining)]
		public static byte charToByte(char c)
		{
			return (byte)"0123456789ABCDEF".IndexOf(c);
		}

		/// <summary>
		/// Unlike getHexString, this default gives lower-case digits, because true selects
		/// DIGITS_LOWER.
		/// </summary>
		[LineNumberTable(134), MethodImpl(MethodImplOptions.NoInlining)]
		public static char[] encodeHex(byte[] data)
		{
			return encodeHex(data, true);
		}

		[LineNumberTable(138), MethodImpl(MethodImplOptions.NoInlining)]
		public static char[] encodeHex(byte[] data, bool toLowerCase)
		{
			return encodeHex(data, toLowerCase ? DIGITS_LOWER : DIGITS_UPPER);
		}

		/// <summary>
		/// Each byte yields its high nibble, then its low nibble, so the output is twice as long as
		/// data: 0xAB with DIGITS_LOWER gives 'a', 'b'.
		/// </summary>
		[LineNumberTable(new byte[]
			{
				92, 99, 105, 130, 102, 116, 15, 230, 69
			})]
		protected internal static char[] encodeHex(byte[] data, char[] toDigits)
		{
			int num = data.Length;
			char[] array = new char[num << 1];
			int i = 0;
			int j = 0;
			while (i < num)
			{
				array[j++] = toDigits[(240 & data[i]) >> 4];
				array[j++] = toDigits[15 & data[i]];
				i++;
			}
			return array;
		}

		/// <summary>
		/// Defaults to lower-case digits like encodeHex(data).
		/// </summary>
		[LineNumberTable(155), MethodImpl(MethodImplOptions.NoInlining)]
		public static string encodeHexString(byte[] data)
		{
			return encodeHexString(data, true);
		}

		[LineNumberTable(159), MethodImpl(MethodImplOptions.NoInlining)]
		public static string encodeHexString(byte[] data, bool toLowerCase)
		{
			return encodeHexString(data, toLowerCase ? DIGITS_LOWER : DIGITS_UPPER);
		}

		[LineNumberTable(163), MethodImpl(MethodImplOptions.NoInlining)]
		protected internal static string encodeHexString(byte[] data, char[] toDigits)
		{
			return new string(encodeHex(data, toDigits));
		}

		/// <summary>
		/// Each pair of characters becomes one byte, high nibble first; an odd count throws before
		/// any output is built.
		/// </summary>
		[LineNumberTable(new byte[]
			{
				117, 99, 101, 144, 105, 130, 102, 109, 100, 110,
				100, 236, 59, 230, 72
			}), MethodImpl(MethodImplOptions.NoInlining)]
		public static byte[] decodeHex(char[] data)
		{
			int num = data.Length;
			if ((num & 1) != 0)
			{
				throw new RuntimeException("Odd number of characters.");
			}
			byte[] array = new byte[num >> 1];
			int j = 0;
			int i = 0;
			while (i < num)
			{
				// The index passed to toDigit is the character's position, used only in the error
				// message.
				int value = toDigit(data[i], i) << 4;
				i++;
				value |= toDigit(data[i], i);
				i++;
				array[j++] = (byte)(value & 255);
			}
			return array;
		}

		/// <summary>
		/// Character.digit accepts 0-9 and a-f in either case and returns -1 for anything else,
		/// which is turned into a RuntimeException naming the character and its position.
		/// </summary>
		[LineNumberTable(new byte[]
			{
				159, 96, 162, 105, 100, 159, 22
			}), MethodImpl(MethodImplOptions.NoInlining)]
		protected internal static int toDigit(char ch, int index)
		{
			int num = Character.digit(ch, 16);
			if (num == -1)
			{
				string message =
					new StringBuilder().append("Illegal hexadecimal character ").append(ch).append(
					                                                                                       " at index ")
						.append(index).toString();
				throw new RuntimeException(message);
			}
			return num;
		}

		/// <summary>
		/// Concatenates the unpadded hex of each character code, so 'A' gives "41" but a tab gives
		/// just "9"; AsciiStringToString reads fixed pairs, so a round trip holds only for codes
		/// from 0x10 to 0xFF.
		/// </summary>
		[LineNumberTable(new byte[]
			{
				160, 82, 102, 135, 102, 104, 104, 248, 61, 230,
				70
			}), MethodImpl(MethodImplOptions.NoInlining)]
		public static string StringToAsciiString(string content)
		{
			string text = "";
			int num = content.Length;
			for (int i = 0; i < num; i++)
			{
				int ch = content[i];
				string hex = Integer.toHexString(ch);
				text = new StringBuilder().append(text).append(hex).toString();
			}
			return text;
		}

		/// <summary>
		/// Splits hexString into chunks of encodeType digits and turns each chunk into one
		/// character: with encodeType 4, "00410042" gives "AB". A trailing chunk shorter than
		/// encodeType is not read.
		/// </summary>
		[LineNumberTable(new byte[]
			{
				160, 95, 102, 145, 102, 117, 23, 230, 69
			}), MethodImpl(MethodImplOptions.NoInlining)]
		public static string hexStringToString(string hexString, int encodeType)
		{
			int num = hexString.Length / encodeType;
			string text = "";
			for (int i = 0; i < num; i++)
			{
				int ch = (ushort) hexStringToAlgorism(hexString.Substring(i*encodeType, encodeType));
				text = new StringBuilder().append(text).append((char)ch).toString();
			}
			return text;
		}

		/// <summary>
		/// Expands each hex digit into four binary digits, so "A5" gives "10100101"; a character
		/// that is not a hex digit matches no case and adds nothing.
		/// </summary>
		[LineNumberTable(new byte[]
			{
				160, 128, 104, 102, 135, 105, 104, 159, 75, 123,
				133, 123, 133, 123, 133, 123, 133, 123, 133, 123,
				133, 123, 133, 123, 133, 123, 133, 251, 73, 133,
				123, 133, 123, 133, 123, 130, 123, 130, 123, 130,
				251, 7, 233, 125
			}), MethodImpl(MethodImplOptions.NoInlining)]
		public static string hexStringToBinary(string hex)
		{
			// The cases test only upper-case letters, so lower-case input must be converted first.
			hex = hex.ToUpper();
			string text = "";
			int num = hex.Length;
			for (int i = 0; i < num; i++)
			{
				int ch = hex[i];
				switch (ch)
				{
					case 48:
						text = new StringBuilder().append(text).append("0000").toString();
						break;
					case 49:
						text = new StringBuilder().append(text).append("0001").toString();
						break;
					case 50:
						text = new StringBuilder().append(text).append("0010").toString();
						break;
					case 51:
						text = new StringBuilder().append(text).append("0011").toString();
						break;
					case 52:
						text = new StringBuilder().append(text).append("0100").toString();
						break;
					case 53:
						text = new StringBuilder().append(text).append("0101").toString();
						break;
					case 54:
						text = new StringBuilder().append(text).append("0110").toString();
						break;
					case 55:
						text = new StringBuilder().append(text).append("0111").toString();
						break;
					case 56:
						text = new StringBuilder().append(text).append("1000").toString();
						break;
					case 57:
						text = new StringBuilder().append(text).append("1001").toString();
						break;
					case 65:
						text = new StringBuilder().append(text).append("1010").toString();
						break;
					case 66:
						text = new StringBuilder().append(text).append("1011").toString();
						break;
					case 67:
						text = new StringBuilder().append(text).append("1100").toString();
						break;
					case 68:
						text = new StringBuilder().append(text).append("1101").toString();
						break;
					case 69:
						text = new StringBuilder().append(text).append("1110").toString();
						break;
					case 70:
						text = new StringBuilder().append(text).append("1111").toString();
						break;
				}
			}
			return text;
		}

		/// <summary>
		/// Sums digit times 16 to the power of its distance from the right end, working from the
		/// last character back: "1F" gives 15 * 1 + 1 * 16 = 31.
		/// </summary>
		[LineNumberTable(new byte[]
			{
				160, 107, 104, 103, 130, 105, 170, 106, 136, 166,
				255, 0, 54, 233, 77
			}), MethodImpl(MethodImplOptions.NoInlining)]
		public static int hexStringToAlgorism(string hex)
		{
			hex = hex.ToUpper();
			int num = hex.Length;
			int result = 0;
			for (int i = num; i > 0; i--)
			{
				int ch = hex[i - 1];
				int digit;
				if (ch >= 48 && ch <= 57)
				{
					digit = ch - 48;
				}
				else
				{
					// Subtracting 55 maps 'A'..'F' (65..70) to 10..15; this branch does no range
					// check.
					digit = ch - 55;
				}
				// Math.pow works in double, and d2i converts the sum back to int after each step.
				result = ByteCodeHelper.d2i(result + Math.pow(16.0, num - i)*digit);
			}
			return result;
		}

		/// <summary>
		/// Reads content two hex digits at a time and turns each pair into one character, e.g.
		/// "4142" gives "AB".
		/// </summary>
		[LineNumberTable(new byte[]
			{
				160, 197, 102, 137, 102, 111, 104, 101, 105, 248,
				59, 230, 72
			}), MethodImpl(MethodImplOptions.NoInlining)]
		public static string AsciiStringToString(string content)
		{
			string text = "";
			int num = content.Length / 2;
			for (int i = 0; i < num; i++)
			{
				string hex = content.Substring(i * 2, 2);
				int ch = (ushort) hexStringToAlgorism(hex);
				string character = ((char)ch).ToString();
				text = new StringBuilder().append(text).append(character).toString();
			}
			return text;
		}

		/// <summary>
		/// The hex text is padded to an even digit count, upper-cased and then fitted to maxLength
		/// by patchHexString: 10 with maxLength 4 gives "000A".
		/// </summary>
		[LineNumberTable(new byte[]
			{
				160, 212, 102, 103, 116, 187
			}), MethodImpl(MethodImplOptions.NoInlining)]
		public static string algorismToHexString(int algorism, int maxLength)
		{
			// Negative values come out as eight hex digits of their two's complement.
			string text = Integer.toHexString(algorism);
			if (text.Length % 2 == 1)
			{
				text = new StringBuilder().append("0").append(text).toString();
			}
			return patchHexString(text.ToUpper(), maxLength);
		}

		/// <summary>
		/// Same even-length upper-case hex as algorismToHexString but with no fixed width: 10 gives
		/// "0A" and 255 gives "FF".
		/// </summary>
		[LineNumberTable(new byte[]
			{
				160, 247, 102, 103, 116, 187, 103
			}), MethodImpl(MethodImplOptions.NoInlining)]
		public static string algorismToHEXString(int algorism)
		{
			string text = Integer.toHexString(algorism);
			if (text.Length % 2 == 1)
			{
				text = new StringBuilder().append("0").append(text).toString();
			}
			return text.ToUpper();
		}

		/// <summary>
		/// Weighs each character by a power of two from the right end after subtracting '0': "101"
		/// gives 5.
		/// </summary>
		[LineNumberTable(new byte[]
			{
				160, 234, 103, 130, 102, 106, 102, 255, 0, 61,
				230, 70
			}), MethodImpl(MethodImplOptions.NoInlining)]
		public static int binaryToAlgorism(string binary)
		{
			int num = binary.Length;
			int result = 0;
			for (int i = num; i > 0; i--)
			{
				int ch = binary[i - 1];
				int digit = ch - 48;
				result = ByteCodeHelper.d2i(result + Math.pow(2.0, num - i)*digit);
			}
			return result;
		}

		/// <summary>
		/// Turns each byte into one character.
		/// </summary>
		[LineNumberTable(new byte[]
			{
				160, 222, 102, 131, 102, 101, 23, 230, 69
			}), MethodImpl(MethodImplOptions.NoInlining)]
		public static string byteToString(byte[] bytearray)
		{
			string text = "";
			int num = bytearray.Length;
			for (int i = 0; i < num; i++)
			{
				// The byte is read as signed and then widened to 16 bits, so 0x41 gives 'A' but
				// 0x80 gives the character 0xFF80.
				int ch = (ushort)(sbyte) bytearray[i];
				text = new StringBuilder().append(text).append((char)ch).toString();
			}
			return text;
		}

		/// <summary>
		/// Left-pads with zeros up to maxLength, then keeps the first maxLength characters: ("1F",
		/// 4) gives "001F", while ("ABCDEF", 4) keeps the left part, "ABCD".
		/// </summary>
		[LineNumberTable(new byte[]
			{
				161, 2, 134, 109, 59, 198, 127, 0
			}), MethodImpl(MethodImplOptions.NoInlining)]
		public static string patchHexString(string str, int maxLength)
		{
			string text = "";
			for (int i = 0; i < maxLength - str.Length; i++)
			{
				text = new StringBuilder().append("0").append(text).toString();
			}
			str = new StringBuilder().append(text).append(str).toString().Substring(0, maxLength);
			return str;
		}

		/// <summary>
		/// Parses s in the given radix and returns defaultInt whenever Integer.parseInt throws
		/// NumberFormatException, which also covers a null s.
		/// </summary>
		[LineNumberTable(new byte[]
			{
				161, 13, 194, 179, 2, 97, 162
			}), MethodImpl(MethodImplOptions.NoInlining)]
		public static int parseToInt(string s, int defaultInt, int radix)
		{
			int result;
			try
			{
				result = Integer.parseInt(s, radix);
			}
			catch (NumberFormatException)
			{
				result = defaultInt;
			}
			return result;
		}

		/// <summary>
		/// Decimal form of parseToInt, with the same fallback to defaultInt when parsing fails.
		/// </summary>
		[LineNumberTable(new byte[]
			{
				161, 26, 194, 178, 2, 97, 162
			}), MethodImpl(MethodImplOptions.NoInlining)]
		public static int parseToInt(string s, int defaultInt)
		{
			int result;
			try
			{
				result = Integer.parseInt(s);
			}
			catch (NumberFormatException)
			{
				result = defaultInt;
			}
			return result;
		}
	}
}
