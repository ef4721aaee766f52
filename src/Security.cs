using System;
using System.Security.Cryptography;
using System.Text;

namespace CalnoTro
{
    /// <summary>
    /// The encoding of the product-level config file's lines: AES (key: SHA-256 of the given
    /// key), then Base64.
    /// </summary>
    public static class Security
    {
        static Aes Cipher(string key)
        {
            var aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            return aes;
        }

        public static string Encrypt(string toEncrypt, string key)
        {
            using (var aes = Cipher(key))
                return Convert.ToBase64String(aes.EncryptEcb(Encoding.UTF8.GetBytes(toEncrypt), PaddingMode.PKCS7));
        }

        /// <summary>Throws on a line that was not written by Encrypt with the same key.</summary>
        public static string Decrypt(string cipherString, string key)
        {
            using (var aes = Cipher(key))
                return Encoding.UTF8.GetString(aes.DecryptEcb(Convert.FromBase64String(cipherString), PaddingMode.PKCS7));
        }
    }
}
