/*
 * Wraps a block cipher in cipher block chaining. Each plaintext block is XORed with the previous
 * ciphertext block (the IV for the first block) before encryption. Each decrypted block is XORed
 * with the previous ciphertext block. Init takes the IV from a ByteSegment parameter and passes
 * the inner parameters on, Reset rewinds the chain to that IV, and only whole blocks are accepted.
 */
using System;

internal sealed class ChainingCipherMode : IBlockCipher {
    private byte[] initialVector;
    private byte[] chainVector;
    private byte[] nextChainVector;
    private int blockSize;
    private IBlockCipher cipher;
    private bool forEncryption;
    public ChainingCipherMode(IBlockCipher blockCipher) {
        this.cipher = blockCipher;
        this.blockSize = blockCipher.GetBlockSize();
        this.initialVector = new byte[this.blockSize];
        this.chainVector = new byte[this.blockSize];
        this.nextChainVector = new byte[this.blockSize];
    }

    public IBlockCipher InnerTransform() {
        return this.cipher;
    }

    public void Init(bool forEncryption, ChainableStream parameters) {
        this.forEncryption = forEncryption;
        // A ByteSegment supplies the IV, which has to be exactly one block long. Without one, the
        // IV stored earlier is kept.
        if (parameters is ByteSegment) {
            ByteSegment segment = (ByteSegment)parameters;
            byte[] iv = segment.CopySegment();
            if (iv.Length != this.blockSize) {
                throw new System.ArgumentException(StringTable.Get(276899380));
            }
            System.Array.Copy(iv, 0, this.initialVector, 0, iv.Length);
            parameters = segment.GetInner();
        }
        // Reset copies the IV into the chain vector, so it has to follow the copy above.
        this.Reset();
        this.cipher.Init(this.forEncryption, parameters);
    }

    public string AlgorithmName {
        get {
            return this.cipher.AlgorithmName + StringTable.Get(276899574);
        }
    }

    public bool IsPartialBlockOkay {
        get {
            return false;
        }
    }

    public int GetBlockSize() {
        return cipher.GetBlockSize();
    }

    public int Transform(byte[] input, int inOff, byte[] output, int outOff) {
        if (!this.forEncryption) {
            return this.DecryptBlock(input, inOff, output, outOff);
        }
        return this.EncryptBlock(input, inOff, output, outOff);
    }

    public void Reset() {
        System.Array.Copy(this.initialVector, 0, this.chainVector, 0, this.initialVector.Length);
        System.Array.Clear(this.nextChainVector, 0, this.nextChainVector.Length);
        this.cipher.Reset();
    }

    private int EncryptBlock(byte[] input, int inOff, byte[] output, int outOff) {
        // Only the input bounds are checked here, not the output's.
        if (inOff + this.blockSize > input.Length) {
            throw new ProcessingException(StringTable.Get(276899351));
        }
        // chainVector is XORed in place with the plaintext block, encrypted into output, then
        // replaced by that ciphertext for the next block.
        for (int i = 0; i < this.blockSize; i++) {
            this.chainVector[i] ^= input[inOff + i];
        }
        int length = this.cipher.Transform(this.chainVector, 0, output, outOff);
        System.Array.Copy(output, outOff, this.chainVector, 0, this.chainVector.Length);
        return length;
    }

    private int DecryptBlock(byte[] input, int inOff, byte[] output, int outOff) {
        if (inOff + this.blockSize > input.Length) {
            throw new ProcessingException(StringTable.Get(276899351));
        }
        // Saves the ciphertext before decrypting, because output may be the same array as input
        // and would overwrite it. After the XOR, the saved block becomes the next chain value.
        System.Array.Copy(input, inOff, this.nextChainVector, 0, this.blockSize);
        int length = this.cipher.Transform(input, inOff, output, outOff);
        for (int i = 0; i < this.blockSize; i++) {
            output[outOff + i] ^= this.chainVector[i];
        }
        // Swapping the two arrays avoids a copy. The old chain array is reused as scratch space
        // for the next block.
        byte[] swap = this.chainVector;
        this.chainVector = this.nextChainVector;
        this.nextChainVector = swap;
        return length;
    }
}
