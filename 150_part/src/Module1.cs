/*
 * Computes squared planar distances between points, and writes a threshold into the first eight
 * bytes of a caller-supplied c2cdist.
 */
using System;

internal partial class Module1
{
	internal static float distance(float x1, float y1, float x2, float y2)
	{
		double dx = Math.Abs(x2 - x1);
		float dy = Math.Abs(y2 - y1);
		// No square root is taken, so this is the squared distance: (0,0) to (3,4) gives 25, not
		// 5.
		return (float)((double)dy * (double)dy + dx * dx);
	}

	internal unsafe static c2cdist* InitCloudDistance(c2cdist* target, double threshold)
	{
		*(double*)target = threshold;
		// Returns the same pointer it was given, so the call can be chained.
		return target;
	}

	internal unsafe static void ReleaseCloudDistance(c2cdist* target)
	{
	}
}
