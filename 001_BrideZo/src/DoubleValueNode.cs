/*
 * A ValueBase that holds a double under kind 14. Clone copies the value and tag into a new node.
 * AssignFrom takes the tag from any source, then casts the source to the subclass that matches its
 * GetKind() code and reads its number.
 */
using System;

internal sealed class DoubleValueNode : ValueBase
{
	private double doubleValue;

	public DoubleValueNode()
		: base(14)
	{
	}

	public double GetDoubleValue()
	{
		return doubleValue;
	}

	public void SetDoubleValue(double value)
	{
		doubleValue = value;
	}

	public override object GetBoxedValue()
	{
		return GetDoubleValue();
	}

	public override void SetBoxedValue(object value)
	{
		SetDoubleValue(Convert.ToDouble(value));
	}

	public override ValueBase Clone()
	{
		DoubleValueNode copy = new DoubleValueNode();
		copy.SetDoubleValue(doubleValue);
		// The clone also copies whatever GetTag() returns.
		copy.SetTag(GetTag());
		return copy;
	}

	public override ValueBase AssignFrom(ValueBase source)
	{
		SetTag(source.GetTag());
		// Each kind code must match the subclass it is cast to. Any other kind, such as 5 or 2,
		// throws ArgumentOutOfRangeException.
		switch (source.GetKind())
		{
		case 14:
			SetDoubleValue(((DoubleValueNode)source).GetDoubleValue());
			break;
		case 3:
			SetDoubleValue(((FloatItem)source).GetValue());
			break;
		case 23:
			SetDoubleValue(((LongValue)source).GetValue());
			break;
		case 18:
			SetDoubleValue(((ShortDataValue)source).Value());
			break;
		case 12:
			SetDoubleValue(((UIntValue)source).GetValue());
			break;
		case 6:
			SetDoubleValue(((LongValue2)source).GetValue());
			break;
		case 19:
			SetDoubleValue(((SByteValueNode)source).GetSByteValue());
			break;
		case 25:
			SetDoubleValue(((UInt16Value)source).GetValue());
			break;
		case 9:
			SetDoubleValue(((ByteValue)source).GetValue());
			break;
		case 8:
			// An unsigned long above 2^53 rounds to the nearest double.
			SetDoubleValue(((UnsignedLongValue)source).Value());
			break;
		case 4:
			SetDoubleValue((double)((ValueNode)source).GetValue());
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}
}
