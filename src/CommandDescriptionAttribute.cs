/*
 * Gives a command member one description; HasDescription is false when the text is null, empty or
 * only whitespace.
 */
using System;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method, AllowMultiple = false)]
public sealed class CommandDescriptionAttribute : Attribute
{
	public readonly string Description;
	public readonly bool HasDescription;

	public CommandDescriptionAttribute(string description)
	{
		Description = description;
		HasDescription = !string.IsNullOrWhiteSpace(description);
	}
}
