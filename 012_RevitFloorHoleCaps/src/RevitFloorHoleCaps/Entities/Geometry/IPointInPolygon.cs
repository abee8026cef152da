/*
 * Contract testing whether a point lies inside a closed loop, given either as a CurveLoop or as
 * curves.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Entities.Geometry
{
    public interface IPointInPolygon
    {
        bool IsInside(XYZ point, CurveLoop curveLoop);
        bool IsInside(XYZ point, IReadOnlyCollection<Curve> curveLoop);

    }
}
