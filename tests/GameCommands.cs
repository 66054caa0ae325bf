/*
 * Declares the commands the tests run: static methods, fields, a property and a delegate on
 * GameCommands, plus MonoBehaviour classes whose instance commands choose their targets by
 * MonoTarget. Each member covers one loading or parsing case, including members CommandProcessor
 * must leave out of its table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Commands declared the way a game declares them; CommandProcessor finds them in this assembly.
// Fields that only commands read are set and read through reflection.
#pragma warning disable CS0414
static class GameCommands
{
	[Command("greet")]
	[Command("say-hello")]
	static string Greet(string name, string greeting = "Hello") => $"{greeting}, {name}";

	[Command("describe")]
	static string Describe(string text, int count, float scale, bool flag) => $"{text}|{count}|{scale}|{flag}";

	[Command("scale", "Multiplies a value by a factor")]
	static float Scale([ParameterDescription("the value to scale")] float value, float factor = 2) => value * factor;

	/// <summary>
	/// Stream has no parser, so loading leaves this command out with a warning.
	/// </summary>
	[Command("unsupported-param")]
	static void Unsupported(System.IO.Stream stream) { }

	/// <summary>
	/// An alias containing a space is refused at load.
	/// </summary>
	[Command("bad alias")]
	static void BadAlias() { }

	/// <summary>
	/// Android is never the stub platform, so this command is left out.
	/// </summary>
	[Command("other-platform")]
	[CommandPlatform(Platforms.Android)]
	static void OtherPlatform() { }

	[Command("speed")]
	static float speed = 1;

	/// <summary>
	/// Being readonly, this field gives a reading command only.
	/// </summary>
	[Command("limit")]
	static readonly int limit = 5;

	[Command("volume")]
	static int Volume { get; set; }

	/// <summary>
	/// The delegate is invoked with the command's arguments: "doubler 4" gives 8.
	/// </summary>
	[Command("doubler")]
	static Func<int, int> doubler = x => x * 2;

	[Command("vectors")]
	static string Vectors(Vector2 a, Vector3 b, Vector4 c, Quaternion d, Color e) =>
		$"{a.x},{a.y} {b.x},{b.y},{b.z} {c.w} {d.w} {e.r},{e.g},{e.b},{e.a}";

	[Command("platform")]
	static Platforms Platform(Platforms platform) => platform;

	[Command("type-of")]
	static Type TypeOf(Type type) => type;

	[Command("find")]
	static GameObject Find(GameObject gameObject) => gameObject;

	[Command("find-target")]
	static RegistryTarget FindTarget(RegistryTarget target) => target;

	[Command("sum")]
	static int Sum(int[] values) { int total = 0; foreach (int value in values) total += value; return total; }

	[Command("collections")]
	static string Collections(List<Vector2> points, Stack<int> stack, Queue<string> queue, int[][] nested) =>
		$"{points[1].x} {stack.Peek()} {queue.Peek()} {nested[1][0]}";

	/// <summary>
	/// Generic commands take their type arguments in the line, as in value-of&lt;int&gt;.
	/// </summary>
	[Command("value-of")]
	static string ValueOf<T>(T value) => $"{typeof(T).Name}:{value}";

	[Command("pair")]
	static string Pair<TKey, TValue>(TKey key, TValue value) => $"{typeof(TKey).Name}={key},{typeof(TValue).Name}={value}";

	/// <summary>
	/// The constraints are checked before the call; string has no parameterless constructor and is
	/// refused.
	/// </summary>
	[Command("make")]
	static string Make<T>() where T : class, IComparable, new() => typeof(T).Name;
}

/// <summary>
/// No MonoTarget is given, so the command runs on the first SingleTarget found.
/// </summary>
class SingleTarget : MonoBehaviour
{
	[Command("single-name")]
	string Name() => name;
}

/// <summary>
/// No test creates this component, so its command always reports that no objects exist.
/// </summary>
class AbsentTarget : MonoBehaviour
{
	[Command("absent-name")]
	string Name() => name;
}

class AllTarget : MonoBehaviour
{
	[Command("all-names", MonoTarget.All)]
	string Name() => name;
}

class RegistryTarget : MonoBehaviour
{
	[Command("registry-names", MonoTarget.Registry)]
	string Name() => name;
}

class DelegateHolder : MonoBehaviour
{
	[Command("holder-describe")]
	Func<string, string> describe;

	public DelegateHolder()
	{
		// The lambda reads name when called, so it reports the name of the GameObject the holder
		// was added to.
		describe = text => $"{name}: {text}";
	}
}
