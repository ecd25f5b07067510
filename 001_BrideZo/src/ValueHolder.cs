/*
 * Value node of kind 20 holding null or a boxed value-type instance; the constructor and the
 * setter both reject reference types. AssignFrom takes its value from kind-4 nodes, from kind-20
 * nodes or from any node's ObjectValue. For two boxes of the same struct type it copies fields
 * into the existing box instead of replacing it.
 */
using System;
using System.Reflection;

internal sealed class ValueHolder : ValueBase {
    private object value;
    public ValueHolder(object initialValue) : base(20) {
        if (initialValue != null && !(initialValue is System.ValueType)) {
            throw new System.ArgumentException();
        }
        value = initialValue;
    }

    public object Value() {
        return value;
    }

    public void Value(object newValue) {
        if (newValue != null && !(newValue is System.ValueType)) {
            throw new System.ArgumentException();
        }
        value = newValue;
    }

    public override object ObjectValue {
        get {
            return this.Value();
        }
        set {
            this.Value(value);
        }
    }

    private static bool CanCopyFields(System.Type type) {
        // Returns false for two generic types in one namespace, named by StringTable, so those are
        // replaced as whole values rather than field by field.
        if (type.IsGenericType && type.Namespace == StringTable.Get(276898339)) {
            string name = type.Name;
            if (name == StringTable.Get(276898512) || name == StringTable.Get(276898525)) {
                return false;
            }
        }
        return true;
    }

    public override ValueBase AssignFrom(ValueBase source) {
        // The tag is copied before the kind is checked, so it changes even if Value later throws.
        this.SetTag(source.GetTag());
        int kind = source.GetKind();
        if (kind == 4) {
            this.Value(((ValueNode)source).GetValue());
        } else if (kind == 20) {
            object sourceValue = ((ValueHolder)source).Value();
            object currentValue = this.Value();
            if (currentValue != null && sourceValue != null) {
                System.Type type = currentValue.GetType();
                // Copying every instance field, public or not, into currentValue changes the box
                // already held. Any other holder sharing that box, as a Clone does, sees the
                // change.
                if (!type.IsPrimitive && !type.IsEnum && type == sourceValue.GetType() && CanCopyFields(type)) {
                    foreach (System.Reflection.FieldInfo field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)) {
                        field.SetValue(currentValue, field.GetValue(sourceValue));
                    }
                    return this;
                }
            }
            this.Value(sourceValue);
        } else {
            // Any other kind is read through ObjectValue, and Value throws ArgumentException if
            // that is a reference type.
            this.Value(source.ObjectValue);
        }
        return this;
    }

    public override ValueBase Clone() {
        ValueHolder copy = new ValueHolder(value);
        copy.SetTag(GetTag());
        return copy;
    }
}
