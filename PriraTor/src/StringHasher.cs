/// <summary>
/// Computes a 32-bit FNV-1a hash over the string's UTF-16 chars. Null yields 0, and an empty string
/// yields the offset basis 2166136261.
/// </summary>
internal sealed class StringHasher
{
    internal static uint ComputeHash(string text)
    {
        uint hash = default(uint);
        if (text != null)
        {
            hash = 2166136261u;
            int index = 0;
            while (index < text.Length)
            {
                hash = (text[index] ^ hash) * 16777619u;
                index++;
            }
        }

        return hash;
    }
}
