/*
 * Encrypts and decrypts whole byte arrays in memory with Rijndael, using a caller-supplied key and
 * IV and the algorithm's default CBC mode and PKCS7 padding.
 */
using System.IO;
using System.Security.Cryptography;

namespace PriraTor.Utils
{
    public static class Security
    {
        public static byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV)
        {
            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();
            // The key must be 16, 24 or 32 bytes and the IV 16 bytes, or the setter throws.
            alg.Key = Key;
            alg.IV = IV;
            CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(clearData, 0, clearData.Length);
            // Close flushes the final padded block, so reading ms before it would lose data.
            // Output is rounded up to 16-byte blocks, e.g. 20 bytes become 32.
            cs.Close();
            byte[] encryptedData = ms.ToArray();
            return encryptedData;
        }

        public static byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
        {
            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();
            alg.Key = Key;
            alg.IV = IV;
            CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(cipherData, 0, cipherData.Length);
            cs.Close();
            byte[] decryptedData = ms.ToArray();
            return decryptedData;
        }

        // Text form used for stored secrets: the key and IV are derived from the password, the cipher text is Base64.
        public static string Encrypt(string clearText, string password)
        {
            byte[] key, iv;
            DeriveKey(password, out key, out iv);
            return System.Convert.ToBase64String(Encrypt(System.Text.Encoding.UTF8.GetBytes(clearText), key, iv));
        }

        public static string Decrypt(string cipherText, string password)
        {
            byte[] key, iv;
            DeriveKey(password, out key, out iv);
            return System.Text.Encoding.UTF8.GetString(Decrypt(System.Convert.FromBase64String(cipherText), key, iv));
        }

        private static void DeriveKey(string password, out byte[] key, out byte[] iv)
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(password ?? string.Empty);
            using (var sha = SHA256.Create()) key = sha.ComputeHash(bytes);
            using (var md5 = MD5.Create()) iv = md5.ComputeHash(bytes);
        }
    }
}
