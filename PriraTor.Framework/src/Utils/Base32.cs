/*
 * Converts bytes to and from a 32-character text form at five bits per character, using the fixed
 * alphabet below. Encoding emits the lowest bits of each byte first and pads the final partial
 * group with zero bits. Decoding upper-cases the text, packs character values into an int lowest
 * bits first, and takes out a byte whenever eight or more bits are held.
 */
using System;
using System.Text;

namespace PriraTor.Utils
{
    public static class Base32
    {
        private static readonly string Base32Lookup;

        static Base32()
        {
            // A character's position in this string is the 5-bit value it stands for.
            Base32Lookup = "QAZ2WSX3EDC4RFV5TGB6YHN7UJM8K9LP";
        }

        public static string ToBase32String(byte[] bytes)
        {
            var result = new StringBuilder();

            var nextByte = default(byte);
            // 'remainingBits' starts at 5 because we want to get the first 5 bits right away
            var remainingBits = 5;

            // remainingBits tracks the bit offset within the current byte plus five. One byte
            // yields two characters, its low five bits then its top three, and two bytes yield
            // four.
            for (var count = 0; count < bytes.Length;)
            {
                // The current byte's leftover high bits are combined with the low bits of the next
                // byte, which is not consumed yet.
                if (remainingBits > 8)
                {
                    nextByte = (byte)(bytes[count++] >> remainingBits - 5);
                    if (count != bytes.Length)
                    {
                        nextByte = (byte)((byte)(bytes[count] << 16 - remainingBits) >> 3 | nextByte);
                    }
                    remainingBits -= 3;
                }
                else if (remainingBits == 8)
                {
                    nextByte = (byte)(bytes[count++] >> 3);
                    remainingBits -= 3;
                }
                else
                {
                    nextByte = (byte)((byte)(bytes[count] << 8 - remainingBits) >> 3);
                    remainingBits += 5;
                }

                result.Append(Base32Lookup[nextByte]);
            }

            return result.ToString();
        }

        public static byte[] FromBase32String(string str)
        {
            // The count is floored, so leftover bits are dropped: two characters (10 bits) give
            // one byte, four characters give two.
            var numBytes = str.Length * 5 / 8;
            var bytes = new Byte[numBytes];

            // all UPPERCASE chars
            str = str.ToUpper();

            if (str.Length < 3)
            {
                bytes[0] = (byte)(Base32Lookup.IndexOf(str[0]) | Base32Lookup.IndexOf(str[1]) << 5);
                return bytes;
            }

            // The first two characters fill the low 10 bits, with the first character lowest,
            // matching the encoder's order.
            var cur = Base32Lookup.IndexOf(str[0]) | Base32Lookup.IndexOf(str[1]) << 5;
            var curLength = 10;

            var nextByte = 2;

            for (var i = 0; i < numBytes; i++)
            {
                bytes[i] = (byte)cur;
                cur >>= 8;
                curLength -= 8;

                for (; curLength < 8 && nextByte < str.Length; curLength += 5)
                {
                    // Refills the accumulator five bits at a time until at least eight are held or
                    // the text runs out.
                    cur |= Base32Lookup.IndexOf(str[nextByte++]) << curLength;
                }
            }

            return bytes;
        }
    }
}
