/// <summary>
/// An immutable wrapper around a single int, set once at construction.
/// </summary>
[Note]
internal struct Token
{
    public readonly int Value;

    public Token(int value)
    {
        this.Value = value;
    }
}
