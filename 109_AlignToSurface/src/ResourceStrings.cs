/*
 * Static state for looking up strings by an integer id: a cache, a byte array with a read
 * position, and a stream wrapper that reads through a four-byte buffer. The static constructor
 * marks the options as loaded and adjusts the seed.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.CompilerServices;

internal static partial class ResourceStrings
{
    private static OptionFlags options;

    private static StreamBuffer reader;

    private static byte[] data;

    private static int position;

    private static byte[] keyBytes;

    /// <summary>
    /// Allows lookups from several threads to share cached results without extra locking.
    /// </summary>
    private static ConcurrentDictionary<int, string> cache = new ConcurrentDictionary<int, string>();

    private static int count;

    private static int seed;

    private static short marker;

    [MethodImpl(MethodImplOptions.NoInlining)]
    static ResourceStrings()
    {
        int num = -1464018205;
        int num2 = -406679703 + num;
        options |= OptionFlags.Loaded;
        seed += ~-(-~~-~-~(-564407813 - num + num2));
    }

    private sealed class StreamBuffer
    {
        private Stream stream;

        private byte[] buffer;

        public StreamBuffer(Stream source)
        {
            stream = source;
            buffer = new byte[4];
        }
    }
}
