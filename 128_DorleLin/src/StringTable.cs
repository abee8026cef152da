/*
 * Static lookup state: a concurrent cache keyed by integer, a byte stream wrapped in StreamBuffer,
 * byte arrays, counters and flags that record initialization.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.CompilerServices;

internal static partial class StringTable
{
	/// <summary>
	/// Wraps a source stream with a four-byte scratch buffer.
	/// </summary>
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

	private static byte[] data;

	private static byte[] key;

	private static StreamBuffer reader;

	private static short seed;

	private static int offset;

	private static ConcurrentDictionary<int, string> cache;

	private static int state;

	private static int counter;

	private static DecoderFlags flags;

	/// <summary>
	/// Creates the cache, adds a fixed computed amount to counter and sets the Initialized flag.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	static StringTable()
	{
		int first = 1653872429;
		int second = -606251785 - first;
		cache = new ConcurrentDictionary<int, string>();
		counter += -~~-(-~-~~-~(first + -539811125 - second));
		flags |= DecoderFlags.Initialized;
	}
}
