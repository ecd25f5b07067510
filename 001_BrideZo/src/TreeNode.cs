/// <summary>
/// Holds text, expansion and selection flags, headers and an index range.
/// </summary>
internal sealed class TreeNode : ByteSource
{
    private string text;
    private bool isExpanded;
    private bool isSelected;
    private RecordHeader2[] headers;
    private int startIndex = -1;
    private int endIndex = -1;
}
