/*
 * Holds a single bool as one kind of ValueBase, with kind code 5 passed to the base. AssignFrom
 * copies the other value's tag first. It then casts the other value by its kind code and passes
 * the number through Convert.ToBoolean, so any nonzero numeric value becomes true. Clone copies
 * both the flag and the tag.
 */
using System;

internal sealed class BooleanSetting : ValueBase {
        private bool flagValue;
        public BooleanSetting() : base(5) {
	}
        public bool GetFlag() {
		return flagValue;
	}
        public void SetFlag(bool value) {
		flagValue = value;
	}
        public override object GetBoxedValue() {
		return GetFlag();
	}
        public override void SetBoxedValue(object value) {
		SetFlag(Convert.ToBoolean(value));
	}
        public override ValueBase AssignFrom(ValueBase other) {
		SetTag(other.GetTag());
		// Each case casts other to the class paired with its kind code. If a code and class do not
		// match, the cast throws InvalidCastException.
		switch (other.GetKind()) {
		case 5:
			SetFlag(((BooleanSetting)other).GetFlag());
			break;
		case 12:
			SetFlag(Convert.ToBoolean(((UIntValue)other).GetValue()));
			break;
		case 6:
			SetFlag(Convert.ToBoolean(((LongValue2)other).GetValue()));
			break;
		case 18:
			SetFlag(Convert.ToBoolean(((ShortDataValue)other).Value()));
			break;
		case 9:
			SetFlag(Convert.ToBoolean(((ByteValue)other).GetValue()));
			break;
		case 8:
			SetFlag(Convert.ToBoolean(((UnsignedLongValue)other).Value()));
			break;
		case 25:
			SetFlag(Convert.ToBoolean(((UInt16Value)other).GetValue()));
			break;
		case 11:
			SetFlag(Convert.ToBoolean(((IntPtrValue)other).GetValue()));
			break;
		case 17:
			SetFlag(Convert.ToBoolean(((NativeUIntSlot)other).GetNativeValue()));
			break;
		case 4:
			SetFlag(Convert.ToBoolean(((ValueNode)other).GetValue()));
			break;
		case 19:
			SetFlag(Convert.ToBoolean(((SByteValueNode)other).GetSByteValue()));
			break;
		case 23:
			SetFlag(Convert.ToBoolean(((LongValue)other).GetValue()));
			break;
		case 2:
			SetFlag(Convert.ToBoolean(((EnumValueNode)other).GetEnum()));
			break;
		// Kind codes without a case throw here, and by then the tag has already been copied.
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}
        public override ValueBase Clone() {
		BooleanSetting copy = new BooleanSetting();
		copy.SetFlag(flagValue);
		copy.SetTag(GetTag());
		return copy;
	}
}
