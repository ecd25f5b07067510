/*
 * Abstract stream base: subclasses supply seeking, length and block Read/Write, and the base
 * builds Close, Dispose and single-byte access on top of them.
 */
using System;

internal abstract partial class StreamBase : IDisposable {
    public abstract bool CanSeek();
    public abstract void SetPosition(Int64 cPosition);
    public abstract Int64 Seek(Int64 cOffset, int cSeekFlags);
    public abstract void SetLength(Int64 cLength);
    public abstract int Read(byte[] buffer, int offset, int count);
    public abstract void Write(byte[] buffer, int offset, int count);
    protected StreamBase() {}
	/// <summary>
	/// Dispose() and Close() both lead to Dispose(true), so subclasses free resources by overriding
	/// only the protected overload.
	/// </summary>
	public virtual void Close() {
	    Dispose(true);
	    GC.SuppressFinalize(this);
	}
    public void Dispose() {
        Close();
    }
    protected virtual void Dispose(bool cIsDisposing) {}
    public virtual int ReadByte() {
        byte[] tempBuffer = new byte[1];
        // A read that returns zero bytes means end of stream, and -1 keeps it distinct from a real
        // 0 byte.
        if (Read(tempBuffer, 0, 1) == 0) {
            return -1;
        }
        return (int)tempBuffer[0];
    }
    public virtual void WriteByte(byte cValue) {
        byte[] tempBuffer = new byte[1];
        tempBuffer[0] = cValue;
        Write(tempBuffer, 0, 1);
    }
}
