using System;

internal static class ArrayUtility
{
	/// <summary>
	/// The length elements of array from start on.
	/// </summary>
	public static T[] GIDGALEPHIF<T>(T[] array, int start, int length)
	{
		T[] subArray = new T[length];
		Array.Copy(array, start, subArray, 0, length);
		return subArray;
	}
}
