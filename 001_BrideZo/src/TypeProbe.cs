/*
 * Checks once, during type initialization, whether a StringTable-named type loads; any exception
 * counts as unavailable.
 */
using System;

internal static class TypeProbe {
    private static readonly bool bIsAvailable;
        static TypeProbe() {
        try {
            bIsAvailable = Type.GetType(StringTable.GetText(276900491)) != null;
        } catch {
            bIsAvailable = false;
        }
    }
    public static bool IsAvailable() {
        return bIsAvailable;
    }
}
