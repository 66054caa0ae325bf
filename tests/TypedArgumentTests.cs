/*
 * Runs commands whose parameters need TypeFormatter's parsing: vectors, enums, type names, scene
 * lookups, arrays, nested collections and generic type arguments. Failure cases assert the
 * ArgumentException message naming the argument text and its type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TypedArgumentTests
{
	static object Run(string line) => CommandProcessor.Execute(line);

	/// <summary>
	/// IsType also asserts the unwrapped error is exactly an ArgumentException.
	/// </summary>
	static string Error(string line) => Assert.IsType<ArgumentException>(CommandProcessorTests.Failure(line)).Message;

	[Fact]
	public void ParsesEachKindOfParameter()
	{
		// Parentheses are optional ("3,4,5"), and a three-component Color gets alpha 1, the final
		// 1 in the output.
		Assert.Equal("1,2 3,4,5 9 1 0.5,0.25,1,1", Run("vectors (1, 2) 3,4,5 (6, 7, 8, 9) (0, 0, 0, 1) (0.5, 0.25, 1)"));
		Assert.Equal(Platforms.LinuxPlayer, Run("platform LinuxPlayer"));
		// Generic arguments nest, and an array can be one of them.
		Assert.Equal(typeof(Dictionary<string, int[]>), Run("type-of Dictionary<string, int[]>"));
		Assert.Equal(typeof(SingleTarget), Run("type-of SingleTarget"));
		Assert.Equal(typeof(List<Vector2>), Run("type-of System.Collections.Generic.List<UnityEngine.Vector2>"));

		GameObject player = new GameObject("player");
		RegistryTarget target = player.AddComponent<RegistryTarget>();
		Assert.Same(player, Run("find player"));
		Assert.Same(target, Run("find-target player"));

		Assert.Equal(6, Run("sum [1, 2, 3]"));
		// Empty brackets give an empty array, so the sum is 0.
		Assert.Equal(0, Run("sum []"));
		// The Stack filled from [2, 5] has 5 on top, and the nested arrays parse as int[][].
		Assert.Equal("3 5 a b 4", Run("collections [(1, 2), (3, 4)] [2, 5] [\"a b\", c] [[1], [4, 5]]"));
	}

	[Fact]
	public void MalformedArgumentsNameTheTextAndType()
	{
		// The message quotes the whole argument, not only the item x that failed.
		Assert.Equal("Cannot parse '[1, x]' as int[].", Error("sum [1, x]"));
		// Vector2 takes exactly two components, so three fail.
		Assert.Equal("Cannot parse '(1, 2, 3)' as Vector2.", Error("vectors (1, 2, 3) 3,4,5 (6, 7, 8, 9) (0, 0, 0, 1) (0.5, 0.25, 1)"));
		Assert.Equal("Cannot parse 'Mars' as Platforms.", Error("platform Mars"));
		Assert.Equal("Cannot parse 'nobody' as GameObject.", Error("find nobody"));
		Assert.Equal("Cannot parse 'Nope' as Type.", Error("type-of Nope"));
	}

	[Fact]
	public void RunsGenericCommandsWithTheGivenTypes()
	{
		Assert.Equal("Int32:5", Run("value-of<int> 5"));
		Assert.Equal("String=a,Single=1.5", Run("pair<string, float> a 1.5"));
		// Version meets class, IComparable and new().
		Assert.Equal("Version", Run("make<Version>"));
		Assert.Equal("Generic command 'pair' requires 2 generic parameters but was supplied with 1.", Error("pair<int> 1 2"));
		Assert.Equal("No type with the name 'Nope' could be found.", Error("value-of<Nope> 5"));
		// string has no parameterless constructor, so new() fails.
		Assert.Equal("Supplied generic parameters did not satisfy the generic constraints imposed by 'make'", Error("make<string>"));
		Assert.EndsWith("Generic constraints:\n   - T: class, IComparable, new()", CommandProcessor.Execute("man make").ToString());
	}
}
