/// <summary>
/// Stores two mutable strings; the one-argument overloads set each value and the parameterless
/// overloads return it.
/// </summary>
public sealed class TextPair
{
    /// <summary>
    /// Both values stay null until set.
    /// </summary>
    public TextPair()
    {
    }

    public TextPair(string first, string second)
    {
        First(first);
        Second(second);
    }

    public string First()
    {
        return firstValue;
    }

    public void First(string value)
    {
        firstValue = value;
    }

    public string Second()
    {
        return secondValue;
    }

    public void Second(string value)
    {
        secondValue = value;
    }

    private string firstValue;

    private string secondValue;
}
