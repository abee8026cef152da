using System.Collections.Generic;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class PointIndexComparer : IComparer<int>
{
    /// <summary>
    /// Plain ascending order of indices; equal indices compare as 0.
    /// </summary>
    public int Compare(int x, int y)
    {
        return x == y ? 0 : x > y ? 1 : -1;
    }
}
