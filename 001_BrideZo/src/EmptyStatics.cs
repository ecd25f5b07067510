/// <summary>
/// Static class with no members, so it holds and does nothing.
/// </summary>
public static class EmptyStatics
{
}
