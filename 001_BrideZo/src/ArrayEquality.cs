/// <summary>
/// Reports whether two int arrays match: the same reference, including both null, is equal, while
/// exactly one null, a different length or any differing element is not.
/// </summary>
internal static class ArrayEquality
{
	public static bool AreArraysEqual(int[] first, int[] second)
	{
		if (first == second)
		{
			return true;
		}
		if (first == null || second == null)
		{
			return false;
		}
		if (first.Length != second.Length)
		{
			return false;
		}
		for (int i = 0; i < first.Length; i++)
		{
			if (first[i] != second[i])
			{
				return false;
			}
		}
		return true;
	}
}
