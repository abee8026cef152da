using System.Collections.Generic;
using Autodesk.Revit.DB;
using RevitFloorHoleCaps.Entities.Holes.Profiles;

namespace RevitFloorHoleCaps
{
    /// <summary>
    /// Offsets a floor outline and its openings by a distance and turns the result into hole
    /// profiles; an empty list means the offset failed.
    /// </summary>
    internal interface HoleOffsetter
    {
        IList<IHoleProfile> Offset(Document document, CurveArray profile, IList<CurveArray> openings, double distance);
    }
}
