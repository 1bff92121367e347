/*
 * Converts between byte arrays and text using 5-bit groups mapped to a 32-character alphabet,
 * packing bits least-significant first. ToBase32String emits ceil(8n/5) characters for n bytes,
 * and FromBase32String reverses this, keeping str.Length*5/8 bytes. Both methods rely on the same
 * alphabet field, so its order fixes the encoding.
 */
using System;
using System.Linq;
using System.Text;

namespace PriraTor.Utils
{
    /// <summary>
    /// Code for Base32 transformation.
    /// </summary>
    public static class Base32
    {
        /// <summary>
        /// Initializes static members of the <see cref="Base32"/> class.
        /// </summary>
        static Base32()
        {
            // Each character's position in this string is the 5-bit value it encodes.
            _alphabet = "QAZ2WSX3EDC4RFV5TGB6YHN7UJM8K9LP";
        }

        /// <summary>
        /// Converts the bytes to base32 string.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        /// <returns></returns>
        public static string ToBase32String(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder();
            byte index;
            int i = 0;
            // hop - 5 is the number of low bits of bytes[i] already consumed, so five bytes cycle
            // hop through 5, 10, 7, 12, 9, 6, 11, 8.
            int hop = 5;
            while (i < bytes.Length)
            {
                // The group straddles two bytes: the high bits of bytes[i] are joined with the low
                // bits of the next byte, if there is one.
                if (hop > 8)
                {
                    index = (byte)(bytes[i++] >> hop - 5);
                    if (i != bytes.Length)
                        index = (byte)(index | (byte)(bytes[i] << 16 - hop) >> 3);
                    hop -= 3;
                }
                else if (hop == 8)
                {
                    index = (byte)(bytes[i++] >> 3);
                    hop -= 3;
                }
                else
                {
                    // Shifting left then right isolates five bits of bytes[i] without advancing i.
                    index = (byte)((byte)(bytes[i] << 8 - hop) >> 3);
                    hop += 5;
                }
                sb.Append(_alphabet[index]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Froms the base32 string.
        /// </summary>
        /// <param name="str">The STR.</param>
        /// <returns></returns>
        public static byte[] FromBase32String(string str)
        {
            int numBitsLeft;
            // Integer division drops the padding bits of a final partial group, e.g. 4 characters
            // give 20 bits and 2 bytes.
            byte[] arrByte = new byte[str.Length * 5 / 8];
            str = str.ToUpper();
            if (str.Length < 3)
            {
                arrByte[0] = (byte)(_alphabet.IndexOf(str[0]) | _alphabet.IndexOf(str[1]) << 5);
                return arrByte;
            }
            int workingValue = (_alphabet.IndexOf(str[0]) | _alphabet.IndexOf(str[1]) << 5);
            numBitsLeft = 10; 
            int nextCharacterPointer = 2;
            for (int i = 0; i < arrByte.Length; i++)
            {
                arrByte[i] = (byte)workingValue;
                workingValue = workingValue >> 8;
                numBitsLeft -= 8;
                // Refills with 5-bit values placed above the bits still pending until at least a
                // full byte is available.
                while (numBitsLeft < 8 && nextCharacterPointer < str.Length)
                {
                    workingValue = workingValue | (_alphabet.IndexOf(str[nextCharacterPointer]) << numBitsLeft);
                    nextCharacterPointer++;
                    numBitsLeft += 5;
                }
            }
            return arrByte;
        }

        /// <summary>
        /// The accepted characters
        /// </summary>
        private static string _alphabet;
    }
}
