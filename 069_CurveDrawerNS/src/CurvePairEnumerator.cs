/*
 * Walks a list of tuples, each holding two curve lists.
 */
using System.Collections.Generic;

using DB = Autodesk.Revit.DB;

internal sealed class CurvePairEnumerator
{
    private int currentIndex;
    private readonly IList<(IList<DB.Curve>, IList<DB.Curve>)> curvePairs;

    public CurvePairEnumerator(IList<(IList<DB.Curve>, IList<DB.Curve>)> curvePairs)
    {
        this.curvePairs = curvePairs;
        // -1 places the cursor before the first pair.
        currentIndex = -1;
    }
}
