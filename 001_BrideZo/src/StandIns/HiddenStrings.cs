// Stand-ins for the other versions' hidden string tables and hidden method bodies. They decode
// nothing: each string is made from the number asked for, and a hidden method body is refused.
using System;

public static class StringTable
{
    public static string Get(int id) => "#" + id;
    public static string biy(int id) => Get(id);
    public static string GetText(int id) => Get(id);
    public static string GetString(int id) => Get(id);
}

public static class StringResources
{
    public static string Get(int id) => "#" + id;
    public static string biy(int id) => Get(id);
}

public sealed class DynamicInvoker
{
    public static DynamicInvoker cko() => new DynamicInvoker();
    public static object ckq() => null;
    public object ego(object target, string key, object[] arguments) =>
        throw new NotSupportedException("Hidden method body " + key + " is not available");
}
