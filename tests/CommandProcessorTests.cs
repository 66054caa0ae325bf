/*
 * Exercises CommandProcessor end to end through Execute, Search and Reload, using the commands
 * declared in GameCommands and the stub scene. Parallel test runs are switched off because the
 * command table and the scene list are static and shared by every test class, so GameObjects made
 * in one test stay visible to later ones. Failure unwraps reflection exceptions so assertions
 * compare the command's own message, and the other helpers build on it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using QFSW.QC;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CommandProcessorTests
{
	/// <summary>
	/// The ?. keeps a null result, as from a void command or a setter, as null instead of throwing.
	/// </summary>
	static string Run(string line) => CommandProcessor.Execute(line)?.ToString();

	// Errors inside a command come wrapped in the reflection call's TargetInvocationException.
	internal static Exception Failure(string line)
	{
		Exception error = Assert.ThrowsAny<Exception>(() => CommandProcessor.Execute(line));
		while (error is TargetInvocationException) error = error.InnerException;
		return error;
	}

	static string Error(string line) => Failure(line).Message;

	[Fact]
	public void LoadsMembersAndLeavesOutUnusableOnesWithAWarning()
	{
		// The stub's Debug.LogWarning writes to Console.Error, so swapping it captures the load
		// warnings; the finally restores it so a failing reload does not leave later tests writing
		// into this StringWriter.
		TextWriter standardError = Console.Error;
		StringWriter warnings = new StringWriter();
		Console.SetError(warnings);
		try
		{
			// forceReload makes the load happen again even if an earlier test already built the
			// table, so the warnings are emitted inside this capture.
			CommandProcessor.Reload(forceReload: true);
		}
		finally
		{
			Console.SetError(standardError);
		}

		Assert.Equal("Hello, Ann", Run("greet Ann"));
		// Both Command attributes on Greet register, and a second argument fills the optional
		// greeting parameter.
		Assert.Equal("Hi, Bob", Run("say-hello Bob Hi"));
		Assert.Contains("'unsupported-param stream' to the table as it is not supported", warnings.ToString());
		Assert.Contains("'bad alias' to the table as it is invalid", warnings.ToString());
		// The alias with a space is refused at load, so the line is read as command "bad" with an
		// argument, which is not found.
		Assert.Equal("Command 'bad' could not be found.", Error("bad alias"));
		// The member is limited to Android, and the stub platform is only ever WindowsPlayer or
		// LinuxPlayer.
		Assert.Equal("Command 'other-platform' could not be found.", Error("other-platform"));
		Assert.Equal("Command 'unsupported-param' could not be found.", Error("unsupported-param x"));
	}

	[Fact]
	public void RunsTypedCommandLinesAndRejectsBadOnes()
	{
		// The quoted text stays one argument, and the three other words are parsed as int, float
		// and bool.
		Assert.Equal("a b|3|1.5|True", Run("describe \"a b\" 3 1.5 true"));
		Assert.Equal("Cannot parse an empty string.", Error("   "));
		Assert.Equal("Command 'nothing' could not be found.", Error("nothing"));
		// Overloads are matched by argument count; describe only takes four.
		Assert.Equal("No overload of 'describe' with 1 parameters could be found.", Error("describe x"));
		Assert.Equal("Command 'greet' is not a generic command and cannot be invoked as such.", Error("greet<int> Ann"));
	}

	[Fact]
	public void RunsInstanceCommandsOnSceneObjects()
	{
		new GameObject("first").AddComponent<SingleTarget>();
		new GameObject("second").AddComponent<SingleTarget>();
		// A single-target command runs on the first object found, and "first" was created before
		// "second".
		Assert.Equal("first", Run("single-name"));
		Assert.Contains("No objects of type AbsentTarget", Error("absent-name"));

		new GameObject("b").AddComponent<AllTarget>();
		new GameObject("a").AddComponent<AllTarget>();
		// With MonoTarget.All the result maps each object to its own return value; the objects
		// were created as b then a, yet come back as a, b.
		var all = (Dictionary<UnityEngine.Object, object>)CommandProcessor.Execute("all-names");
		Assert.Equal(new object[] { "a", "b" }, all.Values);
		Assert.Equal(new[] { "a", "b" }, all.Keys.Select(key => key.name));
	}

	[Fact]
	public void RunsRegistryCommandsOnRegisteredObjects()
	{
		// Before anything is registered, the error points to QuantumRegistry.Register.
		Assert.Contains("QFSW.QC.QuantumRegistry.Register", Error("registry-names"));
		QuantumRegistry.Register(new GameObject("one").AddComponent<RegistryTarget>());
		// With one registered object the plain result comes back; with two, the dictionary of
		// results.
		Assert.Equal("one", Run("registry-names"));
		QuantumRegistry.Register(new GameObject("two").AddComponent<RegistryTarget>());
		var all = (Dictionary<UnityEngine.Object, object>)CommandProcessor.Execute("registry-names");
		Assert.Equal(new object[] { "one", "two" }, all.Values);
	}

	[Fact]
	public void ReadsAndWritesFieldsAndProperties()
	{
		// A field command with an argument sets the field and returns null; without one it returns
		// the value.
		Assert.Null(CommandProcessor.Execute("speed 2.5"));
		Assert.Equal(2.5f, CommandProcessor.Execute("speed"));
		Assert.Equal(5, CommandProcessor.Execute("limit"));
		// A readonly field gives only the reading overload.
		Assert.Equal("No overload of 'limit' with 1 parameters could be found.", Error("limit 3"));
		Run("volume 7");
		Assert.Equal(7, CommandProcessor.Execute("volume"));
		Assert.Equal(8, CommandProcessor.Execute("doubler 4"));
		// The found command's Method carries CommandAttribute even though the attribute sits on a
		// delegate field.
		Assert.True(CommandProcessor.Search("doubler")[0].Method.IsDefined(typeof(CommandAttribute), false));
		new GameObject("holder").AddComponent<DelegateHolder>();
		// The instance delegate runs on the scene object, so its output starts with that object's
		// name.
		Assert.Equal("holder: hi", Run("holder-describe hi"));
	}

	[Fact]
	public void BuiltInCommandsDescribeTheTable()
	{
		Assert.StartsWith("Welcome to", Run("help"));
		Assert.StartsWith("To use the man command", Run("man"));
		Assert.Equal(Run("man scale"), Run("manual scale"));
		// The manual lists one signature per count of optional parameters, then types, the
		// description, and descriptions only for parameters that have one.
		Assert.Equal(
			"Generated user manual for scale\nAvailable command signatures:\n   - scale value\n   - scale value factor" +
			"\nParameter info:\n   - value: float\n   - factor: float" +
			"\n\nCommand description:\nMultiplies a value by a factor" +
			"\n\nParameter descriptions:\n - value: the value to scale", Run("man scale"));
		Assert.Equal("No command with the name nothing was found.", Error("man nothing"));

		// Skip(1) drops the heading line; Distinct checks that each name is listed once even
		// though greet and others have several entries.
		string[] listed = Run("all-commands").Split('\n').Skip(1).ToArray();
		Assert.Equal(listed, Run("commands").Split('\n').Skip(1));
		Assert.Equal(listed.Distinct(), listed);
		Assert.Contains("   - greet", listed);
		// command-count equals the number of entries an empty search returns.
		Assert.Equal(CommandProcessor.Search("").Length, CommandProcessor.Execute("command-count"));
	}

	[Fact]
	public void SearchesByPrefixOrSubstring()
	{
		string[] Names(CommandMethod[] found) => found.Select(command => command.Name).ToArray();
		CommandProcessor.Reload();

		// Overloads are included by default, so man and manual each appear twice.
		Assert.Equal(new[] { "man", "man", "manual", "manual" }, Names(CommandProcessor.Search("man")));
		Assert.Equal(new[] { "man", "manual" }, Names(CommandProcessor.Search("man", includeOverloads: false)));
		Assert.Empty(CommandProcessor.Search("MAN"));
		Assert.Equal(new[] { "man", "manual" }, Names(CommandProcessor.Search("MAN", caseSensitive: false, includeOverloads: false)));
		// Fuzzy search also finds all-commands, which contains the text, listed after the two
		// names that start with it.
		Assert.Equal(new[] { "commands", "command-count", "all-commands" }, Names(CommandProcessor.Search("command", fuzzy: true)));
		Assert.Equal(new[] { "say-hello" }, Names(CommandProcessor.Search("HELLO", fuzzy: true, caseSensitive: false, includeOverloads: false)));

		// A search during a reload on another thread waits for the whole table.
		int count = CommandProcessor.Search("").Length;
		CommandProcessor.Reload(threaded: true, forceReload: true);
		// SpinUntil gives up after 1000 ms and its result is ignored, so the count comparison runs
		// whether or not the load was seen in progress.
		System.Threading.SpinWait.SpinUntil(() => CommandProcessor.IsLoading, 1000);
		Assert.Equal(count, CommandProcessor.Search("").Length);
	}
}
