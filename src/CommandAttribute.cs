/*
 * Marks a field, property or method as a console command, carrying an alias, an optional
 * description, a Platforms value and a MonoTarget, and a member may carry several. Every
 * constructor ends in the main one, which defaults the alias to the calling member's name and
 * checks it against the banned characters. A banned character logs an error and clears IsValid.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method, AllowMultiple = true)]
public sealed class CommandAttribute : Attribute
{
	public readonly string Alias;
	public readonly string Description;
	public readonly Platforms Platform;
	public readonly MonoTarget Target;
	public readonly bool IsValid;

	/// <summary>
	/// Space and both parentheses are banned.
	/// </summary>
	private static readonly char[] invalidChars = { ' ', '(', ')'};

    //Constructors

    public CommandAttribute(string aliasOverride, string description, MonoTarget target, Platforms platform = Platforms.AllPlatforms) : this(aliasOverride, description, platform, target) { }

	/// <summary>
	/// CallerMemberName supplies the member's own name when no alias is given, so [Command] alone
	/// uses it as the alias.
	/// </summary>
	public CommandAttribute([CallerMemberName] string aliasOverride = null, Platforms platform = Platforms.AllPlatforms, MonoTarget target = MonoTarget.Single)
	{
		IsValid = true;
		Alias = aliasOverride;
		Target = target;
		Platform = platform;

		//Checking if the alias is valid
		for (int i = 0; i < invalidChars.Length; i++)
		{ 
			// Each banned character found logs its own error, and IsValid, once cleared, stays
			// false.
			if (Alias.Contains(invalidChars[i]))
			{
				string warning = $"Development Processor Error: Command with alias '{Alias}' contains the char '{invalidChars[i]}' which is banned. Unexpected behaviour may occurr.";
				Debug.LogError(warning);
				IsValid = false;
			}
		}
	}


    //Overload constructors
    #region Overloads
    public CommandAttribute(string aliasOverride, string description, Platforms platform = Platforms.AllPlatforms, MonoTarget target = MonoTarget.Single) : this(aliasOverride, platform, target)
	{
		// Set after the chained constructor has already validated the alias.
		Description = description;
	}

	public CommandAttribute(string aliasOverride, MonoTarget target, Platforms platform = Platforms.AllPlatforms) : this(aliasOverride, platform, target) { }
    #endregion
}
