/// <summary>
/// Plain mutable record of an id, a label, a count, a width and a height; Id is a property while
/// the rest use Get/Set method pairs, and each value starts at null or zero until set.
/// </summary>
public sealed class ItemRecord
{
    public ItemRecord() { }

    private string id;

    public string Id
    {
        get { return id; }
        set { id = value; } 
    }

    private string label;

    public string GetLabel()
    {
        return label; 
    }

    public void SetLabel(string value)
    {
        label = value; 
    }

    private int count;

    public int GetCount()
    {
        return count;
    }

    public void SetCount(int value)
    {
        count = value;
    }

    /// <summary>
    /// Width and height are stored as given, with no check against negative values.
    /// </summary>
    private int width;

    public int GetWidth()
    {
        return width;
    }

    public void SetWidth(int value)
    {
        width = value;
    }

    private int height;

    public int GetHeight()
    {
        return height;
    }

    public void SetHeight(int value)
    {
        height = value;
    }
}
