/*
 * Converts between Type objects and C#-style type names, and parses command-line argument text
 * into typed values. OHBMOCNNHDP builds names recursively through array element types and generic
 * arguments; CGDEJBHPGHC goes the other way, trying keywords, then a "[]" suffix, then generic
 * arguments split with ArgumentSplitter, and finally a search of the loaded assemblies.
 * PCHLDNFGDMC wraps Parse, which picks a conversion by target type and recurses for collection
 * elements, so a failure at any depth surfaces as one ArgumentException naming the whole argument
 * text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

internal static class TypeFormatter
{
	/// <summary>
	/// Both lookups use this table: Type to keyword when naming, and a linear search by keyword
	/// when resolving names.
	/// </summary>
	private static readonly Dictionary<Type, string> keywords = new Dictionary<Type, string>
	{
		{ typeof(int), "int" }, { typeof(float), "float" }, { typeof(decimal), "decimal" }, { typeof(double), "double" },
		{ typeof(string), "string" }, { typeof(bool), "bool" }, { typeof(byte), "byte" }, { typeof(sbyte), "sbyte" },
		{ typeof(uint), "uint" }, { typeof(short), "short" }, { typeof(ushort), "ushort" }, { typeof(long), "long" },
		{ typeof(ulong), "ulong" }, { typeof(char), "char" }, { typeof(object), "object" }, { typeof(void), "void" }
	};

	/// <summary>
	/// Opener and closer at the same index form a pair; the quote appears in both lists, so quoted
	/// text is matched as one unit.
	/// </summary>
	private static readonly char[] openers = "<({[\"".ToCharArray();
	private static readonly char[] closers = ">)}]\"".ToCharArray();

	/// <summary>
	/// A readable name for the type: int, int[], List&lt;int&gt;, or a generic parameter's own name.
	/// </summary>
	public static string OHBMOCNNHDP(Type type)
	{
		if (keywords.TryGetValue(type, out string keyword)) return keyword;
		// The rank sets the comma count: int[,] has rank 2 and gives "int[,]"; a jagged int[][]
		// recurses into its element type and gives "int[][]".
		if (type.IsArray) return $"{OHBMOCNNHDP(type.GetElementType())}[{new string(',', type.GetArrayRank() - 1)}]";
		// The arity suffix is cut from the name, so Dictionary`2 with string and int[] gives
		// "Dictionary<string, int[]>".
		if (type.IsGenericType) return $"{type.Name.Split('`')[0]}<{string.Join(", ", type.GetGenericArguments().Select(OHBMOCNNHDP))}>";
		return type.Name;
	}

	/// <summary>
	/// Finds a type by a C# keyword, an array or generic name such as List&lt;int&gt;, or the name or full
	/// name of a type in the loaded assemblies.
	/// </summary>
	public static Type CGDEJBHPGHC(string name)
	{
		name = name.Trim();
		// A name that matches no keyword gives the default pair, whose Key is null, so resolution
		// falls through.
		Type type = keywords.FirstOrDefault(pair => pair.Value == name).Key;
		if (type != null) return type;
		// Each call peels one "[]", so "int[][]" resolves through int[] to int; "int[,]" is not
		// peeled here.
		if (name.EndsWith("[]")) return CGDEJBHPGHC(name.Substring(0, name.Length - 2)).MakeArrayType();

		// Only the first '<' splits: "Dictionary<string, int[]>" gives "Dictionary" and "string,
		// int[]>".
		string[] genericSplit = name.Split(new[] { '<' }, 2);
		if (genericSplit.Length > 1)
		{
			// Putting the '<' back makes the text fully wrapped, so the splitter unwraps it and
			// splits only top-level commas; the argument count then builds the lookup name
			// "Dictionary`2".
			Type[] genericArguments = ArgumentSplitter.JGAOOAJBBNO($"<{genericSplit[1]}", ',', '<', '>').Select(CGDEJBHPGHC).ToArray();
			type = FindType($"{genericSplit[0]}`{genericArguments.Length}")?.MakeGenericType(genericArguments);
		}
		else type = FindType(name);

		return type ?? throw new ArgumentException($"No type with the name '{name}' could be found.");
	}

	private static Type FindType(string name)
	{
		foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			// The full name is tried first, then the simple name; the first assembly with either
			// match wins, which is how "SingleTarget" resolves without a namespace.
			Type type = assembly.GetType(name) ?? assembly.GetTypes().FirstOrDefault(candidate => candidate.Name == name);
			if (type != null) return type;
		}

		return null;
	}

	/// <summary>
	/// Turns one command line argument into a value of the given type; text that does not parse gives an
	/// ArgumentException naming the text and the type.
	/// </summary>
	public static object PCHLDNFGDMC(Type type, string text)
	{
		try
		{
			// The text is trimmed for parsing, but the error message quotes it as it was given;
			// the original error stays as the inner exception.
			return Parse(type, text.Trim());
		}
		catch (Exception e)
		{
			throw new ArgumentException($"Cannot parse '{text}' as {OHBMOCNNHDP(type)}.", e);
		}
	}

	private static object Parse(Type type, string text)
	{
		// Quotes are stripped only when the text is longer than one character and both ends are
		// quotes, so "\"a b\"" gives a b.
		if (type == typeof(string)) return text.Length > 1 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring(1, text.Length - 2) : text;
		if (type.IsEnum) return Enum.Parse(type, text);
		// The invariant culture keeps "1.5" parsing the same under every locale; bool and char are
		// primitive, so they are converted here too.
		if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		if (type == typeof(Type)) return CGDEJBHPGHC(text);
		if (type == typeof(GameObject)) return GameObject.Find(text) ?? throw new ArgumentException($"No GameObject named '{text}' was found.");
		if (typeof(Component).IsAssignableFrom(type)) return GameObject.Find(text)?.GetComponent(type) ?? throw new ArgumentException($"No {type.Name} on a GameObject named '{text}' was found.");

		if (type == typeof(Vector2)) { float[] c = ParseFloats(text, 2, 2); return new Vector2(c[0], c[1]); }
		if (type == typeof(Vector3)) { float[] c = ParseFloats(text, 3, 3); return new Vector3(c[0], c[1], c[2]); }
		if (type == typeof(Vector4)) { float[] c = ParseFloats(text, 4, 4); return new Vector4(c[0], c[1], c[2], c[3]); }
		if (type == typeof(Quaternion)) { float[] c = ParseFloats(text, 4, 4); return new Quaternion(c[0], c[1], c[2], c[3]); }
		// Three or four components are accepted; with three, alpha is 1, so "(0.5, 0.25, 1)" gives
		// alpha 1.
		if (type == typeof(Color)) { float[] c = ParseFloats(text, 3, 4); return new Color(c[0], c[1], c[2], c.Length > 3 ? c[3] : 1); }

		if (type.IsArray || type.IsGenericType)
		{
			// Arrays are filled directly; List<>, Stack<> and Queue<> are built from the array in order.
			Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
			// Splitting with every pair keeps "(1, 2)" or "\"a b\"" intact inside "[(1, 2), (3,
			// 4)]"; the outer brackets are unwrapped by the splitter, and "[]" gives no items and
			// an empty array.
			string[] items = ArgumentSplitter.JGAOOAJBBNO(text, ',', openers, closers);
			Array values = Array.CreateInstance(elementType, items.Length);
			for (int i = 0; i < items.Length; i++) values.SetValue(Parse(elementType, items[i]), i);
			// A non-array collection gets the typed array as its constructor argument; a Stack
			// built from [2, 5] pushes in order, so 5 ends up on top.
			return type.IsArray ? values : Activator.CreateInstance(type, new object[] { values });
		}

		throw new ArgumentException($"Parameters of type {OHBMOCNNHDP(type)} are not supported.");
	}

	private static float[] ParseFloats(string text, int minCount, int maxCount)
	{
		// Parentheses are optional, because the splitter unwraps them only when present: "3,4,5"
		// and "(3, 4, 5)" give the same floats.
		float[] values = ArgumentSplitter.JGAOOAJBBNO(text, ',', '(', ')').Select(part => float.Parse(part, CultureInfo.InvariantCulture)).ToArray();
		if (values.Length < minCount || values.Length > maxCount) throw new FormatException($"Expected {minCount} to {maxCount} components.");
		return values;
	}
}
