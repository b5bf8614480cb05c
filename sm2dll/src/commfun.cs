/*
 * Encrypts a string with SM2 under one fixed public key, printing and returning the ciphertext;
 * Main only waits for a console line.
 */
using System;

namespace sm2dll
{
    public class commfun
    {
        static void Main(string[] args)
        {
            Console.ReadLine();
        }
        public static string cipher(string input)
        {
            // The key is hard-coded as a hex string, so every call encrypts for the same key
            // holder.
            string publicKey = "04F015A49EE4AACCBBC47D60B77B9F3C6E9AE7BC9AEA0F24113C5EDC0028863BF1646E62C4E5D08E62330D627AB2E3EFA20FF15524E360844E03155DFF42B94406";

            string cipherText = com.sm2.SM2Utils.encrypt(publicKey, input);
            Console.Out.WriteLine("密文: " + cipherText);
            return cipherText;
        }
    }
}
