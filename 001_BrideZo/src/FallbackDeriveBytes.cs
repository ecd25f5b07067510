/*
 * Derives key bytes from a password, salt and iteration count with Rfc2898DeriveBytes, and
 * switches to Pbkdf2DeriveBytes if that class fails to build or run. The useFallback flag is
 * static, so one failure in any instance sends every later instance and call to Pbkdf2DeriveBytes.
 * position counts the bytes handed out, so a restarted deriver can skip past them. Reset always
 * throws.
 */
using System;
using System.Security.Cryptography;

internal sealed class FallbackDeriveBytes : DeriveBytes
{
    private static volatile bool useFallback;
    private DeriveBytes inner;
    private readonly byte[] password;
    private readonly byte[] salt;
    private readonly int iterations;
    private int position;
    public FallbackDeriveBytes(byte[] password, byte[] salt, int iterations)
    {
        this.password = password;
        this.salt = salt;
        this.iterations = iterations;
        if (!FallbackDeriveBytes.useFallback)
        {
            try
            {
                this.inner = new Rfc2898DeriveBytes(password, salt, iterations);
            }
            catch
            {
                FallbackDeriveBytes.useFallback = true;
            }
        }
        if (this.inner == null)
        {
            this.inner = new Pbkdf2DeriveBytes(password, salt, iterations);
        }
    }

    public override byte[] GetBytes(int count)
    {
        byte[] array = null;
        if (!FallbackDeriveBytes.useFallback)
        {
            try
            {
                // If this call throws, the fallback branch below produces the bytes for this
                // request instead.
                array = this.inner.GetBytes(count);
            }
            catch
            {
                FallbackDeriveBytes.useFallback = true;
            }
        }
        byte[] result;
        if (array != null)
        {
            result = array;
        }
        else
        {
            // A new deriver is built for each call on this path and runs from the start of the
            // stream, so the bytes this instance has already given are skipped.
            this.inner = new Pbkdf2DeriveBytes(this.password, this.salt, this.iterations);
            result = new byte[count];
            // For example, after 32 bytes have been taken, a request for 16 derives 48 bytes and
            // returns bytes 32 to 47.
            Buffer.BlockCopy(this.inner.GetBytes(this.position + count), this.position, result, 0, count);
        }
        this.position += count;
        return result;
    }

    public override void Reset()
    {
        throw new NotSupportedException();
    }
}
