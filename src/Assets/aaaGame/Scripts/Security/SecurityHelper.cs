using System;
using System.Security.Cryptography;
using System.Text;

namespace Assets.aaaGame.Scripts.Security
{
    /// <summary>
    /// The save string's encoding: AES with a key and IV derived from fixed phrases, as Base64 text.
    /// </summary>
    public static class SecurityHelper
    {
        private const string KeyPhrase = "PlayerData.Save.Key";
        private const string IVPhrase = "PlayerData.Save.IV";

        public static string Encrypt(string plainText)
        {
            using (var aes = CreateAes())
            using (var encryptor = aes.CreateEncryptor())
            {
                var plainBytes = Encoding.UTF8.GetBytes(plainText);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length));
            }
        }

        /// <summary>
        /// Throws on text that is not Base64, not a whole cipher block, badly padded or not UTF-8.
        /// </summary>
        public static string Decrypt(string cipherText)
        {
            using (var aes = CreateAes())
            using (var decryptor = aes.CreateDecryptor())
            {
                var cipherBytes = Convert.FromBase64String(cipherText);
                var plainBytes = decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
                return new UTF8Encoding(false, true).GetString(plainBytes);
            }
        }

        private static Aes CreateAes()
        {
            var aes = Aes.Create();
            using (var sha256 = SHA256.Create())
            using (var md5 = MD5.Create())
            {
                aes.Key = sha256.ComputeHash(Encoding.UTF8.GetBytes(KeyPhrase));
                aes.IV = md5.ComputeHash(Encoding.UTF8.GetBytes(IVPhrase));
            }
            return aes;
        }
    }
}
