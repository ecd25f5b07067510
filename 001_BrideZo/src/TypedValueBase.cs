/*
 * Declares an abstract value holder that passes its kind to UnsupportedAccessorBase, leaves
 * reading, writing and compatibility checks to subclasses, and stores a Type.
 */
using System;

internal abstract class TypedValueBase : UnsupportedAccessorBase
{
	private Type valueType;

	public abstract object ReadValue();

	public abstract void WriteValue(object value);

	public abstract bool IsCompatible(TypedValueBase other);

	public TypedValueBase(int kind)
		: base(kind)
	{
	}

	public Type GetValueType()
	{
		return valueType;
	}

	public void SetValueType(Type type)
	{
		valueType = type;
	}
}
