/*
 * Shared static state for fetching strings by integer id: a thread-safe cache of results keyed by
 * id, byte arrays, a reader over a stream, and position, offset and seed counters.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.CompilerServices;

internal static partial class StringLookup
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	static StringLookup()
	{
		int first = 69463138;
		int second = first ^ 1790609951;
		StringLookup.cache = new ConcurrentDictionary<int, string>();
		// The seed is shifted by a fixed arithmetic expression of constants, and then the Loaded
		// flag is set.
		StringLookup.seed += ~-(-~~-~-~-~(-1890351566 - first + second));
		StringLookup.flags |= StringFlags.Loaded;
	}

	private static byte[] data;

	private static byte[] key;

	private static StreamBuffer reader;

	private static short shortValue;

	private static int position;

	private static ConcurrentDictionary<int, string> cache;

	private static int offset;

	private static int seed;

	private static StringFlags flags;

	/// <summary>
	/// Wraps a stream with a four-byte scratch buffer, enough for one 32-bit value.
	/// </summary>
	private sealed class StreamBuffer
	{
		public StreamBuffer(Stream source)
		{
			this.stream = source;
			this.buffer = new byte[4];
		}

		private Stream stream;

		private byte[] buffer;
	}
}
