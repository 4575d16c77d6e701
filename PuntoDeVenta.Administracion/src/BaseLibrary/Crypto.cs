using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace BaseLibrary
{
    /// <summary>
    /// RSA encryption of text with a key given as XML (RSACryptoServiceProvider.ToXmlString):
    /// the public key encrypts, the private key decrypts. The text is cut into blocks that fit
    /// the key size; each encrypted block is Base64 and the blocks are joined by '|'.
    /// </summary>
    public static class Crypto
    {
        public static string EncryptString(string text, int keySize, string xmlKey)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(keySize))
            {
                rsa.FromXmlString(xmlKey);
                int blockSize = keySize / 8 - 11;
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                List<string> blocks = new List<string>();
                for (int i = 0; i < bytes.Length; i += blockSize)
                {
                    byte[] block = new byte[Math.Min(blockSize, bytes.Length - i)];
                    Buffer.BlockCopy(bytes, i, block, 0, block.Length);
                    blocks.Add(Convert.ToBase64String(rsa.Encrypt(block, false)));
                }
                return string.Join("|", blocks.ToArray());
            }
        }

        public static string DecryptString(string text, int keySize, string xmlKey)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(keySize))
            {
                rsa.FromXmlString(xmlKey);
                List<byte> bytes = new List<byte>();
                foreach (string block in text.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                    bytes.AddRange(rsa.Decrypt(Convert.FromBase64String(block), false));
                return Encoding.UTF8.GetString(bytes.ToArray());
            }
        }
    }
}
