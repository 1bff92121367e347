/// <summary>
/// Hashes each UTF-16 character with XOR-then-multiply using wrapping unsigned 32-bit arithmetic;
/// null gives zero.
/// </summary>
internal sealed class StringHasher {
    internal static uint ComputeFnvHash(string s) {
        uint hash = 0;

        if ((null != s)) {
            hash = 2166136261;

            for (int i = 0; i < s.Length; i++)
                hash = (s[i] ^ hash) * 16777619;
        }

        return hash;
    }
}
