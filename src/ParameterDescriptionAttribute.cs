/*
 * Describes one method parameter; HasDescription is false when the text is null, empty or only
 * whitespace.
 */
using System;

[AttributeUsage(AttributeTargets.Parameter)]
public sealed class ParameterDescriptionAttribute : Attribute
{
	public readonly string Description;
	public readonly bool HasDescription;

	public ParameterDescriptionAttribute(string description)
	{
		Description = description;
		HasDescription = !string.IsNullOrWhiteSpace(description);
	}
}
