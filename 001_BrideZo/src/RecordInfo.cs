/// <summary>
/// A plain data record with a string Id and two integers behind get/set pairs with no checks; a new
/// instance has a null Id and zeros.
/// </summary>
public sealed class RecordInfo {
    private string myId;
    private int myFirstValue;
    private int mySecondValue;
    public RecordInfo() { }
    public string Id {
        get { return myId; }
        set { myId = value; }
    }
    public int GetFirstValue() {
        return myFirstValue;
    }
    public void SetFirstValue(int cValue) {
        myFirstValue = cValue;
    }
    public int GetSecondValue() {
        return mySecondValue;
    }
    public void SetSecondValue(int cValue) {
        mySecondValue = cValue;
    }
}
