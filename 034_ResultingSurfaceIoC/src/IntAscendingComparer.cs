namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System.Collections.Generic;

/// <inheritdoc />
internal sealed class IntAscendingComparer : IComparer<int>
{
    #region Overridden Methods

    public int Compare(int x, int y)
    {
        // Equal values return 0 before the ordering test, so sorting keeps them as ties.
        if (x == y)
        {
            return 0;
        }

        // Only the sign matters here, which avoids the overflow that subtracting x - y could
        // cause.
        return x > y ? 1 : -1;
    }

    #endregion
}
