using System.Collections.Generic;
using Autodesk.Revit.DB;
using PlantingFamilyManager.Entities.EnvParameters;

namespace PlantingFamilyManager.Entities.EnvFamilyElements
{
    /// <summary>
    /// Stored swept blend: its path and path plane, its bottom and top planes and profiles (moved to the XY origin at the path's ends), and whether it is solid.
    /// </summary>
    public class EnvSweptBlend : EnvGeometryObject
    {
        public bool IsSolid { get; set; }
        public Plane PathPlane { get; set; }
        public Curve Path { get; set; }
        public Plane BottomPlane { get; set; }
        public Plane TopPlane { get; set; }
        public CurveArrArray BottomProfile { get; set; }
        public CurveArrArray TopProfile { get; set; }
    }
}
