/*
 * Encrypts and decrypts strings with the Rijndael cipher in CBC mode, using a key derived from a
 * fixed pass phrase and a fixed initialisation vector. Because of that, text from Encrypt can only
 * be read back by Decrypt running with the same constants. Encrypt turns UTF-8 text into Base64
 * cipher text, and Decrypt undoes each of these steps in reverse order.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.IO;

using System.Security.Cryptography;
using System.Text;

namespace TleTools {
    public static class StringEncrypt {
        #region Encrypt / Decrypt
        /// <summary>
        /// Key size in bits; 256 / 8 gives the 32 bytes requested from the key derivation.
        /// </summary>
        private const int keysize = 256;
        private const string passPhrase = "PASSPHRASE_PLACEHOLDER";
        /// <summary>
        /// The cipher's default block size is 128 bits, so this ASCII text must encode to exactly
        /// 16 bytes.
        /// </summary>
        private static readonly byte[] initVectorBytes = Encoding.ASCII.GetBytes("IV_PLACEHOLDER16");

        public static string Encrypt(string plainText) {
            byte[] PlainText = Encoding.UTF8.GetBytes(plainText);
            // The same pass phrase always derives the same bytes, so Encrypt and Decrypt obtain
            // the same key.
            using (var password = new PasswordDeriveBytes(passPhrase, null)) {
                byte[] keyBytes = password.GetBytes(keysize / 8);
                using (var symmetricKey = new RijndaelManaged()) {
                    symmetricKey.Mode = CipherMode.CBC;
                    using (var encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes)) {
                        using (var memoryStream = new MemoryStream()) {
                            using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write)) {
                                cryptoStream.Write(PlainText, 0, PlainText.Length);
                                // Writes the final padded block; without it the last block would
                                // be missing from ToArray.
                                cryptoStream.FlushFinalBlock();
                                byte[] CipherText = memoryStream.ToArray();
                                return Convert.ToBase64String(CipherText);
                            }
                        }
                    }
                }
            }
        }

        public static string Decrypt(string cipherText) {
            // Throws FormatException when the input is not valid Base64.
            byte[] CipherText = Convert.FromBase64String(cipherText);
            using (var password = new PasswordDeriveBytes(passPhrase, null)) {
                byte[] keyBytes = password.GetBytes(keysize / 8);
                using (var symmetricKey = new RijndaelManaged()) {
                    symmetricKey.Mode = CipherMode.CBC;
                    using (var decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes)) {
                        using (var memoryStream = new MemoryStream(CipherText)) {
                            using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read)) {
                                // Padded cipher text is never shorter than the plain text, so a
                                // buffer of the cipher length holds the result; decryptedCount
                                // trims off the unused tail.
                                byte[] PlainText = new byte[CipherText.Length];
                                int decryptedCount = cryptoStream.Read(PlainText, 0, PlainText.Length);
                                return Encoding.UTF8.GetString(PlainText, 0, decryptedCount);
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
