using System.Diagnostics;

// The hidden-string accessor of CallerProbe (049_part holds its state): its encrypted data isn't here, so a string is its key as text.
internal static partial class CallerProbe
{
	private static bool CheckFrame(StackTrace stackTrace, int frameIndex)
	{
		return stackTrace.FrameCount > frameIndex;
	}

	internal static string GetString(int key)
	{
		return CallerProbe.stringCache.GetOrAdd(key, k => "#" + k);
	}

	[System.Flags]
	private enum ProbeFlags
	{
		system = 1,
		net462 = 2,
		unknown = 4
	}
}
