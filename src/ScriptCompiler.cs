using System.CodeDom.Compiler;
using Microsoft.CSharp;

/// <summary>
/// Compiles scripts with the framework's C# code provider.
/// </summary>
internal class ScriptCompiler
{
	public CompilerResults CompileAssemblyFromFileBatch(CompilerParameters parameters, string[] files)
	{
		using (CSharpCodeProvider provider = new CSharpCodeProvider())
		{
			return provider.CompileAssemblyFromFile(parameters, files);
		}
	}
}
