using System.Collections.Generic;
using Autodesk.Revit.DB;
using PlantingFamilyManager.Entities.EnvParameters;

namespace PlantingFamilyManager.Entities.EnvFamilyElements
{
    /// <summary>
    /// Stored symbolic (view-specific) curve: its sketch plane, its curve and its line style, each moved into the new family's coordinates.
    /// </summary>
    public class EnvSymbolicCurve : EnvGeometryObject
    {
        public Plane EnvPlane { get; set; }
        public Curve EnvCurve { get; set; }
        public EnvLineStyle LineStyle { get; set; }
    }
}
