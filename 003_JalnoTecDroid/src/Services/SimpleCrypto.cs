// The app's encryption of stored secrets: AES (ECB, PKCS7) with a key made from the seed, as hex text.
using System;
using System.Security.Cryptography;
using System.Text;

namespace JalnoTec.Droid.Services
{
    public class SimpleCrypto
    {
        public static string Encrypt(string seed, string cleartext)
        {
            using (Aes aes = CreateAes(seed))
            {
                return Convert.ToHexString(aes.EncryptEcb(Encoding.UTF8.GetBytes(cleartext), PaddingMode.PKCS7));
            }
        }

        public static string Decrypt(string seed, string encrypted)
        {
            using (Aes aes = CreateAes(seed))
            {
                return Encoding.UTF8.GetString(aes.DecryptEcb(Convert.FromHexString(encrypted), PaddingMode.PKCS7));
            }
        }

        private static Aes CreateAes(string seed)
        {
            Aes aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(seed));
            return aes;
        }
    }
}
