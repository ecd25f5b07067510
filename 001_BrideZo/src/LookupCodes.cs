/// <summary>
/// Returns two int values, each fetched by a parameterless DynamicInvoker call keyed by a fixed
/// string.
/// </summary>
internal static class LookupCodes
{
    public static int ReadFirstValue()
    {
        return (int)DynamicInvoker.cko().ego(DynamicInvoker.ckq(), "(`?-h$lpB2", (object[])null);
    }

    public static int ReadSecondValue()
    {
        return (int)DynamicInvoker.cko().ego(DynamicInvoker.ckq(), "(`>4N^`=I<", (object[])null);
    }
}
