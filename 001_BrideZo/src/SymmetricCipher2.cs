/*
 * Produces encrypt and decrypt BlockTransform objects for a configurable key, IV, cipher mode and
 * padding. It first tries to create a platform AES class by reflection and caches the type it
 * finds in a static field shared by all instances. When that fails, it builds a managed
 * ChainingCipherMode with a buffered cipher stream instead. Setters only record values and mark
 * the object dirty, and the next CreateEncryptor or CreateDecryptor applies them, so settings must
 * be in place before a transform is created.
 */
using System;
using System.Reflection;

using System.Security.Cryptography;

internal sealed class SymmetricCipher2 : IDisposable
{
    private CipherModeKind mode;
    private PaddingModeKind padding;
    private byte[] key;
    private byte[] IV;
    /// <summary>
    /// Static cache of the AES type found by reflection. A value of AlgorithmSentinel means a probe
    /// has started or has failed, and no platform object will be made.
    /// </summary>
    private static volatile Type type;
    /// <summary>
    /// Set per instance: once the platform object could not be made, every later transform on this
    /// instance uses the managed fallback without retrying.
    /// </summary>
    private bool failedCreatingType;
    /// <summary>
    /// Every setter sets this flag and this class never clears it. Once it is set, each transform
    /// creation reapplies all four settings to algo.
    /// </summary>
    private bool dirty;
    private SymmetricAlgorithm algo;

    public SymmetricCipher2()
    {
        // Starts in CBC, the only mode ToNativeCipherMode accepts, while padding keeps its enum
        // default.
        this.SetCipherMode(CipherModeKind.CBC);
    }

    public void Dispose()
    {
        // Disposes the platform object only if one was created; fallback transforms are not
        // tracked here.
        IDisposable disposable = this.algo;
        if (disposable != null)
        {
            disposable.Dispose();
        }
    }

    public CipherModeKind GetCipherMode()
    {
        return this.mode;
    }

    public void SetCipherMode(CipherModeKind value)
    {
        if (this.mode != value)
        {
            this.mode = value;
            this.dirty = true;
        }
    }

    public PaddingModeKind GetPaddingMode()
    {
        return this.padding;
    }

    public void SetPaddingMode(PaddingModeKind value)
    {
        if (this.padding != value)
        {
            this.padding = value;
            this.dirty = true;
        }
    }

    public byte[] GetKey()
    {
        return this.key;
    }

    public void SetKey(byte[] value)
    {
        this.key = value;
        this.dirty = true;
    }

    public byte[] GetIv()
    {
        return this.IV;
    }

    public void SetIv(byte[] value)
    {
        this.IV = value;
        this.dirty = true;
    }

    private static SymmetricAlgorithm CreateCryptoObject()
    {
        if (type != null)
        {
            if (type == typeof(AlgorithmSentinel))
                return null;

            return Activator.CreateInstance(type) as SymmetricAlgorithm;
        }

        // The sentinel is stored before probing. A concurrent caller during the probe, and every
        // caller after a failed probe, therefore gets null instead of repeating the assembly load.
        type = typeof(AlgorithmSentinel);
        Assembly assembly = null;
        try
        {
            assembly = Assembly.Load("AesManaged");
        }
        catch
        {
        }
        if (assembly == null)
        {
            return null;
        }
        try
        {
            // The local 'type' shadows the static field, which is why the assignment below is
            // class-qualified. The type is cached only after an instance has been created without
            // throwing.
            Type type = assembly.GetType("System.Security.Cryptography.AesManaged");
            if (type != null)
            {
                SymmetricAlgorithm symmetricAlgorithm = Activator.CreateInstance(type) as SymmetricAlgorithm;
                SymmetricCipher2.type = type;
                return symmetricAlgorithm;
            }
        }
        catch
        {
        }
        try
        {
            // This class is tried only when the first is missing or its construction throws, and
            // it is looked up in the same assembly.
            Type type = assembly.GetType("System.Security.Cryptography.AesCryptoServiceProvider");
            if (type != null)
            {
                SymmetricAlgorithm symmetricAlgorithm = Activator.CreateInstance(type) as SymmetricAlgorithm;
                SymmetricCipher2.type = type;
                return symmetricAlgorithm;
            }
        }
        catch
        {
        }
        return null;
    }

    private static CipherMode ToNativeCipherMode(CipherModeKind mode)
    {
        if (mode == CipherModeKind.CBC)
        {
            return CipherMode.CBC;
        }
        // Any mode other than CBC throws, and only on the platform path, at the moment a transform
        // is created.
        throw new InvalidOperationException("编码模式不可能为：");
    }

    private static PaddingMode ToNativePaddingMode(PaddingModeKind padding)
    {
        switch (padding)
        {
            case PaddingModeKind.None:
                return PaddingMode.None;

            case PaddingModeKind.PKCS7:
                return PaddingMode.PKCS7;
        }
        throw new InvalidOperationException("补码模式不可能为：");
    }

    public BlockTransform CreateEncryptor()
    {
        return this.CreateTransformObject(true);
    }

    public BlockTransform CreateDecryptor()
    {
        return this.CreateTransformObject(false);
    }

    private BlockTransform CreateTransformObject(bool encrypt)
    {
        if (!this.failedCreatingType)
        {
            // The flag is computed before algo is created, so a freshly created object always
            // receives the settings even when nothing was marked dirty.
            bool flag = this.dirty || this.algo == null;
            if (this.algo == null)
            {
                this.algo = CreateCryptoObject();
                if (this.algo == null)
                {
                    this.failedCreatingType = true;
                }
            }
            if (this.algo != null)
            {
                if (flag)
                {
                    // The algorithm's own property setters reject a key or IV of invalid size at
                    // this point.
                    this.algo.Key = this.GetKey();
                    this.algo.IV = this.GetIv();
                    this.algo.Mode = ToNativeCipherMode(this.GetCipherMode());
                    this.algo.Padding = ToNativePaddingMode(this.GetPaddingMode());
                }
                // Each call wraps a new ICryptoTransform from the shared algo in a
                // TransformAdapter.
                return new TransformAdapter(encrypt ? this.algo.CreateEncryptor() : this.algo.CreateDecryptor());
            }
        }
        // The fallback path, reached once platform creation has failed on this instance, never
        // consults GetCipherMode. Padding None selects the unpadded BufferedCipherStream, and
        // PKCS7 wraps the chain in a BlockTransformStream with PkcsPaddingStrategy.
        ChainingCipherMode blockCipher = new ChainingCipherMode(new MemoryBuffer());
        BufferedCipherStream cipherStream;
        if (this.GetPaddingMode() != PaddingModeKind.None)
        {
            cipherStream = new BlockTransformStream(blockCipher, ToCryptoPadding(this.GetPaddingMode()));
        }
        else
        {
            cipherStream = new BufferedCipherStream(blockCipher);
        }
        // The key is wrapped in a KeyParameter and paired with the IV. Init fixes the direction,
        // so the returned adapter only encrypts or only decrypts.
        ByteSegment parameters = new ByteSegment(new KeyParameter(this.GetKey()), this.GetIv());
        cipherStream.Init(encrypt, parameters);
        return new CryptoStreamAdapter(cipherStream);
    }

    private static IHashProvider ToCryptoPadding(PaddingModeKind padding)
    {
        switch (padding)
        {
            case PaddingModeKind.None:
                return null;

            case PaddingModeKind.PKCS7:
                return new PkcsPaddingStrategy();
        }
        // Unknown padding values throw, as in ToNativePaddingMode. None would yield null, but the
        // only caller already filters it out.
        throw new InvalidOperationException("补码模式不可能为：");
    }

    /// <summary>
    /// Never instantiated; its Type object only marks the static cache.
    /// </summary>
    private sealed class AlgorithmSentinel
    {
    }
}
