/*
 * A ValueBase that holds an sbyte under kind 19. SetBoxedValue narrows boxed numbers with explicit
 * casts. AssignFrom first copies the source tag, then converts from the subclass that matches the
 * source's kind code. Clone copies the value and tag.
 */
using System;

internal sealed class SByteValueNode : ValueBase
{
	private sbyte sbyteValue;

	public SByteValueNode()
		: base(19)
	{
	}

	public sbyte GetSByteValue()
	{
		return sbyteValue;
	}

	public void SetSByteValue(sbyte value)
	{
		sbyteValue = value;
	}

	public override object GetBoxedValue()
	{
		return GetSByteValue();
	}

	public override void SetBoxedValue(object value)
	{
		// Unless the build checks for overflow, these casts keep only the low byte, so an int 200
		// becomes -56.
		if (value is byte)
		{
			SetSByteValue((sbyte)(byte)value);
			return;
		}
		if (value is short)
		{
			SetSByteValue((sbyte)(short)value);
			return;
		}
		if (value is int)
		{
			SetSByteValue((sbyte)(int)value);
			return;
		}
		if (value is long)
		{
			SetSByteValue((sbyte)(long)value);
			return;
		}
		if (value is ushort)
		{
			SetSByteValue((sbyte)(ushort)value);
			return;
		}
		if (value is uint)
		{
			SetSByteValue((sbyte)(uint)value);
			return;
		}
		if (value is ulong)
		{
			SetSByteValue((sbyte)(ulong)value);
			return;
		}
		if (value is float)
		{
			SetSByteValue((sbyte)(float)value);
			return;
		}
		if (value is double)
		{
			SetSByteValue((sbyte)(double)value);
			return;
		}
		// Other types go through Convert.ToSByte, which parses strings and throws
		// OverflowException when a value is out of range.
		SetSByteValue(Convert.ToSByte(value));
	}

	public override ValueBase Clone()
	{
		SByteValueNode copy = new SByteValueNode();
		copy.SetSByteValue(sbyteValue);
		copy.SetTag(GetTag());
		return copy;
	}

	public override ValueBase AssignFrom(ValueBase source)
	{
		SetTag(source.GetTag());
		// Any kind not listed below throws ArgumentOutOfRangeException.
		switch (source.GetKind())
		{
		case 5:
			// true becomes 1 and false becomes 0.
			SetSByteValue(Convert.ToSByte(((BooleanSetting)source).GetFlag()));
			break;
		case 19:
			SetSByteValue(((SByteValueNode)source).GetSByteValue());
			break;
		case 2:
			SetSByteValue(Convert.ToSByte(((EnumValueNode)source).GetEnum()));
			break;
		case 23:
			SetSByteValue((sbyte)((LongValue)source).GetValue());
			break;
		case 18:
			SetSByteValue((sbyte)((ShortDataValue)source).Value());
			break;
		case 12:
			SetSByteValue((sbyte)((UIntValue)source).GetValue());
			break;
		case 25:
			SetSByteValue((sbyte)((UInt16Value)source).GetValue());
			break;
		case 9:
			SetSByteValue((sbyte)((ByteValue)source).GetValue());
			break;
		case 6:
			SetSByteValue((sbyte)((LongValue2)source).GetValue());
			break;
		case 8:
			SetSByteValue((sbyte)((UnsignedLongValue)source).Value());
			break;
		case 4:
			// Unlike the casts, Convert.ToSByte throws on an out-of-range value instead of
			// wrapping.
			SetSByteValue(Convert.ToSByte(((ValueNode)source).GetValue()));
			break;
		case 11:
			// The value is narrowed to int first, then its low byte is kept, as with the other
			// casts.
			SetSByteValue((sbyte)(int)((IntPtrValue)source).GetValue());
			break;
		case 3:
			SetSByteValue((sbyte)((FloatItem)source).GetValue());
			break;
		case 14:
			// The cast truncates toward zero, so -3.9 becomes -3.
			SetSByteValue((sbyte)((DoubleValueNode)source).GetDoubleValue());
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}
}
