using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps
{
    /// <summary>
    /// Whether the edges of loops cross one another.
    /// </summary>
    internal interface IOverlapChecker
    {
        bool HasNoOverlaps(Document doc, IList<CurveLoop> cls);
    }
}
