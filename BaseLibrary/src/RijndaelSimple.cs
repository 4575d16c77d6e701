/*
 * Encrypts and decrypts strings with Rijndael in CBC mode, using a key derived from a passphrase
 * and salt. Plaintext is UTF-8 encoded, encrypted through a CryptoStream into memory and returned
 * as Base64; decryption reverses each step. The parameterless extension methods pass the class's
 * static hash, IV, passphrase and salt to the full overloads. A value encrypted with one set of
 * parameters only decrypts with that same set.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BaseLibrary
{
    public static class RijndaelSimple
    {
        #region Variables

        /// <summary>
        /// Bits of key material; divided by 8 it asks the derivation for 32 bytes, which selects a
        /// 256-bit Rijndael key.
        /// </summary>
        private static int _keySize = 256;
        /// <summary>
        /// Iteration count for PasswordDeriveBytes; changing it changes the derived key, so
        /// existing ciphertext would no longer decrypt.
        /// </summary>
        private static int _derivationIterations = 2;
        private static string _hashAlgorithm = "SHA512";

        private static string _initVector = "@1B2c3D4e5F6g7H8"; // 16 bytes
        private static string _passPhrase = "PASSPHRASE_PLACEHOLDER";
        private static string _saltValue = "s@1tValue"; // Puede ser cualquier string.

        #endregion

        #region Extends

        /// <summary>
        /// Desencripta un string.
        /// </summary>
        /// <param name="cipherText">String a desencriptar.</param>
        /// <returns>String desencriptado.</returns>
        public static string Decrypt(this string cipherText)
        {
            // Uses the class-level defaults, so it only reverses output from the parameterless
            // Encrypt or from the full overload called with the same values.
            return Decrypt(cipherText, _hashAlgorithm, _initVector, _passPhrase, _saltValue);
        }

        /// <summary>
        /// Encripta un string.
        /// </summary>
        /// <param name="plainText">String a encriptar.</param>
        /// <returns>String encriptado.</returns>
        public static string Encrypt(this string plainText)
        {
            return Encrypt(plainText, _hashAlgorithm, _initVector, _passPhrase, _saltValue);
        }

        #endregion

        #region Metodos Publicos

        public static string Decrypt(string cipherText, string hashAlgorithm, string initVector, string passPhrase, string saltValue)
        {
            var initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            var saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
            // Throws FormatException when cipherText is not valid Base64, before any key work is
            // done.
            var cipherTextBytes = Convert.FromBase64String(cipherText);

            var password = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, _derivationIterations);
            // Derivation is deterministic, so the same passphrase, salt, hash name and iteration
            // count reproduce the key that Encrypt used.
            var keyBytes = password.GetBytes(_keySize / 8);

            RijndaelManaged symmetricKey = new RijndaelManaged();
            // The default PKCS7 padding is kept; with a wrong key or IV, removing it typically
            // fails with a CryptographicException.
            symmetricKey.Mode = CipherMode.CBC;

            var decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes);

            MemoryStream memoryStream = new MemoryStream(cipherTextBytes);

            CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);

            // Once padding is removed, decrypted data is never longer than the ciphertext, so the
            // ciphertext length bounds the buffer.
            var plainTextBytes = new byte[cipherTextBytes.Length];

            var decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);

            memoryStream.Close();
            cryptoStream.Close();

            // Only the first decryptedByteCount bytes are decoded, which leaves out the unused
            // tail of the buffer.
            return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
        }

        /// <summary>
        /// Encripta un string.
        /// </summary>
        /// <param name="plainText">String a encriptar.</param>
        /// <returns>String encriptado.</returns>
        public static string Encrypt(string plainText, string hashAlgorithm, string initVector, string passPhrase, string saltValue)
        {
            var initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            var saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
            // Empty input still encrypts to one full padding block: 16 bytes, or 24 Base64
            // characters.
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            var password = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, _derivationIterations);
            var keyBytes = password.GetBytes(_keySize / 8);

            var symmetricKey = new RijndaelManaged();
            symmetricKey.Mode = CipherMode.CBC;

            var encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes);

            MemoryStream memoryStream = new MemoryStream();

            CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);

            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
            // FlushFinalBlock pads and writes the last block; reading memoryStream before this
            // call would miss those final bytes.
            cryptoStream.FlushFinalBlock();

            var cipherTextBytes = memoryStream.ToArray();

            memoryStream.Close();
            cryptoStream.Close();

            // Example: 20 bytes of UTF-8 pad to 32 bytes of ciphertext, which Base64 turns into 44
            // characters.
            return Convert.ToBase64String(cipherTextBytes);
        }

        #endregion
    }
}
