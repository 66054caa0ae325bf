using System.Reflection;

internal class StaticFieldAccessor : FieldBackedMethod
{
	public enum AccessMode
	{
		Read,
		Write
	}

	private readonly AccessMode accessMode;

	private static object ReadValue(FieldInfo field)
	{
		// The null target is what makes this a static-field read; instance fields would throw
		// instead.
		return field.GetValue(null);
	}

	private static void WriteValue(FieldInfo field, object value)
	{
		// Null target sets the static field; value must be assignable to the field's type.
		field.SetValue(null, value);
	}
}
