using System;
using System.Reflection;
using System.Globalization;

/// <summary>
/// A generic wrapper of MethodInfo that should be derived from for main implementation.
/// </summary>
internal abstract class FieldBackedMethod : MethodInfo
{
    protected readonly System.Reflection.FieldInfo field;
    /// <summary>
    /// Set by the derived class; most MethodInfo members below report on the invoker's own method,
    /// not on the delegate stored in the field.
    /// </summary>
    protected Delegate invoker;
    /// <summary>
    /// Returned directly by GetParameters, so callers share this array rather than receiving a
    /// copy.
    /// </summary>
    protected ParameterInfo[] delegateParameters;

    /// <summary>
    /// Constructs a FieldBackedMethod via the supplied FieldInfo.
    /// </summary>
    /// <param name="field">The FieldInfo to wrap and represent.</param>
    public FieldBackedMethod(System.Reflection.FieldInfo field)
    {
        this.field = field;
    }

    /// <summary>
    /// Invokes the method held by the wrapped field with the remaining given parameters.
    /// </summary>
    /// <param name="obj">The object to invoke the delegate on.</param>
    /// <param name="invokeAttr">Is ignored.</param>
    /// <param name="binder">Is ignored.</param>
    /// <param name="parameters">The parameters to supply to the invoking delegate.</param>
    /// <param name="culture">The culture to invoke the method with, is ignored.</param>
    /// <returns>The result of the method's execution.</returns>
    public override object Invoke(object obj, BindingFlags invokeAttr, Binder binder, object[] parameters, CultureInfo culture)
    {
        // One extra leading slot carries either the FieldInfo (static) or the target object
        // (instance), with the caller's arguments shifted up by one.
        object[] newParameterList = new object[parameters.Length + 1];
        if (IsStatic)
        {
            newParameterList[0] = field;
        }
        else
        {
            newParameterList[0] = obj;
        }

        Array.Copy(parameters, 0, newParameterList, 1, parameters.Length);
        
        // Arguments are passed spread out, so this layout suits an invoker whose parameters follow
        // that order one by one.
        return invoker.DynamicInvoke(newParameterList);
    }

    /// <summary>
    /// Retrieves the parameters the method accepts.
    /// </summary>
    /// <returns>All the possible parameters of the method represented.</returns>
    public override ParameterInfo[] GetParameters()
    {
        return delegateParameters;
    }

    /// <summary>
    /// Retrieves the name of the represented FieldInfo.
    /// </summary>
    public override string Name
    {
        get
        {
            // Name, attributes and declaring type come from the field, so the command is listed
            // under the field's identity.
            return field.Name;
        }
    }

    /// <summary>
    /// Retrieves the type that declares the represented field.
    /// </summary>
    public override Type DeclaringType
    {
        get
        {
            return field.DeclaringType;
        }
    }

    /// <summary>
    /// Retrieves the type the represented field was reflected from.
    /// </summary>
    public override Type ReflectedType
    {
        get
        {
            return field.ReflectedType;
        }
    }

    /// <summary>
    /// Extracts the represented FieldInfo's custom attributes.
    /// </summary>
    /// <param name="inherit">Defines whether to inherit custom attributes.</param>
    /// <returns>A collection of all attributes the field has.</returns>
    public override object[] GetCustomAttributes(bool inherit)
    {
        return field.GetCustomAttributes(inherit);
    }

    /// <summary>
    /// Extracts the represented FieldInfo's custom attributes of the given type.
    /// </summary>
    /// <param name="attributeType">The type of attribute to extract.</param>
    /// <param name="inherit">Defines whether to inherit custom attributes.</param>
    /// <returns>A collection of all attributes the field has.</returns>
    public override object[] GetCustomAttributes(Type attributeType, bool inherit)
    {
        return field.GetCustomAttributes(attributeType, inherit);
    }

    /// <summary>
    /// The attributes associated with the wrapping field's method.
    /// </summary>
    public override MethodAttributes Attributes
    {
        get
        {
            // Attributes and handles describe the invoker's method, which may differ from the
            // field's static-ness and from the stored delegate's target.
            return invoker.Method.Attributes;
        }
    }

    /// <summary>
    /// Retrieves the method handle of the wrapped method.
    /// </summary>
    public override RuntimeMethodHandle MethodHandle
    {
        get
        {
            return invoker.Method.MethodHandle;
        }
    }

    /// <summary>
    /// Retrieves the return type custom attributes for the method handle.
    /// </summary>
    public override ICustomAttributeProvider ReturnTypeCustomAttributes
    {
        get
        {
            return invoker.Method.ReturnTypeCustomAttributes;
        }
    }

    /// <summary>
    /// Gets the base definition of the wrapped method.
    /// </summary>
    /// <returns>The base definition of the wrapped method.</returns>
    public override MethodInfo GetBaseDefinition()
    {
        return invoker.Method.GetBaseDefinition();
    }

    /// <summary>
    /// Gets the implentation flags of the wrapped method.
    /// </summary>
    /// <returns>The method's implementation flags.</returns>
    public override MethodImplAttributes GetMethodImplementationFlags()
    {
        return invoker.Method.GetMethodImplementationFlags();
    }

    /// <summary>
    /// Determines whether an instance of a specific attribute type is defined on the source method.
    /// </summary>
    /// <param name="attributeType">The type of attribute to search for.</param>
    /// <param name="inherit">Whether to search inherited methods.</param>
    /// <returns>True if the attribute was defined.</returns>
    public override bool IsDefined(Type attributeType, bool inherit)
    {
        // Reads the field, as GetCustomAttributes does.
        return field.IsDefined(attributeType, inherit);
    }
}
