using System.Collections.Generic;
using Autodesk.Revit.DB;
using PlantingFamilyManager.Entities.EnvParameters;

namespace PlantingFamilyManager.Entities.EnvFamilyElements
{
    /// <summary>
    /// Stored sweep: its path and path plane, its profile plane and profile (moved to the XY origin at the path's start), and whether it is solid.
    /// </summary>
    public class EnvSweep : EnvGeometryObject
    {
        public bool IsSolid { get; set; }
        public CurveArray SweepPath { get; set; }
        public Plane PathPlane { get; set; }
        public Plane ProfilePlane { get; set; }
        public CurveArrArray Profile { get; set; }
    }
}
