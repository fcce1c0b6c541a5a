using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace OLMWizardforMac
{
    public static class Security
    {
        /// <summary>
        /// A line of the product config file is Base64 of a 16-byte IV followed by AES-CBC cipher
        /// text, whose key is the SHA-256 of the given key.
        /// </summary>
        public static string Decrypt(string line, string key)
        {
            byte[] data = Convert.FromBase64String(line);
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
                return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
            }
        }

        /// <summary>
        /// Makes a line that Decrypt turns back into the text, with a new random IV.
        /// </summary>
        public static string Encrypt(string text, string key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
                return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
            }
        }
    }
}
