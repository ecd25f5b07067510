/// <summary>
/// Mutable data holder for a record's id, label, description and flag. Id is a property, while the
/// other three use get and set method pairs, each storing or returning its field unchanged.
/// </summary>
public sealed class TaggedRecord2
{
    private string id;
    private string label;
    private string description;
    private bool flagged;

    public string Id
    {
        get { return id; }
        set { id = value; }
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    public string GetDescription()
    {
        return description;
    }

    public void SetDescription(string value)
    {
        description = value;
    }

    public bool IsFlagged()
    {
        return flagged;
    }

    public void SetFlagged(bool value)
    {
        flagged = value;
    }
}
