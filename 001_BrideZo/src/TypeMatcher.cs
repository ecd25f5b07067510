/*
 * Compares two types by structure and reports whether they match, with score counting how many
 * levels agreed. By-ref, pointer and array types must agree in kind, and arrays in rank, before
 * recursing into their element types. Generic types must share a definition, and each argument
 * pair that matches adds its own score.
 */
using System;

internal static class TypeMatcher
{
    public static bool ScoreMatch(Type first, Type second, out int score)
    {
        score = 0;
        // Identical types, including two nulls, return true with a score of 1 at once.
        if (first == second)
        {
            score = 1;
            return true;
        }
        if (first == null || second == null) return false;
        if (first.IsByRef)
        {
            if (!second.IsByRef) return false;
            return ScoreMatch(first.GetElementType(), second.GetElementType(), out score);
        }
        if (second.IsByRef) return false;
        if (first.IsPointer)
        {
            if (!second.IsPointer) return false;
            return ScoreMatch(first.GetElementType(), second.GetElementType(), out score);
        }
        if (second.IsPointer) return false;
        // The array level adds no point of its own; the result is the element types' result, so
        // int[,] against long[,] returns false.
        if (first.IsArray)
        {
            if (!second.IsArray) return false;
            if (first.GetArrayRank() != second.GetArrayRank()) return false;
            return ScoreMatch(first.GetElementType(), second.GetElementType(), out score);
        }
        if (second.IsArray) return false;
        if (first.IsGenericType != second.IsGenericType) return false;
        if (first.IsGenericType)
        {
            // A generic definition is compared as itself, so an open List<> can match a closed
            // List<int>, with T scored against int.
            Type firstDefinition = first.IsGenericTypeDefinition ? first : first.GetGenericTypeDefinition();
            Type secondDefinition = second.IsGenericTypeDefinition ? second : second.GetGenericTypeDefinition();
            if (firstDefinition != secondDefinition) return false;
            Type[] firstArguments = first.GetGenericArguments();
            Type[] secondArguments = second.GetGenericArguments();
            if (firstArguments.Length != secondArguments.Length) return false;
            // An argument pair that fails adds nothing but does not fail the whole match:
            // List<int> against List<string> gives 0 + 1 = 1 and returns true.
            for (int i = 0;  i < firstArguments.Length;  i++)
            {
                int argumentScore;
                if (ScoreMatch(firstArguments[i], secondArguments[i], out argumentScore)) score += argumentScore;
            }
        }
        else if (first != second) return false;

        // The final point counts the generic type itself on top of its matched arguments.
        score += 1;
        return true;
    }
}
