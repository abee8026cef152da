/*
 * A SymmetricAlgorithm that acts as its own ICryptoTransform: both factory methods copy the given
 * key and IV into Key and IV and return this instance. Each output byte is the input byte XORed
 * with Key[IV[i % IV.Length] % Key.Length]. For example, IV[0] = 20 with a 16-byte key selects
 * Key[4] for the first byte. Encrypting and decrypting are the same operation, and i restarts at 0
 * on every TransformBlock call.
 */
using System;
using System.Security.Cryptography;

internal sealed class XorCipher : SymmetricAlgorithm, ICryptoTransform, IDisposable
{
    private readonly RandomNumberGenerator random = RandomNumberGenerator.Create();

    public XorCipher()
    {
        // Key and block size are both fixed at 128 bits.
        LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
        KeySize = 128;
        LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
        BlockSize = 128;
    }

    public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
    {
        rgbKey.CopyTo(Key, 0);
        rgbIV.CopyTo(IV, 0);
        return this;
    }

    public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
    {
        rgbKey.CopyTo(Key, 0);
        rgbIV.CopyTo(IV, 0);
        return this;
    }

    /// <summary>
    /// Fills IV and Key with 16 random bytes each.
    /// </summary>
    public override void GenerateIV()
    {
        byte[] iv = new byte[16];
        random.GetBytes(iv);
        IV = iv;
    }

    public override void GenerateKey()
    {
        byte[] key = new byte[16];
        random.GetBytes(key);
        Key = key;
    }

    public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
    {
        int keyLength = Key.Length;
        int ivLength = IV.Length;
        for (int i = 0; i < inputCount; i++)
        {
            int ivByte = IV[i % ivLength];
            outputBuffer[i + outputOffset] = (byte)(inputBuffer[i + inputOffset] ^ Key[ivByte % keyLength]);
        }
        return inputCount;
    }

    /// <summary>
    /// Runs the same XOR into a new array of exactly inputCount bytes, so there is no padding.
    /// </summary>
    public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
    {
        byte[] output = new byte[inputCount];
        TransformBlock(inputBuffer, inputOffset, inputCount, output, 0);
        return output;
    }

    public bool CanReuseTransform
    {
        get { return true; }
    }

    public bool CanTransformMultipleBlocks
    {
        get { return true; }
    }

    public int InputBlockSize
    {
        get { return 16; }
    }

    public int OutputBlockSize
    {
        get { return 16; }
    }
}
