/// <summary>
/// Computes a 32-bit FNV-1a hash over the string's UTF-16 characters, using XOR then multiply with
/// unchecked wraparound. A null string hashes to 0.
/// </summary>
internal sealed class Hashing
{
    internal static uint ComputeHash(string text)
    {
        uint result = 0U;
        if (text != null)
        {
            result = 2166136261U;
            int last = text.Length - 1;
            int i = 0;
            while (i <= last)
            {
                result = (text[i] ^ result) * 16777619U;
                i++;
            }
        }
        return result;
    }
}
