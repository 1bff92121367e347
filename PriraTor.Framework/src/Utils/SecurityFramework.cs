/*
 * Encrypts and decrypts byte arrays with the framework's Rijndael implementation, in its default
 * mode and padding, using a key and IV supplied by the caller. Both methods write the input
 * through a CryptoStream into a memory stream and read the result only after Close, which
 * processes the final padded block. Decrypt needs the same key and IV that Encrypt used.
 */
using System.IO;
using System.Security.Cryptography;

namespace PriraTor.Utils
{
    public static class SecurityFramework
    {
        public static byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV)
        {
            var memoryStream = new MemoryStream();
            var rijndael = Rijndael.Create();

            // The key must be 16, 24 or 32 bytes and the IV 16 bytes for the default block size,
            // or the setters throw.
            rijndael.Key = Key;
            rijndael.IV = IV;
            var cryptoStream = new CryptoStream(memoryStream, rijndael.CreateEncryptor(), CryptoStreamMode.Write);
            cryptoStream.Write(clearData, 0, clearData.Length);
            cryptoStream.Close();

            var encryptedData = memoryStream.ToArray();
			return encryptedData;
        }

        public static byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
        {
            var memoryStream = new MemoryStream();
            var rijndael = Rijndael.Create();

            rijndael.Key = Key;
            rijndael.IV = IV;
            var cryptoStream = new CryptoStream(memoryStream, rijndael.CreateDecryptor(), CryptoStreamMode.Write);
            cryptoStream.Write(cipherData, 0, cipherData.Length);

            // Close strips the padding here; a wrong key or damaged data usually surfaces at this
            // point as a CryptographicException.
            cryptoStream.Close();

            var decryptedData = memoryStream.ToArray();
			return decryptedData;
        }
    }
}
