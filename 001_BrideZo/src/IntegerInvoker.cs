/// <summary>
/// Three wrappers that pass one argument to DynamicInvoker.cko().ego, together with
/// DynamicInvoker.ckq() and a fixed key string, and cast the returned object to int.
/// </summary>
internal static class IntegerInvoker
{
    #region Public Methods

    public static int InvokeString(string value)
    {
        return (int)DynamicInvoker.cko().ego(DynamicInvoker.ckq(), "(`>=Q>TFk-", new object[]
        {
            value
        });
    }

    public static int InvokeInteger(int value)
    {
        return (int)DynamicInvoker.cko().ego(DynamicInvoker.ckq(), "(`?Hq<ZN5'", new object[]
        {
            value
        });
    }

    public static int InvokeNullable(int? value)
    {
        return (int)DynamicInvoker.cko().ego(DynamicInvoker.ckq(), "(`>scFWDMF", new object[]
        {
            value
        });
    }

    #endregion Public Methods
}
