/// <summary>
/// AssignFrom and Clone copy the stored reference and tag, not the object itself.
/// </summary>
internal sealed class ValueNode : ValueBase
{
	private object storedValue;

	public ValueNode()
		: base(4)
	{
	}

	public object GetValue()
	{
		return storedValue;
	}

	public void SetValue(object value)
	{
		storedValue = value;
	}

	public override object GetBoxedValue()
	{
		return GetValue();
	}

	public override void SetBoxedValue(object value)
	{
		SetValue(value);
	}

	public override ValueBase AssignFrom(ValueBase other)
	{
		SetTag(other.GetTag());
		SetValue(other.GetBoxedValue());
		return this;
	}

	public override ValueBase Clone()
	{
		ValueNode clone = new ValueNode();
		clone.SetValue(storedValue);
		clone.SetTag(GetTag());
		return clone;
	}
}
