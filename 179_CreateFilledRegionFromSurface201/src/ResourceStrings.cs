/*
 * Returns text for an integer id by decoding entries from a resource embedded in the executing
 * assembly, and keeps the results in a dictionary guarded by a lock. ResolveString takes the lock
 * and checks the cache. On a miss, LoadString opens the resource once and derives a stream key
 * from constants, seedOffset and a SequenceStates checksum. It then seeks to a position computed
 * from the id, reads the entry's key and header, unmasks the bytes, optionally decompresses them
 * and builds the string. The static fields carry the shared reader and key state between calls, so
 * they are touched only while the cache lock is held.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Runtime.CompilerServices;

internal static class ResourceStrings
{
    /// <summary>
    /// The assembly's strong-name token, eight bytes when present and null when absent. It serves
    /// as an extra mask and is cleared together with the reader.
    /// </summary>
    private static byte[] publicKeyToken;
    private static LoadFlags flags;
    private static int mode;
    private static int seedOffset;
    private static short fixedKeyLength;
    private static int streamKey;
    /// <summary>
    /// Set when the resource header gives a nonzero key length. Every entry then uses this key, and
    /// no per-entry key is read.
    /// </summary>
    private static byte[] sharedKey;
    /// <summary>
    /// Maps id to decoded text. The dictionary is also the lock object for all access to the static
    /// state.
    /// </summary>
    private static Dictionary<int, string> cache;
    private static ResourceReader reader;

    [Flags]
    private enum LoadFlags
    {
        None = 0,
        Loaded = 16
    }

    /// <summary>
    /// Runs before the first ResolveString call. It creates the cache and adds to seedOffset, which
    /// LoadString consumes when it first opens the reader.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static ResourceStrings()
    {
        int baseKey = 1709559840;
        int offsetKey = baseKey + -1145223018;
        cache = new Dictionary<int, string>((-2021070586 - baseKey) ^ offsetKey);
        flags = LoadFlags.Loaded | flags;
        seedOffset += (~-~-(-~~-~-~((-1366957798 ^ baseKey) + offsetKey)));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string ResolveString(int id)
    {
        // Locking the cache serialises all callers, because LoadString changes the shared reader,
        // stream position and key fields without a lock of its own.
        Monitor.Enter(cache);
        try
        {
            string value;
            if (cache.TryGetValue(id, out value))
            {
                return value;
            }
            // Passing true lets LoadString store the text, unless the entry's header asks to skip
            // caching.
            return LoadString(id, true);
        }
        finally
        {
            Monitor.Exit(cache);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string LoadString(int id, bool cacheResult)
    {
        int baseKey = 241955144;
        int offsetKey = baseKey + 1854538341;
        int part;
        int keyState;
        int position;
        string text;
        // The body repeats only when an entry redirects to another id; every other path returns or
        // breaks. If the redirected id is already cached, the loop ends and that cached text is
        // returned.
        while (!cache.TryGetValue(id, out text))
        {
            // On first use, or after the reader was released, the resource is opened and the
            // stream key is rebuilt.
            if (reader == null)
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                mode |= ((baseKey ^ 1936029543) - offsetKey);
                StringBuilder builder = new StringBuilder();
                part = baseKey + -1800848627 + offsetKey;
                builder.Append((char)part);
                builder.Append((char)(part >> 16));
                part = 1801635061 - baseKey ^ offsetKey;
                builder.Append((char)part);
                builder.Append((char)(part >> 16));
                part = (-1385702113 ^ baseKey) + offsetKey;
                builder.Append((char)part);
                builder.Append((char)(part >> 16));
                part = baseKey + 1317659230 ^ offsetKey;
                builder.Append((char)(part >> 16));
                builder.Append((char)part);
                part = (-1385833187 ^ baseKey) + offsetKey;
                builder.Append((char)(part >> 16));
                builder.Append((char)part);
                // The resource name is built from two characters per 32-bit constant, low half
                // then high half, except where the order is swapped.
                Stream stream = assembly.GetManifestResourceStream(builder.ToString());
                reader = new ResourceReader(stream);
                // A zero key length means entries carry their own keys, and a second 16-bit value
                // gives their fixed length; -1 there means each entry stores its own length. A
                // nonzero value means one shared key of that length is read here.
                short keyLength = (short)(reader.ReadInt16() ^ (short)~-(-~~-(-~~-~(baseKey + 1854552717 - offsetKey))));
                if (keyLength == 0)
                {
                    fixedKeyLength = (short)(reader.ReadInt16() ^ (short)(-~-~~-(-~~(baseKey ^ 1922975395 ^ offsetKey))));
                }
                else
                {
                    sharedKey = reader.ReadBytes(keyLength);
                }
                AssemblyName assemblyName = GetAssemblyName(assembly);
                publicKeyToken = GetPublicKeyToken(assemblyName);
                // seedOffset is consumed and then reset to zero, so the value set in the static
                // constructor feeds only this derivation.
                keyState = seedOffset;
                seedOffset = 0;
                keyState ^= -193615983 - baseKey - offsetKey;
                keyState ^= 1523971954 ^ baseKey ^ offsetKey;
                int feedback = -1854538224 - baseKey + offsetKey;
                int checksum = ((keyState + (1971237669 + baseKey - offsetKey)) ^ (261726366 - baseKey ^ offsetKey));
                // Each value from SequenceStates is folded into checksum with a running feedback
                // term. The final checksum reaches keyState through the product computed below.
                IEnumerator<int> enumerator = SequenceStates.ChunkIterator(checksum).GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        int current = enumerator.Current;
                        checksum ^= current - feedback;
                        feedback -= checksum + 3 >> 8;
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        enumerator.Dispose();
                    }
                }
                keyState ^= (-1853823283 - baseKey + offsetKey + ~-(-~-~-~~-~(baseKey + 1854538035 - offsetKey)));
                int product = (-1854533048 - baseKey + offsetKey) * checksum % ((1895215314 ^ baseKey) - offsetKey);
                keyState ^= -~-~-~~-(-~~(-250871414 ^ baseKey ^ offsetKey));
                keyState += product;
                mode = (mode & (baseKey + 2122973655 - offsetKey)) ^ (1922963553 ^ baseKey ^ offsetKey);
                // Later lookups skip the setup above and reuse this stored key.
                streamKey = keyState;
                if (((int)flags & -~-~-~~-~(-1854538356 - baseKey + offsetKey)) == 0)
                {
                    mode = 1854498511 + baseKey ^ offsetKey;
                }
            }
            else
            {
                keyState = streamKey;
            }
            // In this mode no entry is read. A fixed three-character string is returned and is not
            // cached.
            if (mode == (baseKey ^ 1922919983) - offsetKey)
            {
                char[] marker = new char[3];
                marker[0] = (char)(baseKey + 1956518755 + offsetKey);
                marker[1] = '0';
                marker[2] = (char)(-1956518579 - baseKey - offsetKey);
                text = new string(marker);
                break;
            }
            // The id is XORed with constants and keyState to give the stream offset, so each id
            // maps to its own position.
            position = (id ^ (395320315 + baseKey ^ offsetKey)) ^ keyState;
            position ^= (-21307449 ^ baseKey) + offsetKey;
            reader.GetStream().Position = (long)position;
            byte[] key;
            if (sharedKey != null)
            {
                key = sharedKey;
            }
            else
            {
                short entryKeyLength;
                if (fixedKeyLength == -1)
                {
                    // A per-entry length stored in the stream is itself masked with the entry's
                    // position.
                    entryKeyLength = (short)(reader.ReadInt16() ^ -1956507347 - baseKey - offsetKey ^ position);
                }
                else
                {
                    entryKeyLength = fixedKeyLength;
                }
                if (entryKeyLength == 0)
                {
                    key = null;
                }
                else
                {
                    key = reader.ReadBytes(entryKeyLength);
                    // Each key byte is XORed with one byte of streamKey chosen by index & 3. Index
                    // 0 uses bits 0-7, index 1 uses bits 8-15, and index 5 again uses bits 8-15.
                    for (int index = 0; index != key.Length; index++)
                    {
                        key[index] ^= (byte)(streamKey >> ((3 & index) << 3));
                    }
                }
            }
            // The 32-bit header is unmasked with the position and keyState. One reserved value
            // marks a redirect; any other value packs flags into high bits and the byte count into
            // the rest.
            int header = reader.ReadInt32() ^ position ^ ~-~-(-~~-(-~~(baseKey + 1127094667 + offsetKey))) ^ keyState;
            if (header == -1956518669 - baseKey - offsetKey)
            {
                // The four redirect bytes are assembled out of order, byte 1 highest and byte 2
                // lowest. The result is XORed with a negated key-derived value to give the next id
                // to look up.
                byte[] redirect = reader.ReadBytes(4);
                id = baseKey + -1509024631 + offsetKey ^ keyState;
                id = (redirect[2] | redirect[3] << 16 | redirect[0] << 8 | redirect[1] << 24) ^ -id;
                continue;
            }
            bool isAnsi = (header & (1264706805 - baseKey ^ offsetKey)) != 0;
            bool isCompressed = (header & (baseKey ^ 224525595) + offsetKey) != 0;
            bool skipCache = (header & (1801577717 - baseKey ^ offsetKey)) != 0;
            header &= baseKey + 2122973796 - offsetKey;
            // ReadBytes returns fewer bytes if the stream ends early, so the length used below is
            // what was actually read.
            byte[] data = reader.ReadBytes(header);
            byte keyByte = key[1];
            int length = data.Length;
            // Addition binds tighter than XOR, so this is (length + 11) ^ (7 + keyByte). With
            // length 4 and keyByte 1 that is 15 ^ 8 = 7.
            byte previous = (byte)(length + 11 ^ 7 + keyByte);
            uint state = (key[0] | (uint)key[2] << 8) + ((uint)previous << 3);
            ushort mask = 0;
            int offset = 0;
            // A linear congruential state advances on even offsets, and its upper 16 bits supply
            // two mask bytes: the low byte for the even offset and the high byte for the next.
            // Each output also depends on the previous encrypted byte, so bytes must be decoded in
            // order from the start.
            while (offset < length)
            {
                if ((1 & offset) == 0)
                {
                    state = state * (uint)(-1956470376 - baseKey ^ offsetKey) + (uint)(baseKey + 1959049678 + offsetKey);
                    mask = (ushort)(state >> 16);
                }
                byte maskByte = (byte)mask;
                mask >>= 8;
                byte encrypted = data[offset];
                data[offset] = (byte)(keyByte ^ encrypted ^ 3 + previous ^ maskByte);
                offset++;
                previous = encrypted;
            }
            // Whether this mask is applied depends on both the token's presence and mode. Each
            // byte is XORed with a token byte rotated left by three, cycling every eight bytes;
            // for example, 0x81 becomes 0x0C.
            if ((publicKeyToken != null) != !(mode == (1921419875 ^ baseKey ^ offsetKey)))
            {
                for (int tokenIndex = 0; tokenIndex < header; tokenIndex++)
                {
                    byte tokenByte = publicKeyToken[tokenIndex & 7];
                    tokenByte = (byte)(tokenByte << 3 | tokenByte >> 5);
                    data[tokenIndex] = (byte)(data[tokenIndex] ^ tokenByte);
                }
            }
            int check = mode - 12;
            int textLength;
            byte[] plain;
            if (!isCompressed)
            {
                textLength = header;
                plain = data;
            }
            else
            {
                // A compressed entry begins with its decoded length in four bytes, ordered byte 1,
                // 0, 3, 2 from high to low. The payload after them expands into a buffer of that
                // size.
                textLength = (data[2] | data[0] << 16 | data[3] << 8 | data[1] << 24);
                plain = new byte[textLength];
                Decompress(data, 4, plain);
            }
            // Single-byte entries widen each byte to one char. Other entries are read as UTF-16
            // little-endian, two bytes per char.
            if (isAnsi && check == baseKey + 1958126469 + offsetKey)
            {
                char[] chars = new char[textLength];
                for (int charIndex = 0; charIndex < textLength; charIndex++)
                {
                    chars[charIndex] = (char)plain[charIndex];
                }
                text = new string(chars);
            }
            else
            {
                text = Encoding.Unicode.GetString(plain, 0, plain.Length);
            }
            check += (-1956518540 - baseKey - offsetKey + (3 & check) << 5);
            // When this mode check fails, the decoded text is replaced by a number built from
            // header and id, formatted with a one-character format string.
            if (check != (baseKey + 1853979119 ^ offsetKey))
            {
                int number = header + id ^ -1853601773 - baseKey + offsetKey ^ check & (1922959336 ^ baseKey ^ offsetKey);
                StringBuilder builder = new StringBuilder();
                part = baseKey + 1956518755 + offsetKey;
                builder.Append((char)((byte)part));
                text = number.ToString(builder.ToString());
            }
            // Interning shares one instance with identical strings. Once the cache reaches a fixed
            // count, the reader and key material are released.
            if (!skipCache & cacheResult)
            {
                text = string.Intern(text);
                cache[id] = text;
                if (cache.Count == (-1956518587 - baseKey ^ offsetKey))
                {
                    reader.Close();
                    reader = null;
                    sharedKey = null;
                    publicKeyToken = null;
                }
            }
            return text;
        }
        return text;
    }

    /// <summary>
    /// If GetName throws, the name is rebuilt by parsing FullName.
    /// </summary>
    private static AssemblyName GetAssemblyName(Assembly assembly)
    {
        AssemblyName result;
        try
        {
            result = assembly.GetName();
        }
        catch
        {
            result = new AssemblyName(assembly.FullName);
        }
        return result;
    }

    /// <summary>
    /// An empty token becomes null, so callers test a single condition.
    /// </summary>
    private static byte[] GetPublicKeyToken(AssemblyName assemblyName)
    {
        byte[] token = assemblyName.GetPublicKeyToken();
        if (token != null && token.Length == 0)
        {
            token = null;
        }
        return token;
    }

    /// <summary>
    /// Expands an LZ-style stream. A flag byte precedes each group of eight items, read from bit 0
    /// upward. A clear bit copies one literal byte; a set bit reads two bytes, giving a count of 3
    /// to 66 from the top six bits and a distance up to 1023 from the low ten bits. For 0x0C 0x05,
    /// that is 3 + 3 = 6 bytes copied from 5 back. Copying byte by byte lets a short distance
    /// repeat a run, and a distance reaching before the start stops decoding.
    /// </summary>
    private static void Decompress(byte[] source, int offset, byte[] target)
    {
        int written = 0;
        int flagMask = 128;
        int flagByte = 0;
        int length = target.Length;
        while (written < length)
        {
            // Starting at 128 makes the first shift reach 256, so a flag byte is read before the
            // first item.
            if ((flagMask <<= 1) == 256)
            {
                flagMask = 1;
                flagByte = source[offset++];
            }
            if ((flagByte & flagMask) != 0)
            {
                int count = (source[offset] >> 2) + 3;
                int distance = (source[offset] << 8 | source[offset + 1]) & 1023;
                offset += 2;
                int copyFrom = written - distance;
                if (copyFrom < 0)
                {
                    break;
                }
                while ((count -= 1) >= 0 && written < length)
                {
                    target[written++] = target[copyFrom++];
                }
            }
            else
            {
                target[written++] = source[offset++];
            }
        }
    }

    /// <summary>
    /// A minimal little-endian reader over the resource stream. Fixed-size reads throw
    /// EndOfStreamException on a short stream, while ReadBytes returns whatever was available.
    /// </summary>
    private sealed class ResourceReader
    {
        private Stream stream;
        private byte[] buffer;
        public ResourceReader(Stream stream)
        {
            this.stream = stream;
            this.buffer = new byte[4];
        }

        public Stream GetStream()
        {
            return this.stream;
        }

        public short ReadInt16()
        {
            this.FillBuffer(2);
            // Little-endian order, so bytes 0x34 0x12 give 0x1234.
            return (short)(this.buffer[0] | this.buffer[1] << 8);
        }

        public int ReadInt32()
        {
            this.FillBuffer(4);
            return this.buffer[0] | this.buffer[1] << 8 | this.buffer[2] << 16 | this.buffer[3] << 24;
        }

        private void ThrowEndOfStream()
        {
            throw new EndOfStreamException();
        }

        /// <summary>
        /// Stream.Read may return fewer bytes than requested, so this loops until count bytes
        /// arrive. Only a zero-byte read, meaning end of stream, throws.
        /// </summary>
        private void FillBuffer(int count)
        {
            int offset = 0;
            int read = 0;
            if (count == 1)
            {
                read = this.stream.ReadByte();
                if (read == -1)
                {
                    this.ThrowEndOfStream();
                }
                this.buffer[0] = (byte)read;
                return;
            }
            do
            {
                read = this.stream.Read(this.buffer, offset, count - offset);
                if (read == 0)
                {
                    this.ThrowEndOfStream();
                }
                offset += read;
            }
            while (offset < count);
        }

        /// <summary>
        /// The field is cleared before the stream is closed, so a second Close does nothing.
        /// </summary>
        public void Close()
        {
            Stream current = this.stream;
            this.stream = null;

            if (current != null)
            {
                current.Close();
            }
            this.buffer = null;
        }

        public byte[] ReadBytes(int count)
        {
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            byte[] result = new byte[count];
            int offset = 0;
            do
            {
                // count shrinks on each pass, so Read never asks for more than the space left in
                // result.
                int read = this.stream.Read(result, offset, count);
                if (read == 0)
                {
                    break;
                }
                offset += read;
                count -= read;
            }
            while (count > 0);
            if (offset != result.Length)
            {
                byte[] trimmed = new byte[offset];
                Buffer.BlockCopy(result, 0, trimmed, 0, offset);
                result = trimmed;
            }
            return result;
        }
    }
}
