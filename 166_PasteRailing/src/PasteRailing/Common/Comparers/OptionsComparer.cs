/*
 * Equality comparer that defers to WallRailingOptions.Equal and treats null on either side as
 * unequal.
 */
using System.Collections.Generic;
using PasteRailing.MainLogic;

namespace PasteRailing.Common.Comparers;

public class OptionsComparer : IEqualityComparer<WallRailingOptions>
{
    public bool Equals(WallRailingOptions x, WallRailingOptions y)
    {
        if (x == null || y == null) return false;
        return x.Equal(y);
    }

    public int GetHashCode(WallRailingOptions obj)
    {
        // A constant hash puts every option in one bucket, so hashed lookups always fall through
        // to Equals.
        return 1;
    }
}
