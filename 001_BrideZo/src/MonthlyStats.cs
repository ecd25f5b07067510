/// <summary>
/// Plain holder that pairs a month number with a processed total; both properties store and return
/// their values unchanged.
/// </summary>
public sealed class MonthlyStats
{
    private int month;
    private int total;

    public MonthlyStats()
    {
    }

    public int Month
    {
        get
        {
            return this.month;
        }
        set
        {
            this.month = value;
        }
    }

    public int TotalProcessed
    {
        get
        {
            return this.total;
        }
        set
        {
            this.total = value;
        }
    }
}
