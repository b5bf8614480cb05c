/*
 * Round-trips a fixed message through SM2, encrypting with a hex public key and decrypting with a
 * private key, printing both results.
 */
using System;
using com.sm2;

namespace demosm2test
{
    class Program
    {
        static void Main(string[] args)
        {

			string publicKey = "04F015A49EE4AACCBBC47D60B77B9F3C6E9AE7BC9AEA0F24113C5EDC0028863BF1646E62C4E5D08E62330D627AB2E3EFA20FF15524E360844E03155DFF42B94406";
			string privateKey = "<SM2_PRIVATE_KEY_HEX>";
			string cipherText = SM2Utils.encrypt(publicKey, "Sample Message");
			Console.Out.WriteLine("密文: " + cipherText);
			// Recovers the message only if privateKey matches publicKey.
			string plainText = SM2Utils.decrypt(privateKey, cipherText);
			Console.Out.WriteLine("明文: " + plainText);



			// Waits for Enter so the console stays open.
			Console.ReadLine();

		}
    }
}
