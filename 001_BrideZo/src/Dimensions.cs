/// <summary>
/// Holds a width and a height that can be read and written, and its NextByte always returns 3.
/// </summary>
internal sealed class Dimensions : ByteSource
{
    private int width;
    private int height;

    public int GetWidth()
    {
        return this.width;
    }

    public void SetWidth(int value)
    {
        this.width = value;
    }

    public int GetHeight()
    {
        return this.height;
    }

    public void SetHeight(int value)
    {
        this.height = value;
    }

    public override byte NextByte()
    {
        return 3;
    }
}
