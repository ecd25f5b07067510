/*
 * Builds a cascade of five keyed cipher layers from one key and salt and passes data through every
 * layer in turn. The constructor draws each layer's key and then its IV from a single
 * FallbackDeriveBytes object in sequence. That order fixes which derived bytes each layer
 * receives, so both the encrypting and decrypting sides need the same order. Transform alternates
 * encryption and decryption across the layers, and undoes the cascade by running the layers in
 * reverse with the opposite operations. The static helpers convert integers to and from
 * little-endian bytes and round sizes up to multiples of four.
 */
using System.Security.Cryptography;

// base class for cryptography   //

internal abstract class CascadeCipher
{
    private readonly SymmetricAlgorithm[] transforms;

    /// <summary>
    /// The salt is turned into its 8 little-endian bytes by ToBytes64.
    /// </summary>
    public CascadeCipher(byte[] key, long salt) : this(key, ToBytes64(salt))
    {
    }

    public CascadeCipher(byte[] key, byte[] salt)
    {
        FallbackDeriveBytes pbkdf2 = new FallbackDeriveBytes(key, salt, 1);

        SymmetricAlgorithm[] transforms = new SymmetricAlgorithm[5];

        int i = 0;
        while (i < 5)
        {
            KeyedAlgorithm t1 = new KeyedAlgorithm(new SymmetricAlgorithm[]
            {
                new SymmetricCipher()
            });
            // Each layer takes its key first and then its IV, in layer order. KeySize and
            // GetBlockSize are in bits, hence the division by 8.
            t1.Key = pbkdf2.GetBytes(t1.KeySize / 8);
            t1.IV = pbkdf2.GetBytes(t1.GetBlockSize() / 8);
            transforms[i] = t1;

            ++i;
        }

        this.transforms = transforms;
    }

    /// <summary>
    /// Rounds up to a multiple of 4: 5 gives 8, 8 stays 8, and 0 stays 0.
    /// </summary>
    protected static int Align4(int n)
    {
        return (n + 3) / 4 * 4;
    }

    /// <summary>
    /// Adds 4 bytes before rounding, so 5 gives Align4(9) = 12 and 8 gives 12.
    /// </summary>
    public static int AlignWithHeader(int n)
    {
        return Align4(n + 4);
    }

    protected static byte[] ToBytes64(long n)
    {
        byte[] buffy = new byte[8];
        WriteInt64(n, buffy, 0);
        return buffy;
    }

    /// <summary>
    /// Little-endian, lowest byte first: 1 becomes 01 00 00 00 00 00 00 00.
    /// </summary>
    protected static void WriteInt64(long n, byte[] buffy, int offset)
    {
        buffy[offset] = (byte)n;
        buffy[offset + 1] = (byte)(n >> 8);
        buffy[offset + 2] = (byte)(n >> 16);
        buffy[offset + 3] = (byte)(n >> 24);
        buffy[offset + 4] = (byte)(n >> 32);
        buffy[offset + 5] = (byte)(n >> 40);
        buffy[offset + 6] = (byte)(n >> 48);
        buffy[offset + 7] = (byte)(n >> 56);
    }

    /// <summary>
    /// Little-endian: bytes 01 02 03 04 read as 0x04030201.
    /// </summary>
    protected static int ReadInt32(byte[] buffy, int offset)
    {
        return buffy[offset] | buffy[offset + 1] << 8 | buffy[offset + 2] << 16 | buffy[offset + 3] << 24;
    }

    protected static void WriteInt32(int n, byte[] buffy, int offset)
    {
        buffy[offset] = (byte)n;
        buffy[offset + 1] = (byte)(n >> 8);
        buffy[offset + 2] = (byte)(n >> 16);
        buffy[offset + 3] = (byte)(n >> 24);
    }

    /// <summary>
    /// Encryption walks layers 0 to 4 doing encrypt, decrypt, encrypt, decrypt, encrypt. Decryption
    /// walks layers 4 to 0 doing decrypt, encrypt, decrypt, encrypt, decrypt, so each step undoes
    /// the matching encryption step in reverse order. Every step creates a fresh transform and runs
    /// TransformFinalBlock over the whole array, and its output is the next step's input.
    /// </summary>
    protected byte[] Transform(byte[] buffy, bool encrypt)
    {
        if (encrypt)
        {
            foreach (SymmetricAlgorithm t2 in this.transforms)
            {
                if (encrypt)
                {
                    using (ICryptoTransform encryptor = t2.CreateEncryptor())
                    {
                        buffy = encryptor.TransformFinalBlock(buffy, 0, buffy.Length);
                    }
                }
                else
                {
                    using (ICryptoTransform decryptor = t2.CreateDecryptor())
                    {
                        buffy = decryptor.TransformFinalBlock(buffy, 0, buffy.Length);
                    }
                }

                encrypt = !encrypt;
            }
        }
        else
        {
            for (int i = 4; i >= 0; --i)
            {
                SymmetricAlgorithm t1 = this.transforms[i];
                if (encrypt)
                {
                    using (ICryptoTransform encryptor = t1.CreateEncryptor())
                    {
                        buffy = encryptor.TransformFinalBlock(buffy, 0, buffy.Length);
                    }
                }
                else
                {
                    using (ICryptoTransform decryptor = t1.CreateDecryptor())
                    {
                        buffy = decryptor.TransformFinalBlock(buffy, 0, buffy.Length);
                    }
                }

                encrypt = !encrypt;
            }
        }

        return buffy;
    }
}
