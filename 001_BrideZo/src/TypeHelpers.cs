/*
 * Breaks a Type or a type-name string into its chain of array, by-ref and pointer suffixes,
 * rebuilds types from such a chain, and maps types to integer codes. GetTypeSuffixes and
 * ParseTypeSuffixes both push the outermost suffix first, leaving the innermost on top of the
 * stack; ApplyTypeSuffixes pops from the top, applying innermost first, which restores the
 * original shape around a base type. GetTypeCode checks a fixed table of exact types before
 * falling back to codes by category.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

internal static class TypeHelpers
{
    /// <summary>
    /// These kind codes go in Position.Kind. For arrays, Rank carries the rank.
    /// </summary>
    private const int ByRefKind = 0;
    private const int ArrayKind = 1;
    private const int PointerKind = 2;

    public static readonly Type ObjectType = typeof(object);
    public static readonly Type ValueTypeType = typeof(ValueType);
    public static readonly Type EnumType = typeof(Enum);
    public static readonly Type NullableDefinition = typeof(Nullable<>);
    public static readonly Type VoidType = typeof(void);
    public static readonly Assembly DeclaringAssembly = typeof(TypeHelpers).Assembly;

    /// <summary>
    /// True only for a closed Nullable such as int?; the open Nullable&lt;&gt; definition itself is
    /// excluded by the IsGenericTypeDefinition check.
    /// </summary>
    public static bool IsNullableType(Type type)
    {
        return type.IsGenericType && !type.IsGenericTypeDefinition && type.GetGenericTypeDefinition() == NullableDefinition;
    }

    /// <summary>
    /// Strips every array, by-ref and pointer layer: int[][] and int** both give int.
    /// </summary>
    public static Type GetElementRoot(Type type)
    {
        while (type.HasElementType)
        {
            type = type.GetElementType();
        }
        return type;
    }

    /// <summary>
    /// Removes one layer, and only from by-ref or pointer types: ref int gives int, int** gives
    /// int*, while int[] stays int[].
    /// </summary>
    public static Type UnwrapElementType(Type type)
    {
        if (type.HasElementType && !type.IsArray)
        {
            type = type.GetElementType();
        }
        return type;
    }

    /// <summary>
    /// For int*[], the array is pushed first, then the pointer, then the loop stops at int; the
    /// pointer ends on top.
    /// </summary>
    public static Stack<Position> GetTypeSuffixes(Type type)
    {
        var suffixes = new Stack<Position>();
        Type current = type;
        while (true)
        {
            if (current.IsArray)
            {
                suffixes.Push(new Position { Kind = ArrayKind, Rank = current.GetArrayRank() });
            }
            else if (current.IsByRef)
            {
                suffixes.Push(new Position { Kind = ByRefKind });
            }
            else if (current.IsPointer)
            {
                suffixes.Push(new Position { Kind = PointerKind });
            }
            else
            {
                break;
            }
            current = current.GetElementType();
        }
        return suffixes;
    }

    /// <summary>
    /// Reads suffixes off the end of the name, outermost first, trimming each one before checking
    /// again, so the stack matches GetTypeSuffixes' ordering. Rank-1 arrays drop two characters;
    /// other arrays are measured by the scan below.
    /// </summary>
    public static Stack<Position> ParseTypeSuffixes(string typeName)
    {
        string name = typeName;
        var suffixes = new Stack<Position>();
        while (true)
        {
            if (name.EndsWith(StringTable.Get(276898546), StringComparison.Ordinal))
            {
                suffixes.Push(new Position { Kind = ByRefKind });
                name = name.Substring(0, name.Length - 1);
            }
            else if (name.EndsWith(StringTable.Get(276898554), StringComparison.Ordinal))
            {
                suffixes.Push(new Position { Kind = PointerKind });
                name = name.Substring(0, name.Length - 1);
            }
            else if (name.EndsWith(StringTable.Get(276898530), StringComparison.Ordinal))
            {
                suffixes.Push(new Position { Kind = ArrayKind, Rank = 1 });
                name = name.Substring(0, name.Length - 2);
            }
            else if (name.EndsWith(StringTable.Get(276898539), StringComparison.Ordinal))
            {
                int rank = 1;
                int start = -1;
                // The scan skips the final character and counts commas back to '['; two commas
                // give rank 3, and the name is cut at the bracket.
                for (int i = name.Length - 2; i >= 0 && start < 0; i--)
                {
                    char c = name[i];
                    if (c == ',')
                    {
                        rank++;
                    }
                    else if (c == '[')
                    {
                        start = i;
                    }
                    else
                    {
                        // Anything other than a comma or '[' inside the brackets makes the name
                        // invalid.
                        throw new InvalidOperationException(StringTable.Get(276898452));
                    }
                }
                if (start < 0)
                {
                    // Reaching the start of the name without finding '[' is also an error.
                    throw new InvalidOperationException(StringTable.Get(276898434));
                }
                name = name.Substring(0, start);
                suffixes.Push(new Position { Kind = ArrayKind, Rank = rank });
            }
            else
            {
                break;
            }
        }
        return suffixes;
    }

    public static Type ApplyTypeSuffixes(Type type, Stack<Position> suffixes)
    {
        Type result = type;
        while (suffixes.Count > 0)
        {
            Position suffix = suffixes.Pop();
            switch (suffix.Kind)
            {
                case ArrayKind:
                    // Rank 1 uses MakeArrayType() to get the ordinary vector type T[];
                    // MakeArrayType(1) would give a different, multi-dimensional rank-1 type.
                    result = suffix.Rank == 1 ? result.MakeArrayType() : result.MakeArrayType(suffix.Rank);
                    break;
                case ByRefKind:
                    result = result.MakeByRefType();
                    break;
                case PointerKind:
                    result = result.MakePointerType();
                    break;
            }
        }
        return result;
    }

    /// <summary>
    /// The exact-type table is consulted first: int gives 12. Otherwise arrays give 10, enums 2,
    /// closed nullables 1, other value types such as DateTime 20, and everything else, such as
    /// classes and interfaces, 13.
    /// </summary>
    public static int GetTypeCode(Type type)
    {
        int code;
        if (TypeCodeMap.TypeCodes.TryGetValue(type, out code))
        {
            return code;
        }
        if (type.IsArray)
        {
            return 10;
        }
        if (type.IsValueType)
        {
            if (type.IsSubclassOf(EnumType))
            {
                return 2;
            }
            if (IsNullableType(type))
            {
                return 1;
            }
            return 20;
        }
        return 13;
    }

    /// <summary>A type suffix: kind code in Kind, array rank in Rank.</summary>
    internal struct Position { public int Kind; public int Rank; }

    private static class TypeCodeMap
    {
        /// <summary>
        /// Keys match exact types only, so enums, nullables and derived types fall through to the
        /// category checks in GetTypeCode.
        /// </summary>
        public static readonly Dictionary<Type, int> TypeCodes = new Dictionary<Type, int>
        {
            { typeof(object), 4 },
            { typeof(byte), 23 },
            { typeof(sbyte), 19 },
            { typeof(short), 18 },
            { typeof(int), 12 },
            { typeof(long), 6 },
            { typeof(ushort), 25 },
            { typeof(uint), 9 },
            { typeof(ulong), 8 },
            { typeof(IntPtr), 11 },
            { typeof(UIntPtr), 17 },
            { typeof(float), 3 },
            { typeof(double), 14 },
            { typeof(bool), 5 },
            { typeof(char), 15 },
            { typeof(string), 24 }
        };
    }
}
