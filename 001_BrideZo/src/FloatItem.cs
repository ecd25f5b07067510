/*
 * Holds a float value node with kind 3 in the ValueBase family. AssignFrom copies the tag from
 * another node, then converts that node's value to float according to its kind code. The code
 * casts the source node to the matching concrete type, so a mismatch between kind code and type
 * throws. Clone produces an independent copy carrying the same value and tag.
 */
using System;

internal sealed class FloatItem : ValueBase
{
    #region Private Fields

    private float singleValue;

    #endregion Private Fields

    #region Public Constructors

    public FloatItem() : base(3)
    {
    }

    #endregion Public Constructors

    #region Public Methods

    public float GetValue()
    {
        return singleValue;
    }

    public void SetValue(float value)
    {
        singleValue = value;
    }

    #endregion Public Methods

    #region Accessors

    [System.Runtime.CompilerServices.SpecialName]
    public override object GetBoxedValue()
    {
        return GetValue();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override void SetBoxedValue(object value)
    {
        // Convert.ToSingle accepts any convertible input, strings included, which are parsed with
        // the current culture.
        SetValue(System.Convert.ToSingle(value));
    }

    #endregion Accessors

    #region Other

    /// <summary>
    /// Copies both the value and the tag, so the clone compares like the original.
    /// </summary>
    public override ValueBase Clone()
    {
        FloatItem floatItem = new FloatItem();
        floatItem.SetValue(singleValue);
        floatItem.SetTag(GetTag());
        return floatItem;
    }

    /// <summary>
    /// The tag is copied before the switch, so an unsupported kind throws
    /// ArgumentOutOfRangeException after the tag has already changed.
    /// </summary>
    public override ValueBase AssignFrom(ValueBase other)
    {
        SetTag(other.GetTag());
        switch (other.GetKind())
        {
            case 3:
                singleValue = ((FloatItem)other).GetValue();
                break;
            case 23:
                // Converting to float can lose precision for large 64-bit integers and for doubles.
                singleValue = ((LongValue)other).GetValue();
                break;
            case 18:
                singleValue = ((ShortDataValue)other).Value();
                break;
            case 12:
                singleValue = ((UIntValue)other).GetValue();
                break;
            case 6:
                singleValue = ((LongValue2)other).GetValue();
                break;
            case 19:
                singleValue = ((SByteValueNode)other).GetSByteValue();
                break;
            case 25:
                singleValue = ((UInt16Value)other).GetValue();
                break;
            case 9:
                singleValue = ((ByteValue)other).GetValue();
                break;
            case 8:
                singleValue = ((UnsignedLongValue)other).Value();
                break;
            case 14:
                // Doubles outside the float range become infinity instead of throwing.
                singleValue = (float)((DoubleValueNode)other).GetDoubleValue();
                break;
            case 2:
                // The enum is converted to a float through its underlying number.
                singleValue = Convert.ToSingle(((EnumValueNode)other).GetEnum());
                break;
            case 4:
                singleValue = (float)((ValueNode)other).GetValue();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        return this;
    }

    #endregion Other
}
