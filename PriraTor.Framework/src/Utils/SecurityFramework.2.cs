using System.Linq;
using System.Security.Cryptography;
using System.IO;


namespace PriraTor.Utils
{
    /// <summary>
    /// Contains methods for security, encryption and generating private and public keys.
    /// </summary>
    public static class SecurityFramework
    {
        /// <summary>
        /// Encrypts the specified clear data.
        /// </summary>
        /// <param name="Key">The key.</param>
        /// <param name="IV">The initialization vector.</param>
        /// <param name="clearData">The clear data.</param>
        /// <returns></returns>
        public static byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV)
        {
            Rijndael rum;
            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();
            rum = alg;
            // Key and IV sizes must be valid for Rijndael, or setting them throws. The default
            // mode and padding are used for both encryption and decryption, so they match.
            rum.Key = Key;
            rum.IV = IV;
            CryptoStream cs = new CryptoStream(ms, rum.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(clearData, 0, clearData.Length);
            // Closing the CryptoStream flushes the final padded block into the MemoryStream before
            // ToArray; reading the array earlier would lose it.
            cs.Close();
            byte[] encryptedData = ms.ToArray();
            return encryptedData;
        }

        /// <summary>
        /// Decrypts the specified encrypted data.
        /// </summary>
        /// <param name="cipherData">The cipher data.</param>
        /// <param name="Key">The key.</param>
        /// <param name="IV">The initialization vector.</param>
        /// <returns></returns>
        public static byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
        {
            Rijndael rum;
            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();
            rum = alg;
            rum.Key = Key;
            rum.IV = IV;
            CryptoStream cs = new CryptoStream(ms, rum.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(cipherData, 0, cipherData.Length);
            // Closing the stream checks the padding, so a wrong key, a wrong IV or damaged data
            // usually throws a CryptographicException at this point.
            cs.Close();
            byte[] decryptedData = ms.ToArray();
            return decryptedData;
        }
    }
}
