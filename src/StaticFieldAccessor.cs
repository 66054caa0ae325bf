/*
 * Exposes a static field as a command that either returns the field's value or sets it, chosen
 * once by the mode given to the constructor.
 */
using System;
using System.Reflection;

internal class StaticFieldAccessor : FieldBackedMethod
{
	public enum AccessMode
	{
		Read,
		Write
	}

	private readonly AccessMode accessMode;

	public StaticFieldAccessor(FieldInfo field, AccessMode mode) : base(field)
	{
		accessMode = mode;
		if (accessMode == AccessMode.Read)
		{
			invoker = new Func<FieldInfo, object>(ReadValue);
			// Reading takes no user input, so no parameters are listed.
			delegateParameters = new ParameterInfo[0];
		}
		else
		{
			// WriteValue's own parameter takes an object, so the command shows it with the field's type.
			invoker = new Action<FieldInfo, object>(WriteValue);
			// Index 1 picks WriteValue's value parameter; index 0 is the FieldInfo.
			delegateParameters = new ParameterInfo[] { new RenamedParameterInfo(invoker.Method.GetParameters()[1], field.FieldType, "value") };
		}
	}

	private static object ReadValue(FieldInfo field)
	{
		// The null target works because the field is static.
		return field.GetValue(null);
	}

	private static void WriteValue(FieldInfo field, object value)
	{
		field.SetValue(null, value);
	}
}
