/*
 * Turns strings into Base64 ciphertext and back with Rijndael, using one fixed key and vector
 * stored as Base64 constants, so Decrypt can only reverse text that Encrypt produced with the same
 * constants. Both methods catch every exception and return an empty string instead, so callers
 * cannot tell a failure apart from an empty result.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LorraRex
{
    /// <summary>
    /// Utility class to encrypt and decrypt data.
    /// </summary>
    public class DataEncryption
    {
        /// <summary>
        /// Base64 encoded representation of the encryption key.
        /// </summary>
        private const string ENCRYPTION_KEY = "<ENCRYPTION_KEY_BASE64>"; 

        /// <summary>
        /// Base64 encoded representation of the encryption vector.
        /// </summary>
        private const string ENCRYPTION_VECTOR = "<ENCRYPTION_VECTOR_BASE64>";

        /// <summary>
        /// Encrypts the data string.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string Encrypt(string data)
        {
            string encrypted;
            try
            {
                // A null input makes GetBytes throw, and the catch below turns that into an empty
                // string.
                var clearData = Encoding.UTF8.GetBytes(data);

                using (var rijndaelManaged = new RijndaelManaged())
                {
                    using (var encryptor = rijndaelManaged.CreateEncryptor(System.Convert.FromBase64String(ENCRYPTION_KEY), System.Convert.FromBase64String(ENCRYPTION_VECTOR)))
                    {
                        using (var memoryStream = new MemoryStream())
                        {
                            using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                            {
                                cryptoStream.Write(clearData, 0, clearData.Length);
                                // FlushFinalBlock writes the padded last block, so the memory
                                // stream must be read after it or the ciphertext would lose its
                                // tail.
                                cryptoStream.FlushFinalBlock();
                                encrypted = System.Convert.ToBase64String(memoryStream.ToArray());
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                encrypted = string.Empty;
            }

            return encrypted;
        }

        /// <summary>
        /// Decrypts the data string.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string Decrypt(string data)
        {
            // Null and empty input are returned unchanged, without touching the cipher.
            if (string.IsNullOrEmpty(data))
            {
                return data;
            }
            string decrypted;
            try
            {
                var encryptedData = System.Convert.FromBase64String(data);

                using (var rijndaelManaged = new RijndaelManaged())
                {
                    using (var decryptor = rijndaelManaged.CreateDecryptor(System.Convert.FromBase64String(ENCRYPTION_KEY), System.Convert.FromBase64String(ENCRYPTION_VECTOR)))
                    {
                        using (var memoryStream = new MemoryStream(encryptedData))
                        {
                            using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                            {
                                // The buffer is sized to the ciphertext length, which padding
                                // keeps at least as long as the plaintext. Bytes past the
                                // decrypted text stay zero and are removed by the TrimEnd below.
                                // For example, 5 plaintext bytes pad to one 16-byte block, so 11
                                // trailing zero bytes remain.
                                var decryptedBytes = new byte[encryptedData.Length];
                                cryptoStream.Read(decryptedBytes, 0, decryptedBytes.Length);
                                var plaintext = new StringBuilder();
                                var decryptedChars = Encoding.UTF8.GetChars(decryptedBytes);
                                foreach (var decryptedChar in decryptedChars)
                                {
                                    plaintext.Append(decryptedChar);
                                }
                                decrypted = plaintext.ToString().TrimEnd('\0');
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Invalid Base64, a mismatched key or corrupt padding all end here as an empty
                // string.
                decrypted = string.Empty;
            }
            return decrypted;
        }
    }
}
