using System.Collections.Generic;
using Autodesk.Revit.DB;
using PlantingFamilyManager.Entities.EnvParameters;

namespace PlantingFamilyManager.Entities.EnvFamilyElements
{
    /// <summary>
    /// Stored revolution: its sketch plane, axis, profile loops, start and end angles, and whether it is solid.
    /// </summary>
    public class EnvRevolution : EnvGeometryObject
    {
        public bool IsSolid { get; set; }
        public Plane EnvPlane { get; set; }
        public Line Axis { get; set; }
        public CurveArrArray Profile { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }
    }
}
