using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace OPI
{
    /// <summary>
    /// Reversible encryption of stored secrets (SMTP password, remote-folder passwords, registry
    /// flags): AES with a key derived from the library's own passphrase, Base64 text out. Null stays
    /// null, so an absent preference reads back as absent.
    /// </summary>
    public static class EncryptionDecryption
    {
        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("OPI.EncryptionDecryption");

        private static SymmetricAlgorithm CreateAes()
        {
            var aes = Aes.Create();
            var derive = new Rfc2898DeriveBytes("OPI-stored-secrets", Salt, 1000);
            aes.Key = derive.GetBytes(32);
            aes.IV = derive.GetBytes(16);
            return aes;
        }

        public static string EncryptString(string text)
        {
            if (text == null) return null;
            using (var aes = CreateAes())
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        public static string DecryptString(string text)
        {
            if (text == null) return null;
            using (var aes = CreateAes())
            {
                var bytes = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }
    }
}
