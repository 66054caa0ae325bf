internal static class TextLimiter
{
	/// <summary>
	/// Cuts the text to at most maxLength characters.
	/// </summary>
	public static string OMPDKDANINM(string text, int maxLength) =>
		text.Length > maxLength ? text.Substring(0, maxLength) : text;
}
