/*
 * Limits a command member to one Platforms value; only one may be applied per member.
 */
using System;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method, AllowMultiple = false)]
public sealed class CommandPlatformAttribute : Attribute
{
	public readonly Platforms Platform;

	public CommandPlatformAttribute(Platforms platform)
	{
		Platform = platform;
	}
}
