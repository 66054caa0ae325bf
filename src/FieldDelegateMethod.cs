using System;
using System.Reflection;
using System.Globalization;

/// <summary>
/// An implementation of MethodInfo wrapping a FieldInfo that holds a delegate.
/// </summary>
internal class FieldDelegateMethod : FieldBackedMethod
{
    /// <summary>
    /// Constructs a FieldDelegateMethod, given a FieldInfo that must be a subtype of Delegate.
    /// </summary>
    /// <param name="fieldInfo">The FieldInfo to wrap which must contain a field with a delegate instance.</param>
    public FieldDelegateMethod(FieldInfo fieldInfo) : base(fieldInfo)
    {
        // Assert that the field is a valid delegate
        if (!typeof(Delegate).IsAssignableFrom(fieldInfo.FieldType))
        {
            // Only fields whose type derives from Delegate can be treated as methods; anything
            // else is rejected before any state is built.
            throw new ArgumentException("Invalid delegate type.", "fieldInfo");
        }

        // The invoker's shape depends on static-ness, and Invoke later relies on that shape: two
        // parameters for static, three for instance.
        if (fieldInfo.IsStatic)
        {
            invoker = new Func<FieldInfo, object[], object>(StaticInvoker);
        }
        else
        {
            invoker = new Func<object, FieldInfo, object[], object>(InstanceInvoker);
        }

        // Parameters come from the delegate type's Invoke signature, so callers see the delegate's
        // arguments rather than the invoker's.
        delegateParameters = fieldInfo.FieldType.GetMethod("Invoke").GetParameters();
        for (int i = 0; i < delegateParameters.Length; i++)
        {
            // Delegate parameters are renamed positionally, e.g. a two-argument delegate is shown
            // as arg0 and arg1.
            delegateParameters[i] = new RenamedParameterInfo(delegateParameters[i], string.Format("arg{0}", i));
        }
    }

    /// <summary>
    /// The implementation of the MethodInfo Invoke method.
    /// </summary>
    /// <param name="obj">The object holding the field, ignored if the field is static.</param>
    /// <param name="invokeAttr">Is just ignored.</param>
    /// <param name="binder">Is just ignored.</param>
    /// <param name="parameters">The parameters to pass to the wrapped field's delegate instance.</param>
    /// <param name="culture">The culture to invoke the method with, is ignored.</param>
    /// <returns>The value of the wrapped field's delegate instance when invoked regardless of culture.</returns>
    public override object Invoke(object obj, BindingFlags invokeAttr, Binder binder, object[] parameters, CultureInfo culture)
    {
        // The slot count follows the invoker: 2 for static, 3 for instance, with field and
        // arguments always in the last two slots.
        object[] targetParams = new object[invoker.Method.GetParameters().Length];

        if (targetParams.Length < 2)
        {
            throw new Exception("FieldDelegateMethod's internal delegate must contain at least two paramaters.");
        }
        if (!IsStatic)
        {
            // For static fields slot 0 is already the FieldInfo slot, so the target object is only
            // placed for instance fields.
            targetParams[0] = obj;
        }

        // Copy stuff across
        targetParams[targetParams.Length - 2] = field;
        // The caller's argument array is passed as one object so it binds to the params array of
        // the invoker.
        targetParams[targetParams.Length - 1] = parameters;

        return invoker.DynamicInvoke(targetParams);
    }

    private static object StaticInvoker(FieldInfo fieldInfo, params object[] args)
    {
        // The delegate is read on every call, so reassigning the field takes effect on the next
        // invocation; a null value throws.
        Delegate target = (Delegate)fieldInfo.GetValue(null);
        if (target != null)
            return target.DynamicInvoke(args);
        throw new Exception("Delegate was invalid and could not be invoked.");
    }

    private object InstanceInvoker(object obj, FieldInfo fieldInfo, params object[] args)
    {
        // Reads the delegate from the given object; a null field value throws instead of invoking.
        Delegate target = (Delegate)fieldInfo.GetValue(obj);
        if (target != null)
            return target.DynamicInvoke(args);
        throw new Exception("Delegate was invalid and could not be invoked.");
    }
}
