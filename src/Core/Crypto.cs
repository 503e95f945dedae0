/*
 * Encrypts the application's sensitive fields before they are sent: AES with a key derived from
 * Consts.EncryptionKey and a random IV that leads the Base64 result. A null value stays null.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ZalveTo.Recruitment.Core
{
    public static class Crypto
    {
        public static string Encrypt(string plain)
        {
            if (plain == null)
                return null;

            using (var aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(Consts.EncryptionKey));
                aes.GenerateIV();
                var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), aes.IV);
                var result = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(result, 0);
                cipher.CopyTo(result, aes.IV.Length);
                return Convert.ToBase64String(result);
            }
        }
    }
}
