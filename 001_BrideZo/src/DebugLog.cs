/*
 * WriteDebugMessage calls exist only in DEBUG builds; its body is empty.
 */
using System.Diagnostics;

internal sealed class DebugLog
{
    [Conditional("DEBUG")]
    public static void WriteDebugMessage(string message)
    {
    }
}
