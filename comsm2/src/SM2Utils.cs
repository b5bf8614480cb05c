using System.Text;
using Org.BouncyCastle.Asn1.GM;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;

namespace com.sm2
{
	/// <summary>
	/// SM2 public-key encryption on the sm2p256v1 curve, keys and ciphertext as hex. The ciphertext is
	/// C1 (the point 04||x||y), C2, C3 (SM3 digest), in upper-case hex; the text is UTF-8.
	/// </summary>
	public class SM2Utils
	{
		private static readonly ECDomainParameters Sm2Curve = new ECDomainParameters(GMNamedCurves.GetByName("sm2p256v1"));

		/// <param name="publicKey">uncompressed point "04" + X + Y (130 hex characters)</param>
		public static string encrypt(string publicKey, string text)
		{
			var key = new ECPublicKeyParameters(Sm2Curve.Curve.DecodePoint(Util.hexToByte(publicKey)), Sm2Curve);
			var engine = new SM2Engine();
			engine.Init(true, new ParametersWithRandom(key, new SecureRandom()));
			byte[] data = Encoding.UTF8.GetBytes(text);
			return Util.byteToHex(engine.ProcessBlock(data, 0, data.Length));
		}

		/// <param name="privateKey">the private scalar d in hex</param>
		public static string decrypt(string privateKey, string cipherText)
		{
			var key = new ECPrivateKeyParameters(new BigInteger(1, Util.hexToByte(privateKey)), Sm2Curve);
			var engine = new SM2Engine();
			engine.Init(false, key);
			byte[] data = Util.hexToByte(cipherText);
			return Encoding.UTF8.GetString(engine.ProcessBlock(data, 0, data.Length));
		}
	}
}
