using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Aap.Security
{
    /// <summary>
    /// Deterministic AES-256 string encryption: the same text always gives the same Base64 string,
    /// so encrypted values (licence keys, fingerprints) can be compared as they are.
    /// </summary>
    public class encryption
    {
        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("BrideZo.Aap.Security");
        private const string Passphrase = "BrideZo settings and licence cells";

        private readonly byte[] key;
        private readonly byte[] iv;

        public encryption()
        {
            // PBKDF2 with 1000 rounds over a fixed passphrase and salt: every instance derives the
            // same key and IV.
            using (var derive = new Rfc2898DeriveBytes(Passphrase, Salt, 1000))
            {
                // The key (32 bytes, AES-256) and then the IV (16 bytes) are read from one derived
                // stream; swapping the two calls changes both, and earlier ciphertexts no longer
                // decrypt.
                key = derive.GetBytes(32);
                iv = derive.GetBytes(16);
            }
        }

        public string EncryptString(string plainText)
        {
            // null encrypts the same as an empty string.
            var data = Encoding.UTF8.GetBytes(plainText ?? "");
            return Convert.ToBase64String(Transform(data, true));
        }

        public string DecryptString(string cipherText)
        {
            // Non-Base64 input throws FormatException; damaged data fails the padding check with
            // CryptographicException.
            var data = Convert.FromBase64String(cipherText);
            return Encoding.UTF8.GetString(Transform(data, false));
        }

        private byte[] Transform(byte[] data, bool encrypt)
        {
            using (var aes = Aes.Create())
            using (var transform = encrypt ? aes.CreateEncryptor(key, iv) : aes.CreateDecryptor(key, iv))
            using (var output = new MemoryStream())
            {
                // Disposing the CryptoStream writes the final padded block, so ToArray must come
                // after this using ends.
                using (var stream = new CryptoStream(output, transform, CryptoStreamMode.Write))
                    stream.Write(data, 0, data.Length);
                return output.ToArray();
            }
        }
    }
}
