using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps
{
    /// <summary>
    /// Checks loops cut for a cap against the loops of its hole.
    /// </summary>
    internal interface ProfileValidator
    {
        bool IsVoidCutValid(Document doc, IList<CurveLoop> holeLoops, IList<CurveLoop> floorLoops, double tolerance);
    }
}
