/*
 * Wraps a reflected MethodBase as a ValueBase of kind 26, so a method can be stored, copied and
 * cloned like the other value holders. Clone and AssignFrom carry the tag along with the method.
 */
using System;
using System.Reflection;

internal sealed class MethodHolder : ValueBase {
	 private MethodBase myMethod;
    /// <summary>
    /// Type code 26 marks this holder, and AssignFrom accepts only sources with that code.
    /// </summary>
    public MethodHolder() : base(26) {
    }
    public MethodBase GetMethod() {
        return myMethod;
    }
    public void SetMethod(MethodBase cMethod) {
        myMethod = cMethod;
    }
    public IntPtr GetMethodPointer() {
        // Throws NullReferenceException if no method has been set, because GetMethod then returns
        // null.
        return GetMethod().MethodHandle.GetFunctionPointer();
    }
    public override object GetBoxedValue() {
        return GetMethod();
    }
    public override void SetBoxedValue(object cNewValue) {
        SetMethod((MethodBase)cNewValue);
    }
    public override ValueBase AssignFrom(ValueBase cCopyFrom) {
        // The tag is copied before the kind check, so a rejected source still leaves its tag on
        // this holder.
        SetTag(cCopyFrom.GetTag());
        if (cCopyFrom.GetKind() == 26) {
            SetMethod(((MethodHolder)cCopyFrom).GetMethod());
        } else {
            throw new ArgumentOutOfRangeException();
        }
        return this;
    }
    public override ValueBase Clone() {
        MethodHolder myNewMethodHolder = new MethodHolder();
        myNewMethodHolder.SetMethod(myMethod);
        myNewMethodHolder.SetTag(GetTag());
        return myNewMethodHolder;
    }
}
