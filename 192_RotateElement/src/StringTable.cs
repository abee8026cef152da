/*
 * Holds the static state behind the StringTable.ba lookups used across the add-in. That state is a
 * concurrent cache keyed by integer id, byte arrays, a stream wrapper with a four-byte buffer, and
 * counters.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.CompilerServices;

internal static partial class StringTable
{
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

	private static short marker;

	private static int position;

	private static ConcurrentDictionary<int, string> cache;

	private static int counter;

	private static int checksum;

	private static c flags;

	[MethodImpl(MethodImplOptions.NoInlining)]
	static StringTable()
	{
		int offset;
		int seed = -1739748447;
		offset = seed + -1631716086;
		cache = new ConcurrentDictionary<int, string>();
		checksum += -~~-(-~-~~(1412354141 - seed ^ offset));
		flags |= (c)16;
	}
}
