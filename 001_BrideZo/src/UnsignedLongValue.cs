/*
 * Holds a ulong within the ValueBase family and converts into it from boxed objects and from other
 * ValueBase kinds. SetBoxedValue unboxes the exact numeric type before casting, AssignFrom copies
 * the tag and then picks the source's concrete type by its GetKind number, and Clone copies both
 * the number and the tag.
 */
using System;

internal sealed class UnsignedLongValue : ValueBase
{
    /// <summary>
    /// Passes 8 to the base, the same number that AssignFrom's switch maps to UnsignedLongValue.
    /// </summary>
    public UnsignedLongValue() : base(8) { }

    private ulong storedValue;

    public ulong Value()
    {
        return this.storedValue;
    }

    public void Value(ulong value)
    {
        this.storedValue = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override System.Object GetBoxedValue()
    {
        return this.Value();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override void SetBoxedValue(object value)
    {
        // Each boxed value is unboxed to its exact type before the cast, because casting the
        // object straight to ulong throws InvalidCastException. In the default unchecked context
        // an int of -1 becomes 18446744073709551615, and a double of 3.9 becomes 3.
        if (value is short)
        {
            this.Value((ulong)(short)value);
        }
        else if (value is int)
        {
            this.Value((ulong)(int)value);
        }
        else if (value is long)
        {
            this.Value((ulong)(long)value);
        }
        else if (value is float)
        {
            this.Value((ulong)(float)value);
        }
        else if (value is double)
        {
            this.Value((ulong)(double)value);
        }
        else
        {
            // Other types, such as uint, byte or string, go through Convert.ToUInt64: null gives
            // 0, negative numbers throw OverflowException and unparsable strings throw
            // FormatException.
            this.Value(System.Convert.ToUInt64(value));
        }
    }

    public override ValueBase Clone()
    {
        UnsignedLongValue copy = new UnsignedLongValue();
        copy.Value(this.storedValue);
        // The copy also carries the state passed through SetTag, not only the number.
        copy.SetTag(GetTag());
        return copy;
    }

    public override ValueBase AssignFrom(ValueBase source)
    {
        // The tag is copied before the kind switch, so an unsupported source still overwrites this
        // value's tag before the exception is thrown.
        this.SetTag(source.GetTag());
        switch (source.GetKind())
        {
            case 5:
                // The boolean flag becomes 1 or 0 through Convert.ToByte.
                this.Value(System.Convert.ToByte(((BooleanSetting)source).GetFlag()));
                break;
            case 23:
                this.Value((ulong)((LongValue)source).GetValue());
                break;
            case 18:
                this.Value((ulong)((ShortDataValue)source).Value());
                break;
            case 12:
                this.Value((ulong)((UIntValue)source).GetValue());
                break;
            case 19:
                this.Value((ulong)((SByteValueNode)source).GetSByteValue());
                break;
            case 25:
                this.Value((ulong)((UInt16Value)source).GetValue());
                break;
            case 9:
                this.Value((ulong)((ByteValue)source).GetValue());
                break;
            case 6:
                this.Value((ulong)((LongValue2)source).GetValue());
                break;
            case 8:
                this.Value(((UnsignedLongValue)source).Value());
                break;
            case 2:
                // These two kinds use Convert.ToUInt64 instead of a cast, so negative numeric
                // values throw OverflowException instead of wrapping.
                this.Value(System.Convert.ToUInt64(((EnumValueNode)source).GetEnum()));
                break;
            case 4:
                this.Value(System.Convert.ToUInt64(((ValueNode)source).GetValue()));
                break;
            case 11:
                // The native pointer value is widened to long first and then reinterpreted as
                // ulong.
                this.Value((ulong)(long)(IntPtr)((IntPtrValue)source).GetValue());
                break;
            case 17:
                this.Value((ulong)((NativeUIntSlot)source).GetNativeValue());
                break;
            case 3:
                this.Value((ulong)((FloatItem)source).GetValue());
                break;
            case 14:
                this.Value((ulong)((DoubleValueNode)source).GetDoubleValue());
                break;
            default:
                // Any kind number not listed above throws ArgumentOutOfRangeException.
                throw new System.ArgumentOutOfRangeException();
        }
        return this;
    }
}
