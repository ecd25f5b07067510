/*
 * Holds a UIntPtr as a ValueBase of kind 17 and converts other numeric holders into it. AssignFrom
 * switches on the source's kind, casts the source to the matching holder class and converts its
 * value to UIntPtr.
 */
using System;

internal sealed class NativeUIntSlot : ValueBase {
	 private UIntPtr mNativeValue;
    /// <summary>
    /// Type code 17 identifies this slot. AssignFrom picks a conversion by the source's code.
    /// </summary>
    public NativeUIntSlot() : base(17) {
    }
    public UIntPtr GetNativeValue() {
        return mNativeValue;
    }
    public void SetNativeValue(UIntPtr cNativeValue) {
        mNativeValue = cNativeValue;
    }
    public override ValueBase Clone() {
        NativeUIntSlot myNewNativeUIntSlot = new NativeUIntSlot();
        myNewNativeUIntSlot.SetNativeValue(mNativeValue);
        myNewNativeUIntSlot.SetTag(GetTag());
        return myNewNativeUIntSlot;
    }
    public override object GetBoxedValue() {
        return GetNativeValue();
    }
    public override void SetBoxedValue(object cNewValue) {
        SetNativeValue((UIntPtr)cNewValue);
    }
    public override ValueBase AssignFrom(ValueBase cCopyFrom) {
        // The tag is overwritten first, so an unsupported kind throws ArgumentOutOfRangeException
        // after this slot has already taken the source's tag.
        SetTag(cCopyFrom.GetTag());
        switch (cCopyFrom.GetKind()) {
            case 17:
                SetNativeValue(((NativeUIntSlot)cCopyFrom).GetNativeValue());
                break;
            case 23:
                // The ulong step keeps all 64 bits, since the default context is
                // unchecked.
                SetNativeValue((UIntPtr)(ulong)((LongValue)cCopyFrom).GetValue());
                break;
            case 12:
                SetNativeValue((UIntPtr)(ulong)((UIntValue)cCopyFrom).GetValue());
                break;
            case 25:
                SetNativeValue((UIntPtr)(uint)((UInt16Value)cCopyFrom).GetValue());
                break;
            case 9:
                SetNativeValue((UIntPtr)((ByteValue)cCopyFrom).GetValue());
                break;
            case 6:
                SetNativeValue((UIntPtr)(ulong)((LongValue2)cCopyFrom).GetValue());
                break;
            case 8:
                SetNativeValue((UIntPtr)((UnsignedLongValue)cCopyFrom).Value());
                break;
            case 4:
                SetNativeValue((UIntPtr)((ValueNode)cCopyFrom).GetValue());
                break;
            case 3:
                // If this value is floating-point, the ulong cast drops the fraction, so 3.9
                // becomes 3.
                SetNativeValue((UIntPtr)(ulong)((FloatItem)cCopyFrom).GetValue());
                break;
            case 2:
                // Convert.ToUInt64 goes through the enum's IConvertible conversion, which throws
                // OverflowException for a negative underlying value instead of wrapping like the
                // casts above, and it returns 0 for a null object.
                SetNativeValue(new UIntPtr(Convert.ToUInt64(((EnumValueNode)cCopyFrom).GetEnum())));
                break;
            case 14:
                SetNativeValue((UIntPtr)(ulong)((DoubleValueNode)cCopyFrom).GetDoubleValue());
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        return this;
    }
}
