/*
 * Encrypts and decrypts strings and byte arrays with TripleDES in ECB mode, using the MD5 hash of
 * the key's bytes as the TripleDES key. Overloads without a key use enkey. String overloads encode
 * text with Encoding.Default and return Base64; Decrypt reverses this and lets the caller choose
 * the encoding of the result.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Zensaro.WorkflowFramework
{
    public class Encryption
    {
        /// <summary>
        /// This key text is used by every overload that takes no key.
        /// </summary>
        private static string enkey = "ENCRYPTION_KEY_PLACEHOLDER";

        public static string Encrypt(string original)
        {
            return Encrypt(original, enkey);
        }
        public static string Decrypt(string original)
        {
            return Decrypt(original, enkey, Encoding.Default);
        }
        public static string Decrypt(string original, string key)
        {
            return Decrypt(original, key, Encoding.Default);
        }
        public static string Decrypt(string original, Encoding encoding)
        {
            return Decrypt(original, enkey, encoding);
        }

        public static string Encrypt(string original, string key)
        {
            // Plaintext is always encoded with Encoding.Default, so decrypting with any other
            // encoding gives the original text back only if the two encodings agree for its
            // characters.
            byte[] inBytes = Encoding.Default.GetBytes(original);
            byte[] keyBytes = Encoding.Default.GetBytes(key);
            return Convert.ToBase64String(Encrypt(inBytes, keyBytes));
        }
        public static string Decrypt(string encrypted, string key, Encoding encoding)
        {
            // Text that is not valid Base64 makes FromBase64String throw FormatException.
            byte[] decBytes = Convert.FromBase64String(encrypted);
            byte[] keyBytes = Encoding.Default.GetBytes(key);
            return encoding.GetString(Decrypt(decBytes, keyBytes));
        }

        public static byte[] MakeMD5(byte[] original)
        {
            // The MD5 hash is 16 bytes long, which is a valid two-key TripleDES key length, so any
            // key string of any length can be used.
            var md5 = new MD5CryptoServiceProvider();
            return md5.ComputeHash(original);
        }

        public static byte[] Encrypt(byte[] original, byte[] key)
        {
            // ECB uses no IV, so the same input and key always give the same output. With the
            // provider's default PKCS7 padding, the output length is the next multiple of 8 above
            // the input length: 5 bytes become 8, and 8 bytes become 16.
            var tdes = new TripleDESCryptoServiceProvider
            {
                Key = MakeMD5(key),
                Mode = CipherMode.ECB
            };
            var enc = tdes.CreateEncryptor();
            return enc.TransformFinalBlock(original, 0, original.Length);
        }
        public static byte[] Decrypt(byte[] encrypted, byte[] key)
        {
            var tdes = new TripleDESCryptoServiceProvider
            {
                Key = MakeMD5(key),
                Mode = CipherMode.ECB
            };
            var dec = tdes.CreateDecryptor();
            // Decryption rebuilds the key the same way from the MD5 hash, so it needs the same key
            // bytes that encryption used.
            return dec.TransformFinalBlock(encrypted, 0, encrypted.Length);
        }

        public static byte[] Encrypt(byte[] original)
        {
            var inBytes = Encoding.Default.GetBytes(enkey);
            return Encrypt(original, inBytes);
        }
        public static byte[] Decrypt(byte[] encrypted)
        {
            var inBytes = Encoding.Default.GetBytes(enkey);
            return Decrypt(encrypted, inBytes);
        }
    }
}
