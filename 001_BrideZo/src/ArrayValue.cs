/*
 * Wraps an Array as a value of kind 10, the kind passed to the base constructor, and moves it and
 * its tag between values. Clone and AssignFrom store the same Array reference and do not copy its
 * elements, so a change to an element shows through every copy.
 */
using System;

internal sealed class ArrayValue : ValueBase
{
    private Array items;

    public ArrayValue() : base(10)
    {
    }

    public Array GetItems()
    {
        return this.items;
    }

    public void SetItems(Array items)
    {
        this.items = items;
    }

    public override ValueBase Clone()
    {
        ArrayValue copy = new ArrayValue();
        copy.SetItems(this.items);
        copy.SetTag(base.GetTag());
        return copy;
    }

    public override ValueBase AssignFrom(ValueBase other)
    {
        base.SetTag(other.GetTag());
        // Kind 4 is read as a ValueNode whose boxed value is cast to Array, and kind 10 as another
        // ArrayValue. Any other kind throws after the tag has already been taken over.
        int kind = other.GetKind();
        if (kind != 4)
        {
            if (kind != 10)
            {
                throw new ArgumentOutOfRangeException();
            }
            this.SetItems(((ArrayValue)other).GetItems());
        }
        else
        {
            this.SetItems((Array)((ValueNode)other).GetValue());
        }
        return this;
    }

    public override object GetBoxedValue()
    {
        return this.GetItems();
    }

    public override void SetBoxedValue(object value)
    {
        this.SetItems((Array)value);
    }
}
