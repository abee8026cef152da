/*
 * Unpacks a stream with a masked header into a MemoryStream returned at position zero. The header
 * length-prefixes a block that is XORed with the IV. That block carries a flags byte, an algorithm
 * id and a key, taken either from the header or from the executing assembly's public key. The
 * flags then choose whether the body is decrypted, inflated through InflateUtility, or both, or
 * copied as it is.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

internal class ProtectedStreamReader
{
    /// <summary>
    /// Layout: a ushort header length, the header, a byte IV length, the IV, and then the payload
    /// up to the end of the stream.
    /// </summary>
    public static Stream UnpackStream(Stream source)
    {
        BinaryReader binaryReader = new BinaryReader(source);
        int headerLength = binaryReader.ReadUInt16();
        byte[] header = new byte[headerLength];
        binaryReader.Read(header, 0, headerLength);
        int ivLength = binaryReader.ReadByte();
        byte[] iv = new byte[ivLength];
        binaryReader.Read(iv, 0, iv.Length);
        for (int i = 0; i < headerLength; i++)
        {
            // Unmasks the header by XORing it with the IV, repeated cyclically.
            header[i] ^= iv[i % ivLength];
        }

        byte flags = 0;
        SymmetricAlgorithm symmetricAlgorithm = null;
        using (BinaryReader headerReader = new BinaryReader(new MemoryStream(header, writable: false)))
        {
            // The leading string in the header is read and discarded.
            headerReader.ReadString();
            flags = headerReader.ReadByte();
            byte algorithmId = headerReader.ReadByte();
            byte keyOffset = headerReader.ReadByte();
            int keyLength = headerReader.ReadByte();
            byte[] key = new byte[keyLength];
            headerReader.Read(key, 0, keyLength);
            // Offsets of 64 or more take the key from the assembly's public key, starting at
            // keyOffset + 12; an assembly without one throws.
            if (keyOffset < 64)
            {
                headerReader.Read(key, 0, keyLength);
            }
            else
            {
                byte[] publicKey = Assembly.GetExecutingAssembly().GetName().GetPublicKey();
                if (publicKey == null)
                {
                    throw new InvalidOperationException();
                }

                Buffer.BlockCopy(publicKey, keyOffset + 12, key, 0, keyLength);
            }

            // GetAlgorithm returns null for unknown ids, so setting the IV then throws
            // NullReferenceException.
            symmetricAlgorithm = GetAlgorithm(algorithmId);
            symmetricAlgorithm.IV = iv;
            symmetricAlgorithm.Key = key;
        }

        MemoryStream memoryStream = new MemoryStream();
        // Bit value 2 decrypts, and bit value 1 then also inflates. Without bit 2, only flags
        // exactly 1 inflates. Example: flags 3 decrypts and inflates, while flags 5 copies the
        // body raw.
        if ((flags & 2) != 0)
        {
            using (CryptoStream cryptoStream = new CryptoStream(binaryReader.BaseStream, symmetricAlgorithm.CreateDecryptor(), CryptoStreamMode.Read))
            {
                CopyStream(cryptoStream, memoryStream);
            }

            if ((flags & 1) != 0)
            {
                memoryStream.Position = 0L;
                MemoryStream decompressed = new MemoryStream();
                InflateUtility.Decompress(memoryStream, decompressed);
                memoryStream = decompressed;
            }
        }
        else if (flags == 1)
        {
            InflateUtility.Decompress(binaryReader.BaseStream, memoryStream);
        }
        else
        {
            CopyStream(binaryReader.BaseStream, memoryStream);
        }

        memoryStream.Position = 0L;
        return memoryStream;
    }

    public static SymmetricAlgorithm GetAlgorithm(byte algorithmId)
    {
        return CreateAlgorithm(algorithmId);
    }

    /// <summary>
    /// Maps ids 1 to 6 to DES, AES, TripleDES, Rijndael, RC2 and the XOR algorithm; any other id
    /// gives null.
    /// </summary>
    private static SymmetricAlgorithm CreateAlgorithm(byte algorithmId)
    {
        switch (algorithmId)
        {
            case 1:
                return DES.Create();
            case 2:
                return Aes.Create();
            case 3:
                return TripleDES.Create();
            case 4:
                return Rijndael.Create();
            case 5:
                return RC2.Create();
            case 6:
                return new XorSymmetricAlgorithm();
            default:
                return null;
        }
    }

    /// <summary>
    /// Copies in 4 KB chunks until Read returns zero.
    /// </summary>
    public static void CopyStream(Stream source, Stream destination)
    {
        byte[] buffer = new byte[4096];
        int read;
        while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
        {
            destination.Write(buffer, 0, read);
        }
    }
}
