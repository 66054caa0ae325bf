using System;
using System.Reflection;

internal static class TypeUtility
{
	/// <summary>
	/// True when type is a constructed form of the generic definition, e.g. List&lt;int&gt; of List&lt;&gt;.
	/// </summary>
	public static bool OCFONDOPGDP(Type type, Type genericTypeDefinition) =>
		type.IsGenericType && type.GetGenericTypeDefinition() == genericTypeDefinition;

	/// <summary>
	/// True when the field holds a delegate.
	/// </summary>
	public static bool CLNADIIDJLH(FieldInfo field) => typeof(Delegate).IsAssignableFrom(field.FieldType);

	/// <summary>
	/// True when the field's delegate type can be invoked; plain Delegate and MulticastDelegate have no Invoke.
	/// </summary>
	public static bool MLIFKMFHCEE(FieldInfo field) => field.FieldType.GetMethod("Invoke") != null;
}
