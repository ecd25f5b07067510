/*
 * Wraps a single nullable int behind plain, barrier-fenced and lock-guarded reads and writes, each
 * routed through IntegerInvoker to convert between the stored int? and Int32. The plain getters
 * and setters give no ordering guarantee, while GetVolatile, SetVolatile, Read and Write add a
 * full memory barrier. The read-modify-write group (Increment through CompareExchange) serialises
 * on one static lock object that every AtomicInt instance shares.
 */
using System;
using System.Threading;

public struct AtomicInt
{
    /// <summary>
    /// Stored as int? and always read or written through IntegerInvoker, never directly.
    /// </summary>
    private int? _value;

    public AtomicInt(String value)
    {
        _value = IntegerInvoker.InvokeString(value);
    }

    // A normal, non-thread-safe member method:
    public Int32 GetValue()
    {
        return IntegerInvoker.InvokeNullable(_value);
    }

    // A normal, non-thread-safe member method:
    public void SetValue(Int32 value)
    {
        _value = IntegerInvoker.InvokeInteger(value);
    }

    /// <summary>
    /// The value is read first and the barrier follows, so later memory accesses cannot move ahead
    /// of this read.
    /// </summary>
    public Int32 GetVolatile()
    {
        Int32 temp = IntegerInvoker.InvokeNullable(_value);
        Thread.MemoryBarrier();
        return temp;
    }

    /// <summary>
    /// The barrier comes before the store, so earlier writes are visible before the new value is.
    /// </summary>
    public void SetVolatile(Int32 value)
    {
        Thread.MemoryBarrier();
        _value = IntegerInvoker.InvokeInteger(value);
    }

    // A normal, non-thread-safe member method:
    public void Reset()
    {
        _value = IntegerInvoker.InvokeInteger(0);
    }

    // A normal, non-thread-safe member method:
    public Int32 ValueHashCode()
    {
        return IntegerInvoker.InvokeNullable(_value).GetHashCode();
    }

    // A normal, non-thread-safe member method:
    public Boolean IsEqualTo(Int32 number)
    {
        return IntegerInvoker.InvokeNullable(_value).Equals(number);
    }

    // A normal, non-thread-safe member method:
    public Boolean IsEqualTo(Object number)
    {
        return IntegerInvoker.InvokeNullable(_value).Equals(number);
    }

    public Int32 CompareTo(Int32 number)
    {
        return IntegerInvoker.InvokeNullable(_value).CompareTo(number);
    }

    public Int32 CompareTo(Object number)
    {
        return IntegerInvoker.InvokeNullable(_value).CompareTo(number);
    }

    /// <summary>
    /// Always Int32, whatever the stored value is.
    /// </summary>
    public TypeCode GetTypeCode()
    {
        return TypeCode.Int32;
    }

     
    public String ValueToString()
    {
        return IntegerInvoker.InvokeNullable(_value).ToString();
    }
    public String ToString(String format)
    {
        return IntegerInvoker.InvokeNullable(_value).ToString(format);
    }
    public String ToString(IFormatProvider provider)
    {
        return IntegerInvoker.InvokeNullable(_value).ToString(provider);
    }
    public String ToString(String format, IFormatProvider provider)
    {
        return IntegerInvoker.InvokeNullable(_value).ToString(format, provider);
    }

    public Int32 Read()
    {
        return GetVolatile();
    }

    public void Write(Int32 value)
    {
        SetVolatile(value);
    }

    #region Interlocked Methods
    // ##########################################################################

    // A normal interlocked method:
    public Int32 Increment()
    {
        // Uses the shared static lock rather than a per-instance one, so interlocked calls on
        // different AtomicInt values also serialise against each other.
        lock (LockGlobally.LockObject)
        {
            Int32 r = IntegerInvoker.InvokeNullable(_value) + 1;
            _value = IntegerInvoker.InvokeInteger(r);
            // Returns the new value: 4 becomes 5 and 5 is returned.
            return r;
        }
    }

    public Int32 Decrement()
    {
        lock (LockGlobally.LockObject)
        {
            Int32 result = IntegerInvoker.InvokeNullable(_value) - 1;
            _value = IntegerInvoker.InvokeInteger(result);
            return result;
        }
    }

    /// <summary>
    /// Returns the sum after storing it, not the prior value: 10 plus 3 stores and returns 13.
    /// </summary>
    public Int32 Add(Int32 value)
    {
        lock (LockGlobally.LockObject)
        {
            Int32 _oldValue = IntegerInvoker.InvokeNullable(_value) + value;
            _value = IntegerInvoker.InvokeInteger(_oldValue);
            return _oldValue;
        }
    }

    // A normal interlocked method:
    public Int32 Exchange(Int32 value)
    {
        lock (LockGlobally.LockObject)
        {
            Int32 result = IntegerInvoker.InvokeNullable(_value);
            _value = IntegerInvoker.InvokeInteger(value);
            // Returns the value held before the swap.
            return result;
        }
    }

    // A normal compare exchange interlocked method:
    public Int32 CompareExchange(Int32 value, Int32 comparand)
    {
        lock (LockGlobally.LockObject)
        {
            Int32 result = IntegerInvoker.InvokeNullable(_value);
            // The store happens only on a match. With 3 held, CompareExchange(5, 3) stores 5 and
            // returns 3; with 4 held, nothing changes and 4 is returned.
            if (result == comparand) _value = IntegerInvoker.InvokeInteger(value);
            return result;
        }
    }

    #endregion

}

/// <summary>The one lock object shared by every AtomicInt's interlocked methods.</summary>
internal static class LockGlobally
{
    public static readonly object LockObject = new object();
}
