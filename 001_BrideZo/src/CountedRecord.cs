/// <summary>
/// Plain data holder pairing a string Id with an integer Total.
/// </summary>
public sealed class CountedRecord
{
    public string Id { get; set; }

    public int Total { get; set; }
}
