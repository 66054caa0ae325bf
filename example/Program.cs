using System;
using System.Reflection;

/// <summary>
/// Does the host's part: runs each line of standard input as a command and hot-reloads the script
/// files named on the command line.
/// </summary>
public static class Program
{
	[Command("echo", "Gives back the text it is given")]
	static string Echo(string text) => text;

	public static void Main(string[] scripts)
	{
		ThreadMarshaller marshaller = new ThreadMarshaller();
		ScriptReloader reloader = new ScriptReloader(marshaller);
		if (scripts.Length > 0) reloader.AddWatcher(scripts);

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// File changes are queued on the marshaller and handled here, on the main thread.
			marshaller.ProcessQueueForInvoke();
			try
			{
				object result = CommandProcessor.Execute(line);
				if (result != null) Console.WriteLine(result);
			}
			catch (Exception e)
			{
				// A command's own error comes wrapped in the reflection call's exception.
				while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
				Console.WriteLine(e.Message);
			}
		}
	}
}
