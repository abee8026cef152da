/*
 * Static store behind StringTable.GetString, which the other files call with integer ids for
 * GUIDs, names and keys. It holds key and data byte arrays, a seed, position and length counters,
 * state flags, a StreamBuffer reader and a thread-safe id-to-string cache.
 */
using System.IO;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;


internal static partial class StringTable {
    
    private static byte[] keyBytes;
    
    private static short footer;
    
    private static int seed;
    
    private static int position;
    
    private static int length;
    
    private static byte[] dataBytes;
    
    private static StringTable.StateFlags state;
    
    private static ConcurrentDictionary<int, string> cache;
    
    private static StringTable.StreamBuffer reader;
    
    /// <summary>
    /// Type initializer: creates the cache, sets one bit in state and adjusts seed from constants.
    /// It runs once, before first use.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static StringTable() {
        int a = 1280472793;
        int b = 1173587368;
        int c = a ^ b;
        cache = new ConcurrentDictionary<int, string>();
        state = ((StringTable.StateFlags)(16)) | state;
        seed += -~~-(-~-~~-~(a + -711382694 ^ c));
    }
    
    private sealed class StreamBuffer {
        private Stream stream;
        
        private byte[] buffer;
        
        /// <summary>
        /// Wraps a source stream with a four-byte working buffer.
        /// </summary>
        public StreamBuffer(Stream source) {
            this.stream = source;
            this.buffer = new byte[4];
        }
    }
}
