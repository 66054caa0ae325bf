/*
 * Presents an existing reflection parameter under a new name and, optionally, a different type,
 * forwarding every other overridden member to the wrapped parameter. Only Name and ParameterType
 * come from the wrapper's own fields; attributes, defaults, position, modifiers, token and owning
 * member are read from the base.
 */
using System.Collections.Generic;
using System.Reflection;
using System;

internal class RenamedParameterInfo : ParameterInfo
{
    private readonly ParameterInfo _baseParameter;
    /// <summary>
    /// Returned by ParameterType in place of the base parameter's type.
    /// </summary>
    private readonly Type _parameterType;
    private readonly string _name;

    public override string Name => _name;

    /// <summary>
    /// The owning member stays the base's, so the wrapper still reports the original method or
    /// constructor.
    /// </summary>
    public override MemberInfo Member => _baseParameter.Member;

    public override int GetHashCode() => _baseParameter.GetHashCode();

    public override ParameterAttributes Attributes => _baseParameter.Attributes;

    public override Type[] GetRequiredCustomModifiers() => _baseParameter.GetRequiredCustomModifiers();

    /// <summary>
    /// Text comes from the wrapped parameter, so it reflects neither _name nor _parameterType.
    /// </summary>
    public override string ToString() => _baseParameter.ToString();

    public override bool Equals(object obj) => _baseParameter.Equals(obj);

    public override IEnumerable<CustomAttributeData> CustomAttributes => _baseParameter.CustomAttributes;

    /// <summary>
    /// Forwarded, so the wrapper keeps the original slot in the argument list.
    /// </summary>
    public override int Position => _baseParameter.Position;

    public override object RawDefaultValue => _baseParameter.RawDefaultValue;

    public override object DefaultValue => _baseParameter.DefaultValue;

    /// <summary>
    /// Reuses the base parameter's own type, so only the name changes.
    /// </summary>
    public RenamedParameterInfo(ParameterInfo baseParameter, string name) :
        this(baseParameter, baseParameter.ParameterType, name) { }

    public RenamedParameterInfo(ParameterInfo baseParameter, Type parameterType, string name)
    {
        _parameterType = parameterType;
        _name = name;
        _baseParameter = baseParameter;
    }

    public override Type ParameterType => _parameterType;

    public override object[] GetCustomAttributes(bool inherit) => _baseParameter.GetCustomAttributes(inherit);

    public override Type[] GetOptionalCustomModifiers() => _baseParameter.GetOptionalCustomModifiers();

    public override bool HasDefaultValue => _baseParameter.HasDefaultValue;

    public override int MetadataToken => _baseParameter.MetadataToken;

    public override IList<CustomAttributeData> GetCustomAttributesData() => _baseParameter.GetCustomAttributesData();

    public override bool IsDefined(Type attributeType, bool inherit) => _baseParameter.IsDefined(attributeType, inherit);

    public override object[] GetCustomAttributes(Type attributeType, bool inherit) => _baseParameter.GetCustomAttributes(attributeType, inherit);
}
