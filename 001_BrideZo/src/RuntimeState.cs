/// <summary>
/// Mutable pair of an integer index and an active flag, read and written through plain getter and
/// setter methods.
/// </summary>
internal sealed class RuntimeState
{
    #region Fields

    private int _index;
    private bool _active;

    #endregion

    public RuntimeState()
    {
    }

    public int GetIndex()
    {
        return _index;
    }

    public void SetIndex(int value)
    {
        _index = value;
    }

    public bool IsActive()
    {
        return _active;
    }

    public void SetActive(bool value)
    {
        _active = value;
    }
}
