using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Diagnostics;

internal static partial class CallerProbe
{
	/// <summary>
	/// Runs once per AppDomain. It finds the method two frames above this one, sets one ProbeFlags
	/// bit from that method's declaring type, and adds a derived value to checksum.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	static CallerProbe()
	{
		int baseValue = 1193686660;
		int mask = baseValue ^ -942408884;
		CallerProbe.stringCache = new ConcurrentDictionary<int, string>();
		int skipFrames = 2;
		StackTrace stackTrace = new StackTrace(skipFrames, false);
		// Resets the index to 0: the trace already skipped 2 frames, so frame 0 is the caller
		// wanted.
		skipFrames -= 2;
		StackFrame frame = stackTrace.GetFrame(skipFrames);
		int frameIndex = skipFrames;
		if (frame == null)
		{
			// When the skipped trace has no frame, this falls back to a full trace and reads frame
			// 1.
			stackTrace = new StackTrace();
			frameIndex = 1;
			frame = stackTrace.GetFrame(frameIndex);
		}
		int hash = ~-~-(-~~-~(388201918 + baseValue - mask)) ^ -~-~-~~-~-~((728359632 ^ baseValue) + mask);
		MethodBase methodBase;
		if (frame == null)
		{
			methodBase = null;
		}
		else
		{
			methodBase = frame.GetMethod();
		}
		MethodBase callerMethod = methodBase;
		if (frame != null)
		{
			hash ^= -~~-(-~-~~(-1260780467 - baseValue ^ mask));
		}
		Type type;
		if (callerMethod == null)
		{
			type = null;
		}
		else
		{
			type = callerMethod.DeclaringType;
		}
		Type callerType = type;
		// A frame whose method belongs to RuntimeMethodHandle is flagged as system.
		if (callerType == typeof(RuntimeMethodHandle))
		{
			hash ^= 969906795 + baseValue - mask + skipFrames;
			CallerProbe.flags |= CallerProbe.ProbeFlags.system;
		}
		else if (callerType == null)
		{
			// There is no frame or no declaring type here, so CheckFrame decides between net462
			// and unknown.
			if (CallerProbe.CheckFrame(stackTrace, frameIndex))
			{
				CallerProbe.flags |= CallerProbe.ProbeFlags.net462;
				hash ^= -~~-(-~-~~(-969930023 - baseValue + mask)) - skipFrames;
			}
			else
			{
				CallerProbe.flags |= CallerProbe.ProbeFlags.unknown;
				hash ^= -~-~~-~-~-~(969868940 + baseValue - mask);
			}
		}
		else
		{
			hash ^= -~~-(-~-~~(-969930023 - baseValue + mask)) - skipFrames;
			CallerProbe.flags |= CallerProbe.ProbeFlags.net462;
		}
		// Uses += rather than =, so the result is added to any value checksum already holds.
		CallerProbe.checksum += hash;
	}

	private static CallerProbe.ProbeFlags flags;

	private static int checksum;

	private static byte[] encodedData;

	private static int dataOffset;

	private static short dataVersion;

	private static byte[] keyData;

	private static CallerProbe.StreamBuffer dataReader;

	private static int readPosition;

	private static ConcurrentDictionary<int, string> stringCache;

	private sealed class StreamBuffer
	{
		public StreamBuffer(Stream stream)
		{
			this.stream = stream;
			this.buffer = new byte[4];
		}

		private Stream stream;

		private byte[] buffer;
	}
}
