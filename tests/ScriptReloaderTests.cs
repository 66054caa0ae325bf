/*
 * Checks ScriptReloader with a temporary script file: AddWatcher compiles and instantiates it at
 * once, a later rewrite is picked up by the watcher, queued on the ThreadMarshaller and only
 * finished while the test pumps ProcessQueueForInvoke, and a compile error reaches Log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

public class ScriptReloaderTests
{
	/// <summary>
	/// Doubled braces are literal braces for string.Format; {0} becomes the text ToString returns.
	/// </summary>
	const string Script = "public class Script {{ public override string ToString() {{ return \"{0}\"; }} }}";

	[Fact]
	public void CompilesWatchedScriptsAndReloadsThemWhenChanged()
	{
		string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cs");
		File.WriteAllText(file, string.Format(Script, "first"));
		ThreadMarshaller marshaller = new ThreadMarshaller();
		ScriptReloader reloader = new ScriptReloader(marshaller);
		List<object> created = new List<object>(), handled = new List<object>();
		reloader.InstanceFactory = type => { object instance = Activator.CreateInstance(type); created.Add(instance); return instance; };
		reloader.ObjectHandler = handled.Add;
		StringWriter log = new StringWriter();
		reloader.Log = log;

		reloader.AddWatcher(new[] { file });
		// The first instance exists right after AddWatcher, before any pumping.
		Assert.Equal("first", Assert.Single(created).ToString());

		File.WriteAllText(file, string.Format(Script, "second"));
		Stopwatch waited = Stopwatch.StartNew();
		while (created.Count < 2 && waited.Elapsed < TimeSpan.FromSeconds(20)) marshaller.ProcessQueueForInvoke();
		Assert.Equal("second", created[created.Count - 1].ToString());
		// ObjectHandler was handed the first instance once the second was created.
		Assert.Equal("first", handled[0].ToString());

		File.WriteAllText(file, "public class Script {");
		waited.Restart();
		while (!log.ToString().Contains("error") && waited.Elapsed < TimeSpan.FromSeconds(20)) marshaller.ProcessQueueForInvoke();
		// The broken script's compiler error text, with its CS code, goes to Log.
		Assert.Contains("error CS", log.ToString());
		File.Delete(file);
	}
}
