using System.Collections.Generic;
#if REVIT2021
using Autodesk.Revit.DB;
#else
using Autodesk.Revit.DB;
#endif

namespace AI.RevitFloorIsogypsumGenerator.Entities
{
    public interface ITerracesGeometryFactory
    {
        IEnumerable<Solid> CreateTerracesGeometry(ITerraceSourceFloor floor,
            SketchPlane plane,
            SketchPlane upperPlane,
            SketchPlane lowerPlane);
    }
}
