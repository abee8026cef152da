/*
 * Serves strings by integer id from a concurrent cache and falls back to Decrypt on a miss. The
 * static constructor creates the cache, marks the options as loaded and derives the seed before
 * any lookup. Supporting helpers read an assembly's name with a fallback and turn an empty public
 * key token into null. Others expand a flag-driven LZ-style compressed buffer and read
 * little-endian integers and byte runs from a stream.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

internal static partial class StringResources
{
    private static byte[] sharedKey;
    private static int mode;
    private static int seed;
    /// <summary>
    /// A concurrent dictionary, so GetString can be called from several threads without external
    /// locking.
    /// </summary>
    private static ConcurrentDictionary<int, string> cache;
    private static ResourceOptions options;
    private static short keyLength;
    private static byte[] publicKeyToken;
    private static ResourceReader reader;
    private static int key;
    [MethodImpl(MethodImplOptions.NoInlining)]
    static StringResources()
    {
        int offset;
        int seedBase = -138299378;
        offset = seedBase + 401250344;
        cache = new ConcurrentDictionary<int, string>();
        options |= ResourceOptions.Loaded;
        seed += -~~-(-~-~~(-206090919 - seedBase + offset));
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string GetString(int id)
    {
        string value;
        // A hit returns without touching Decrypt; a miss passes the id to Decrypt along with true.
        if (cache.TryGetValue(id, out value))
        {
            return value;
        }
        return Decrypt(id, true);
    }
    private static AssemblyName GetAssemblyName(Assembly assembly)
    {
        try
        {
            return assembly.GetName();
        }
        catch
        {
            // GetName can throw for some assemblies; parsing FullName gives an AssemblyName
            // without that call.
            return new AssemblyName(assembly.FullName);
        }
    }
    private static byte[] GetPublicKeyToken(AssemblyName assemblyName)
    {
        byte[] token = assemblyName.GetPublicKeyToken();
        // An empty token means no strong name; mapping it to null gives callers a single check for
        // that case.
        if (token != null && token.Length == 0)
        {
            token = null;
        }
        return token;
    }
    private static void Decompress(byte[] source, int offset, byte[] target)
    {
        int position = 0;
        int flag, copyFrom;
        int flags = 0;
        // Starting at 128 makes the first shift reach 256, which forces a flag byte to be read
        // before the first item.
        flag = 128;
        int length = target.Length;
        while (position < length)
        {
            // Each flag byte governs the next eight items, tested from bit 0 up to bit 7.
            if ((flag = flag << 1) == 256)
            {
                flag = 1;
                flags = source[offset++];
            }
            if ((flags & flag) != 0)
            {
                // A back-reference is two bytes: the top six bits of the first give the length
                // minus 3 (so 3 to 66), and its low two bits joined with the second byte give a
                // 10-bit distance (0 to 1023).
                int count = (source[offset] >> 2) + 3;
                int distance = (source[offset] << 8 | source[offset + 1]) & 1023;
                offset += 2;
                copyFrom = position - distance;
                // A distance that reaches before the start of the output ends decoding and leaves
                // the rest of target unwritten.
                if (copyFrom < 0)
                {
                    return;
                }
                // Copying one byte at a time lets a reference overlap its own output: with first
                // byte 4 and second byte 2 at position 10, it copies 4 bytes starting from
                // position 8, repeating the last two bytes twice.
                while ((count = count - 1) >= 0 && position < length)
                {
                    target[position++] = target[copyFrom++];
                }
            }
            else
            {
                target[position++] = source[offset++];
            }
        }
    }
    private sealed class ResourceReader
    {
        private Stream stream;
        private byte[] buffer;
        public ResourceReader(Stream stream)
        {
            this.stream = stream;
            buffer = new byte[4];
        }
        public Stream GetBaseStream()
        {
            return stream;
        }
        public short ReadInt16()
        {
            this.Fill(2);
            // Both integer reads assemble the bytes little-endian, lowest byte first.
            return (short)(buffer[0] | buffer[1] << 8);
        }
        public int ReadInt32()
        {
            this.Fill(4);
            return buffer[0] | buffer[1] << 8 | buffer[2] << 16 | buffer[3] << 24;
        }
        private static void ThrowEndOfStream()
        {
            throw new EndOfStreamException();
        }
        private void Fill(int count)
        {
            int total = 0;
            int read = 0;
            if (count == 1)
            {
                read = stream.ReadByte();
                if (read == -1)
                {
                    ThrowEndOfStream();
                }
                buffer[0] = (byte)read;
                return;
            }
            // Stream.Read may return fewer bytes than asked, so this loops until count bytes are
            // buffered or the stream ends.
            do
            {
                read = stream.Read(buffer, total, count - total);
                if (read == 0)
                {
                    ThrowEndOfStream();
                }
                total += read;
            } while (total < count);
        }
        public void Release()
        {
            Stream current = stream;
            // Nulling the field before Close means a second Release finds null and does nothing.
            stream = null;
            if (current != null)
            {
                current.Close();
            }
            buffer = null;
        }
        public byte[] ReadBytes(int count)
        {
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            byte[] result = new byte[count];
            int total = 0;
            do
            {
                int read = stream.Read(result, total, count);
                if (read == 0)
                {
                    // End of stream stops reading without an error, and the result is trimmed
                    // below, so callers can get fewer bytes than they requested.
                    break;
                }
                total += read;
                count -= read;
            } while (count > 0);
            if (total != result.Length)
            {
                byte[] trimmed = new byte[total];
                Buffer.BlockCopy(result, 0, trimmed, 0, total);
                result = trimmed;
            }
            return result;
        }
    }
}
