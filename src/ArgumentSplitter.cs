using System;
using System.Collections.Generic;
using System.Linq;

internal static class ArgumentSplitter
{
	public static string[] JGAOOAJBBNO(string text, char separator, char opener, char closer) =>
		JGAOOAJBBNO(text, separator, new[] { opener }, new[] { closer });

	/// <summary>
	/// Splits at each separator outside every bracket or quote pair, trimming the parts and dropping
	/// empty ones; a text wholly wrapped in one pair is unwrapped first, so "&lt;int, float&gt;" gives
	/// "int" and "float".
	/// </summary>
	public static string[] JGAOOAJBBNO(string text, char separator, char[] openers, char[] closers)
	{
		text = text.Trim();
		if (IsWrapped(text, openers, closers)) text = text.Substring(1, text.Length - 2);

		List<string> parts = new List<string>();
		Stack<char> expectedClosers = new Stack<char>();
		int partStart = 0;
		for (int i = 0; i <= text.Length; i++)
		{
			if (i == text.Length || (text[i] == separator && expectedClosers.Count == 0))
			{
				string part = text.Substring(partStart, i - partStart).Trim();
				if (part.Length > 0) parts.Add(part);
				partStart = i + 1;
			}
			else Track(text[i], expectedClosers, openers, closers);
		}

		return parts.ToArray();
	}

	private static bool IsWrapped(string text, char[] openers, char[] closers)
	{
		if (text.Length < 2 || !openers.Contains(text[0])) return false;

		// The pair opened by the first character must stay open until the last one closes it.
		Stack<char> expectedClosers = new Stack<char>();
		for (int i = 0; i < text.Length - 1; i++)
		{
			Track(text[i], expectedClosers, openers, closers);
			if (expectedClosers.Count == 0) return false;
		}

		return expectedClosers.Count == 1 && expectedClosers.Peek() == text[text.Length - 1];
	}

	private static void Track(char c, Stack<char> expectedClosers, char[] openers, char[] closers)
	{
		if (expectedClosers.Count > 0 && expectedClosers.Peek() == c) expectedClosers.Pop();
		// Inside quotes (a closer that is also an opener) brackets are plain text.
		else if (expectedClosers.Count > 0 && openers.Contains(expectedClosers.Peek())) return;
		else if (openers.Contains(c)) expectedClosers.Push(closers[Array.IndexOf(openers, c)]);
	}
}
