/*
 * A SymmetricAlgorithm whose transform XORs data with key bytes chosen by the IV. It fixes key and
 * block size at 128 bits and acts as its own ICryptoTransform, so one instance serves both as
 * encryptor and decryptor. Because XOR undoes itself, the same TransformBlock both encrypts and
 * decrypts. It is created by ProtectedStreamReader for algorithm id 6.
 */
using System;
using System.Security.Cryptography;

internal sealed class XorSymmetricAlgorithm : SymmetricAlgorithm, ICryptoTransform, IDisposable
{
    private readonly RandomNumberGenerator random;

    public XorSymmetricAlgorithm()
    {
        random = RandomNumberGenerator.Create();
        LegalKeySizesValue = new[]
        {
                new KeySizes(128, 128, 0)
        };
        base.KeySize = 128;
        LegalBlockSizesValue = new[]
        {
                new KeySizes(128, 128, 0)
        };
        base.BlockSize = 128;
    }

    public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
    {
        rgbKey.CopyTo(Key, 0);
        rgbIV.CopyTo(IV, 0);
        // Returns this instance, so encryptor and decryptor share TransformBlock.
        return this;
    }

    public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
    {
        rgbKey.CopyTo(Key, 0);
        rgbIV.CopyTo(IV, 0);
        return this;
    }

    /// <summary>
    /// Fresh 16-byte values come from the cryptographic random generator.
    /// </summary>
    public override void GenerateIV()
    {
        byte[] array = new byte[16];
        random.GetBytes(array);
        IV = array;
    }

    public override void GenerateKey()
    {
        byte[] array = new byte[16];
        random.GetBytes(array);
        Key = array;
    }

    /// <summary>
    /// Each byte is XORed with Key[IV[i % ivLength] % keyLength]. Example: IV[3] = 20 with a
    /// 16-byte key selects Key[4] for byte 3. Index i restarts at zero on each call.
    /// </summary>
    public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
    {
        int keyLength = Key.Length;
        int ivLength = IV.Length;
        for (int i = 0; i < inputCount; ++i)
        {
            int index = IV[i % ivLength];
            outputBuffer[i + outputOffset] = (byte)(inputBuffer[i + inputOffset] ^ Key[index % keyLength]);
        }

        return inputCount;
    }

    public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
    {
        byte[] array = new byte[inputCount];
        TransformBlock(inputBuffer, inputOffset, inputCount, array, 0);
        return array;
    }

    /// <summary>
    /// Keeps no state between blocks, so the transform can be reused and can take any byte count.
    /// </summary>
    public bool CanReuseTransform => true;

    public bool CanTransformMultipleBlocks => true;

    public int InputBlockSize => 16;

    public int OutputBlockSize => 16;
}
