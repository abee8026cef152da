/*
 * Holds static state for the Strings class: a thread-safe cache of strings keyed by integer, byte
 * arrays, seeds and counters. The static constructor creates the cache and adjusts state and
 * options, and ByteSource pairs a stream with a four-byte buffer.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

internal static partial class Strings
{
	private static byte[] data;

	private static byte[] key;

	private static ByteSource source;

	private static short shortSeed;

	private static int intSeed;

	private static ConcurrentDictionary<int, string> cache;

	private static int position;

	private static int state;

	private static ag options;

	[MethodImpl(MethodImplOptions.NoInlining)]
	static Strings()
	{
		int mixed;
		int seed = 594128646;
		mixed = seed ^ 372192671;
		cache = new ConcurrentDictionary<int, string>();
		state += ~-(-~~-~-~(-1488399861 + seed - mixed));
		options |= (ag)16;
	}

	private sealed class ByteSource
	{
		private System.IO.Stream stream;

		private byte[] buffer;

		public ByteSource(System.IO.Stream stream)
		{
			this.stream = stream;
			buffer = new byte[4];
		}
	}
}
